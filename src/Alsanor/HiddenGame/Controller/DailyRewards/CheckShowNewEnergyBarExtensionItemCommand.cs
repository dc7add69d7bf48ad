/*
 * Shows an announcement popup about the energy bar extension, but only when the day to claim is
 * day 1. The command stays retained while the popup is open. It picks the "purchase" and "reward"
 * energy shop entries, fills the prefab view with the purchase entry, and then tries to show the
 * store price of the product that the reward entry points to. If that product is not available
 * yet, it listens for the store to finish loading and asks the store to reinitialize. Closing the
 * popup removes that listener and releases the command.
 */
using UnityEngine;
using System.Collections.Generic;
using strange.extensions.command.impl;
using Alsanor.HiddenGame.Model.Player;
using System.Linq;
using Alsanor.HiddenGame.Model.UI;
using Alsanor.HiddenGame.Service.Configuration;
using Alsanor.HiddenGame.Views.AnnouncementPopup;
using Alsanor.HiddenGame.Views.Common;

namespace Alsanor.HiddenGame.Controller.DailyRewards
{
    public class CheckShowNewEnergyBarExtensionItemCommand : Command
    {
        /// <summary>
        /// This is a Resources path, loaded at runtime with Resources.Load.
        /// </summary>
        public const string ENERGY_BAR_EXTENSION_ITEM_PREFAB_PATH = "Prefabs/EnergyBarExtensionItem";

        [Inject]
        public ShowGenericPopupSignal ShowGenericPopupSignal { get; set; }
        [Inject]
        public Model.Player.Progress.Player Player { get; set; }
        [Inject]
        public GameState GameState { get; set; }
        [Inject]
        public IPaymentService PaymentService { get; set; }
        [Inject]
        public StoreProductsLoadedSignal StoreProductsLoadedSignal { get; set; }
        [Inject]
        public ReinitializeStoreSignal ReinitializeStoreSignal { get; set; }

        /// <summary>
        /// The shop entry whose realValue names the store product whose price is shown; it stays
        /// null if no identifier contains "reward".
        /// </summary>
        private ShopEntry _rewardEntry;
        private ShopEntry _purchaseEntry;

        /// <summary>
        /// The view is set by Execute and used later by TryToShowRealValue, possibly after the
        /// store loads.
        /// </summary>
        private EnergyBarExtensionItemView _entryView;

        private bool ShouldShowPopup
        {
            // DailyRewardDayToClaim equals 1 only when the last claimed day was 0, because
            // CheckDailyRewardCommand sets it to last claimed day + 1.
            get { return GameState.DailyRewardDayToClaim == 1; }   
        }
        
        public override void Execute()
        {

            if(ShouldShowPopup == true)
            {
                // Retain keeps the command alive until OnClosePopup calls Release. The matching
                // release happens only in that close callback.
                Retain();

                List <ShopEntry>energyEntries = PaymentService.GetEnergy();
                // The match is case-insensitive and skips entries with a null or empty identifier.
                // FirstOrDefault yields null when nothing matches.
                _purchaseEntry = energyEntries.FirstOrDefault(entry => !string.IsNullOrEmpty(entry.uniqueItemIdentifier) && entry.uniqueItemIdentifier.ContainsIgnoreCase("purchase"));
                _rewardEntry = energyEntries.FirstOrDefault(entry => !string.IsNullOrEmpty(entry.uniqueItemIdentifier) && entry.uniqueItemIdentifier.ContainsIgnoreCase("reward"));

                PopupConfig popupConfig = PopupConfig.Announcement;

                popupConfig.closeButtonCallback = OnClosePopup;

                // When the instance is null, the popup is still dispatched, but without content
                // and without a price request.
                GameObject energyBarExtensionItemInstance = Object.Instantiate(Resources.Load<GameObject>(ENERGY_BAR_EXTENSION_ITEM_PREFAB_PATH)) as GameObject;
                
                if(energyBarExtensionItemInstance != null)
                {
                    _entryView = energyBarExtensionItemInstance.GetComponent<EnergyBarExtensionItemView>();
                    _entryView.Setup(_purchaseEntry, Player);
                    popupConfig.contentObject = energyBarExtensionItemInstance.GetComponent<RectTransform>();
                    // This is called after Setup, so _entryView exists before any price is written
                    // into it.
                    RequestRealValue();
                }

                ShowGenericPopupSignal.Dispatch(true, popupConfig);
            }

        }

        private bool TryToShowRealValue()
        {
            // The reward entry's realValue is compared with the ids of valid purchases. Callers
            // reach this only when _rewardEntry is non-null.
            ShopEntry validPurchase = PaymentService.GetValidPurchases().FirstOrDefault(p => p.IsValid && p.id == _rewardEntry.realValue);
            
            if(validPurchase != null)
            {
                _entryView.SetRealValue(validPurchase.product.priceText);

                return true;
            }

            return false;
        }

        private void RequestRealValue()
        {
            // The store is reinitialized only when a reward entry exists and its price cannot be
            // shown from the products already loaded.
            if(_rewardEntry != null && TryToShowRealValue() == false)
            {
                // The listener is added before the reinitialize dispatch, so a load event raised
                // during that dispatch is still caught.
                StoreProductsLoadedSignal.AddListener(HandleStoreProductsLoadedSignal);
                ReinitializeStoreSignal.Dispatch();
            }
        }

        void HandleStoreProductsLoadedSignal()
        {
            // Removing the listener first makes this a one-time retry; if the product is still
            // missing, no price is shown.
            StoreProductsLoadedSignal.RemoveListener(HandleStoreProductsLoadedSignal);
            TryToShowRealValue();
        }

        void OnClosePopup()
        {
            // This covers the case where the popup closes before the store finishes loading, so
            // the handler never touches a released command.
            StoreProductsLoadedSignal.RemoveListener(HandleStoreProductsLoadedSignal);
            Release();
        }



    }
}
