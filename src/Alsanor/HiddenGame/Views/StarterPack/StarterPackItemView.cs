/*
 * Fills one starter pack item row. The entry's amount goes into a localized template, and the two
 * sprites are set as override sprites, so the images display them without replacing their own
 * assigned sprites.
 */
using UnityEngine;
using Alsanor.HiddenGame.Service.Configuration;
using Alsanor.HiddenGame.Model.Localization;
using UnityEngine.UI;

namespace Alsanor.HiddenGame.Views.StarterPack
{
    public class StarterPackItemView : MonoBehaviour
    {
        [SerializeField]
        protected Image largeItemImage = null;

        [SerializeField]
        protected Image smallItemImage = null;

        [SerializeField]
        protected Text amountLabel = null;

        public void Setup(ShopEntry entry, Sprite largeItemSprite, Sprite smallItemSprite)
        {
            amountLabel.text = Localization.GetFormattedText("playeritempopup.additem.amount.text", entry.amount);
            largeItemImage.overrideSprite = largeItemSprite;
            smallItemImage.overrideSprite = smallItemSprite;
        }
    }
}
