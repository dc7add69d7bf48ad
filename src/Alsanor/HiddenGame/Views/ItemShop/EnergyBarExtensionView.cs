/*
 * Displays an energy-bar upgrade shop item in one of two variants: a paid purchase or a reward to
 * claim. Setup picks the variant from the entry's identifier and destroys the unused branch of the
 * hierarchy. From then on every method checks IsPurchase to decide which labels, status objects
 * and price display to update. Purchases show a price on the buy button and forward clicks through
 * the base OnClick event. Rewards instead ask listeners for a displayable value through
 * RequestRealValueSignal and show it when the callback arrives.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using Alsanor.HiddenGame.Model.Localization;
using Alsanor.HiddenGame.Service.Configuration;
using strange.extensions.signal.impl;
using Object = UnityEngine.Object;

namespace Alsanor.HiddenGame.Views.ItemShop
{
    public class EnergyBarExtensionView : BaseShopItemView
    {
        public GameObject Purchase;
        public GameObject Reward;
        public GameObject ToBuy;
        public GameObject Bought;
        public GameObject ToClaim;
        public GameObject Claimed;


        public Text LabelOldValuePurchase;
        public Text LabelNewValuePurchase;

        public Text LabelOldValuePurchased;
        public Text LabelNewValuePurchased;

        public Text LabelOldValueReward;
        public Text LabelNewValueReward;


        public Text LabelRealValue;
        public Animation RealValueAnimation;
        public Animation BuyAnimation;
        public Button BuyButton;
        public Signal<ShopEntry, Action<string>> RequestRealValueSignal = new Signal<ShopEntry, Action<string>>();
			
        /// <summary>
        /// Reads as true while Purchase still exists, relying on Unity's overloaded null check for
        /// destroyed objects.
        /// </summary>
        public bool IsPurchase
        {
            get { return Purchase != null; }
            set
            {
                (value ? Purchase : Reward).SetActive(true);
                // Destroys the other branch at once, so the variant is fixed after the first
                // assignment.
                Object.DestroyImmediate(value ? Reward : Purchase);
            }
        }

        public override void Setup(ShopEntry entry)
        {
            base.Setup(entry);
            // Case-insensitive match, so an identifier such as "EnergyPurchase2" becomes
            // "energypurchase2" and selects the purchase variant.
            IsPurchase = entry.uniqueItemIdentifier.ToLower().Contains("purchase");
            if (IsPurchase)
            {
                // Removing before adding keeps repeated Setup calls from stacking HandleClick, and
                // only the purchase variant forwards clicks to OnClick.
                BuyButton.onClick.RemoveListener(HandleClick);
                BuyButton.onClick.AddListener(HandleClick);
            }
        }

        public void SetValues(int oldValue, int newValue)
        {
            if (IsPurchase)
            {
                SetValuesPurchase(oldValue, newValue);
            }
            else
            {
                SetValuesReward(oldValue, newValue);
            }
        }

        public void SetStatus(bool claimedOrBought)
        {
            if (IsPurchase)
            {
                ToBuy.SetActive(!claimedOrBought);
                Bought.SetActive(claimedOrBought);
            }
            else
            {
                ToClaim.SetActive(!claimedOrBought);
                Claimed.SetActive(claimedOrBought);
            }
        }

        private void SetValuesPurchase(int oldValue, int newValue)
        {
            // The same number fills both sides, so an oldValue of 5 shows "5/5".
            LabelOldValuePurchase.text = String.Format("{0}/{0}", oldValue);
            LabelNewValuePurchase.text = String.Format("{0}/{0}", newValue);
            LabelOldValuePurchased.text = String.Format("{0}/{0}", oldValue);
            LabelNewValuePurchased.text = String.Format("{0}/{0}", newValue);
        }

        public void SetPrice(int price)
        {
            if (IsPurchase)
            {
                BuyButton.SetText(price.ToString());
            }
            else
            {
                // Hides the value display until listeners answer through SetRealValue, which may
                // happen later.
                RealValueAnimation.gameObject.SetActive(false);
                RequestRealValueSignal.Dispatch(Entry, SetRealValue);
            }
        }

        public void PlayBuyAnimation()
        {
            // Switches to the bought state first, then rewinds so the animation replays from the
            // start on every call.
            SetStatus(true);
            BuyAnimation.Rewind();
            BuyAnimation.Play();
        }

        public void SetRealValue(string price)
        {
            if (!IsPurchase)
            {
                // Puts the price into a localized template and upper-cases the result using the
                // localization culture.
                LabelRealValue.text = String.Format(Localization.GetText("shopitempopup.energyupgrade.worth"), price).ToLocalUpper(Localization.GetCultureInfo());
                RealValueAnimation.gameObject.SetActive(true);
                RealValueAnimation.Rewind();
                RealValueAnimation.Play();
            }
        }

        private void SetValuesReward(int oldValue, int newValue)
        {
            LabelOldValueReward.text = String.Format("{0}/{0}", oldValue);
            LabelNewValueReward.text = String.Format("{0}/{0}", newValue);
        }
    }
}
