/*
 * Sets up the panel for PopupMessageType.OutOf. It gives its show and hide clips to the
 * PlayerItemPopupView on the same object, fills the header and message from localization keys
 * built from the item's lower-cased enum name, and picks a matching icon from itemIcons.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Alsanor.HiddenGame.Model.Localization;
using Alsanor.HiddenGame.Model.Player.Progress;
using Text = UnityEngine.UI.Text;

namespace Alsanor.HiddenGame.Views.PlayerItemPopup
{
    public class PlayerItemPopupOutOfItemConfig : MonoBehaviour
    {
        private const string TEXTKEY_HEADER_PREFIX = "playeritempopup.outitem.header.text";
        private const string TEXTKEY_MESSAGE_PREFIX = "playeritempopup.outitem.message.text";

        public AnimationClip ShowAnimation;
        public AnimationClip HideAnimation;

        public Text HeaderText;
        public Text MessageText;
        public Image itemIcon;
        public Sprite[] itemIcons;

        public void Setup(PlayerItem item)
        {
            var view = GetComponent<PlayerItemPopupView>();
            view.ShowAnimation = ShowAnimation;
            view.HideAnimation = HideAnimation;
        
            string headerTextKey = TEXTKEY_HEADER_PREFIX + "." + item.ToString().ToLower();
            HeaderText.text = Localization.GetFormattedText(headerTextKey);

            // Both keys use the same suffix, so each item needs a header entry and a message
            // entry, e.g. "playeritempopup.outitem.message.text.badge" for Badge.
            string messageTextKey = TEXTKEY_MESSAGE_PREFIX + "." + item.ToString().ToLower();
            MessageText.text = Localization.GetFormattedText(messageTextKey);

            itemIcon.sprite = GetItemIcon(item);
        }

        private Sprite GetItemIcon(PlayerItem item)
        {
            // The first sprite in array order whose name passes the ContainsIgnoreCase test wins;
            // with no match the result is null.
            return itemIcons.FirstOrDefault(icon => icon.name.ContainsIgnoreCase(item.ToString()));
        }
    }
}
