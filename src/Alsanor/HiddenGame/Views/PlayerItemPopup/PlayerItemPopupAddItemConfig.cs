/*
 * Fills the "item added" panel of the item popup and gives its show and hide clips to the
 * PlayerItemPopupView on the same object; PlayerItemPopupView.SetupPopupView calls it for
 * PopupMessageType.Add. An energy bar extension shows an old and a new maximum energy pair and
 * hides the small icon group and large placeholder. Every other item gets a localized amount text
 * and sprites looked up by name in the two inspector arrays.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Alsanor.HiddenGame.Model.Localization;
using Alsanor.HiddenGame.Model.Player.Progress;
using Text = UnityEngine.UI.Text;

namespace Alsanor.HiddenGame.Views.PlayerItemPopup
{
    public class PlayerItemPopupAddItemConfig : MonoBehaviour
    {
        private const string TEXTKEY_PREFIX = "PlayerItemPopup.MessageText.Add";

        public AnimationClip ShowAnimation;
        public AnimationClip HideAnimation;

        public Text AmountText;
        public Image itemSmallIcon;
        public Image itemLargeIcon;
        public Image placeholderItemLarge;
        public GameObject AddBoosterLargeIcon;
        public Text OldValue;
        public Text NewValue;

        public Sprite[] itemIconsSmall;
        public Sprite[] itemIconsLarge;

        public void Setup(PlayerItemPopupConfig popupConfig, Model.Player.Progress.Player player)
        {
            var view = GetComponent<PlayerItemPopupView>();
            view.ShowAnimation = ShowAnimation;
            view.HideAnimation = HideAnimation;

            if (popupConfig.item == PlayerItem.EnergyBarExtension)
            {
                itemSmallIcon.transform.parent.gameObject.SetActive(false);
                placeholderItemLarge.gameObject.SetActive(false);
                AddBoosterLargeIcon.SetActive(true);
                // The old value is the current MaxEnergy minus the added amount: with MaxEnergy 30
                // and amount 5, OldValue reads "25/25" and NewValue "30/30".
                OldValue.text = string.Format("{0}/{0}", player.MaxEnergy - popupConfig.amount);
                NewValue.text = string.Format("{0}/{0}", player.MaxEnergy);
            }
            else
            {
                // The key is the prefix plus the item's enum name, e.g. Badge gives
                // "PlayerItemPopup.MessageText.Add.Badge", formatted with the amount.
                AmountText.text = Localization.GetFormattedText(
                    string.Format("{0}.{1}", TEXTKEY_PREFIX, popupConfig.item), popupConfig.amount);

                itemSmallIcon.sprite = GetProductIcon(popupConfig.item);
                itemLargeIcon.sprite = GetProductImage(popupConfig.productImageIconId);
                placeholderItemLarge.sprite = GetProductImage(popupConfig.productImageIconId);
            }
        }

        private Sprite GetProductIcon(PlayerItem item)
        {
            // The first sprite in array order whose name passes the ContainsIgnoreCase test wins;
            // with no match the result is null.
            return itemIconsSmall.FirstOrDefault(icon => icon.name.ContainsIgnoreCase(item.ToString()));
        }

        private Sprite GetProductImage(string productImageIconId)
        {
            return itemIconsLarge.FirstOrDefault(icon => icon.name.EqualsIgnoreCase(productImageIconId));
        }
    }
}
