/*
 * Sets up the panel for PopupMessageType.NoBadgeToTrade: gives its show and hide clips to the
 * PlayerItemPopupView on the same object, sets a header keyed by the item and a fixed localized
 * message, and shows the single badgeIcon sprite.
 */
using UnityEngine;
using UnityEngine.UI;
using Alsanor.HiddenGame.Model.Localization;
using Alsanor.HiddenGame.Model.Player.Progress;
using Text = UnityEngine.UI.Text;

namespace Alsanor.HiddenGame.Views.PlayerItemPopup
{
    public class PlayerItemPopupNoBadgeToTradeItemConfig : MonoBehaviour
    {
        private const string TEXTKEY_HEADER_PREFIX = "playeritempopup.outitem.header.text";

        public AnimationClip ShowAnimation;
        public AnimationClip HideAnimation;

        public Text HeaderText;
        public Text MessageText;
        public Image itemIcon;
        public Sprite badgeIcon;

        public void Setup(PlayerItem item)
        {
            var view = GetComponent<PlayerItemPopupView>();
            view.ShowAnimation = ShowAnimation;
            view.HideAnimation = HideAnimation;
        
            // The item's enum name is lower-cased onto the key, e.g. Badge gives
            // "playeritempopup.outitem.header.text.badge".
            string headerTextKey = TEXTKEY_HEADER_PREFIX + "." + item.ToString().ToLower();
            HeaderText.text = Localization.GetFormattedText(headerTextKey);

            MessageText.text = Localization.GetText("bonusmission.journal.trademission.starsnotenough", true);

            itemIcon.sprite = badgeIcon;
        }
    }
}
