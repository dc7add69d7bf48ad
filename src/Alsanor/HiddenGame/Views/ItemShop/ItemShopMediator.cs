/*
 * Mediates the item shop view. The first setup opens the shop and selects a tab. After the open
 * animation, it loads the entries for the selected category. Any tab change first unloads the
 * current items, waiting for a running load to finish, and the unload-completed handler then loads
 * the newly recorded category. While a purchase is pending, the item-click listener is detached,
 * and every success, failure or cancel handler reattaches it. The cash tab and price lookups
 * reinitialize the store and wait for its products-loaded signal. A per-second tick drives the
 * energy countdown while the energy tab is shown and energy is not full.
 */
namespace Alsanor.HiddenGame.Views.ItemShop
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using InAppPurchase;
    using UnityEngine;

    using strange.extensions.mediation.impl;

    using Service;
    using Service.Configuration;

    using Model.Player.Progress;
    
    using Controller;
    using PlayerItemPopup;
    using Threadsafe;

    public class ItemShopMediator : Mediator
    {
        /// <summary>
        /// Holds an ItemShopProductCategory as an int. SetupShop and HandleNewTabChosen write it,
        /// and TryLoadItems, ShowFullEnergyProducts and the countdown read it.
        /// </summary>
        private int _selectedProductCategory;
        /// <summary>
        /// Holds the price-retry callbacks created by HandleRealValueRequests, so OnRemove can
        /// detach them from StoreProductsLoadedSignal.
        /// </summary>
        private readonly List<Action> _storeProductsLoadedSignalListenerList = new List<Action>();
        /// <summary>
        /// True while an unload is waiting for the current load to finish. It stops the
        /// ContentLoadedSignal listener from being added twice, and HandleContentUnloaded clears
        /// it.
        /// </summary>
        private bool _unloadQueued;
        private IStore _store;

        [Inject]
        public ItemShopView View { get; set; }

        [Inject]
        public SetupItemShopSignal SetupItemShopSignal { get; set; }

        [Inject]
        public CloseCurrentMainViewSignal CloseCurrentMainViewSignal { get; set; }

        [Inject]
        public ShowJournalSignal ShowJournalSignal { get; set; }

        [Inject]
        public BuyItemsSignal BuyItemsSignal { get; set; }

        [Inject]
        public BuyItemsSuccessSignal BuyItemsSuccessSignal { get; set; }

        [Inject]
        public TransactionSucceededSignal TransactionSucceededSignal { get; set; }

        [Inject]
        public TransactionFailedSignal TransactionFailedSignal { get; set; }

        [Inject]
        public TransactionCancelledSignal TransactionCancelledSignal { get; set; }

        [Inject]
        public DisableInputSignal DisableInputSignal { get; set; }

        [Inject]
        public CloseShopSignal CloseShopSignal { get; set; }

        [Inject]
        public MoveBottomBarSignal MoveBottomBarSignal { get; set; }

        [Inject]
        public ShowPlayerItemPopupSignal ShowPlayerItemPopupSignal { get; set; }

        [Inject]
        public HidePlayerItemPopupSignal HidePlayerItemPopupSignal { get; set; }

        [Inject]
        public ReinitializeStoreSignal ReinitializeStoreSignal { get; set; }

        [Inject]
        public StoreProductsLoadedSignal StoreProductsLoadedSignal { get; set; }

        [Inject]
        public LoadStoreProductsFailedSignal LoadStoreProductsFailedSignal { get; set; }

        [Inject]
        public IPaymentService PaymentService { get; set; }

        [Inject]
        public PlaySFXSignal PlaySFXSignal { get; set; }

        [Inject]
        public ITickService TickService { get; set; }

        [Inject]
        public ITimeService TimeService { get; set; }

        [Inject]
        public Player Player { get; set; }

        /// <summary>
        /// Is true only on the energy tab while energy is below full. On the hint tab it is false
        /// whatever the energy is.
        /// </summary>
        private bool ShowFullEnergyProducts
        {
            get { return _selectedProductCategory == (int) ItemShopProductCategory.Energy && !Player.FullEnergy; }
        }

        /// <summary>
        /// SetupShop is attached here and swapped out after its first call. The back-button handler
        /// is pushed so that a device back press closes the shop.
        /// </summary>
        public override void OnRegister()
        {
            _store = Store.GetStore();
            DisableInputSignal.Dispatch(false);

            SetupItemShopSignal.AddListener(SetupShop);
            View.NewTabChosenSignal.AddListener(HandleNewTabChosen);
            View.ReloadButtonPressedSignal.AddListener(HandleReloadButtonPressed);
            View.ContentUnloadedSignal.AddListener(HandleContentUnloaded);
            View.ItemClickedSignal.AddListener(HandleBuyAction);
            View.RequestRealValueSignal.AddListener(HandleRealValueRequests);

            TransactionFailedSignal.AddListener(HandleTransactionFailed);
            TransactionCancelledSignal.AddListener(HandleTransactionCancelled);

            BackButtonView.PushBackButtonHandler(HandleBackButton);
            CloseShopSignal.AddListener(HandleBackButton);

            ShowJournalSignal.Dispatch(false);
        }

        /// <summary>
        /// Detaches listeners from every path the mediator may have taken, including the
        /// per-request price callbacks and the countdown tick.
        /// </summary>
        public override void OnRemove()
        {
            base.OnRemove();
            DisableInputSignal.Dispatch(false);

            SetupItemShopSignal.RemoveListener(SetupShop);
            SetupItemShopSignal.RemoveListener(UpdateShop);
            HidePlayerItemPopupSignal.RemoveListener(OpenShop);

            BuyItemsSuccessSignal.RemoveListener(HandleBuyItemsSuccess);

            View.NewTabChosenSignal.RemoveListener(HandleNewTabChosen);
            View.ContentUnloadedSignal.RemoveListener(HandleContentUnloaded);
            View.ItemClickedSignal.RemoveListener(HandleBuyAction);

            TransactionFailedSignal.RemoveListener(HandleTransactionFailed);
            TransactionCancelledSignal.RemoveListener(HandleTransactionCancelled);
            TransactionSucceededSignal.RemoveListener(HandlePurchaseSuccess);
            
            StoreProductsLoadedSignal.RemoveListener(HandleProductsLoaded);
            _storeProductsLoadedSignalListenerList.ForEach(cb => StoreProductsLoadedSignal.RemoveListener(cb));
            
            LoadStoreProductsFailedSignal.RemoveListener(HandleProductsLoaded);

            BackButtonView.PopBackButtonHandler(HandleBackButton);
            CloseShopSignal.RemoveListener(HandleBackButton);

            TickService.SecondsUpdateSignal.RemoveListener(UpdateFakeEnergyCountdown);
        }

        private void SetupShop(ItemShopProductCategory productCategory, ShopEntry entry)
        {
            // After the first setup, later setup dispatches go to UpdateShop, which only switches
            // tabs instead of reopening the shop.
            SetupItemShopSignal.RemoveListener(SetupShop);
            SetupItemShopSignal.AddListener(UpdateShop);

            _selectedProductCategory = (int) productCategory;

            OpenShop();

            View.SelectTab(_selectedProductCategory, entry);
        }

        private void OpenShop()
        {
            HidePlayerItemPopupSignal.RemoveListener(OpenShop);
            // Item loading is deferred until the open animation completes, through
            // HandleShopOpened.
            View.ShopAnimationCompletedSignal.AddListener(HandleShopOpened);
            MoveBottomBarSignal.Dispatch(true);
            View.OpenShop();
        }

        private void UpdateShop(ItemShopProductCategory productCategory, ShopEntry entry)
        {
            // The entry argument is ignored; only the category drives the tab switch and reload.
            HandleNewTabChosen((int) productCategory);
        }

        private void HandleShopOpened()
        {
            View.ShopAnimationCompletedSignal.RemoveListener(HandleShopOpened);
            TryLoadItems();
            // The close button is wired only after the open animation has finished.
            View.CloseButton.onClick.AddListener(CloseShop);
        }

        private void HandleBuyAction(ShopEntry entry)
        {
            // Detaching the click listener blocks a second buy while one is pending.
            // HandleBuyItemsSuccess, or one of the transaction cancel, fail or success handlers,
            // adds it back.
            View.ItemClickedSignal.RemoveListener(HandleBuyAction);

            // Non-purchase entries are bought in game through BuyItemsSignal. Purchase entries go
            // to the store by their id, and the result arrives on the transaction signals.
            if (!entry.IsPurchase)
            {
                BuyItemsSuccessSignal.AddListener(HandleBuyItemsSuccess);
                BuyItemsSignal.Dispatch(entry);
            }
            else
            {
                AlsanorDebug.Trace("Initialize Purchase");

                View.ShowLoadingAnimation(true);
                TransactionSucceededSignal.AddListener(HandlePurchaseSuccess);

                // The store is fetched again right before purchasing instead of reusing the
                // instance from OnRegister.
                _store = Store.GetStore();
                _store.Purchase(entry.id);
            }

            PlaySFXSignal.Dispatch("tap_open");
        }

        private void HandleTransactionCancelled(string productId)
        {
            AlsanorDebug.Trace("Transaction cancelled");
            TransactionSucceededSignal.RemoveListener(HandlePurchaseSuccess);
            View.ItemClickedSignal.AddListener(HandleBuyAction);
            View.ShowLoadingAnimation(false);
        }

        private void HandleTransactionFailed(string product, TransactionErrorCode error)
        {
            AlsanorDebug.Trace("Transaction failed", product, error);

            TransactionSucceededSignal.RemoveListener(HandlePurchaseSuccess);
            View.ItemClickedSignal.AddListener(HandleBuyAction);
            View.ShowLoadingAnimation(false);
            View.ShowTransactionFailedMessage(true);
        }

        private void HandlePurchaseSuccess(string productId)
        {
            AlsanorDebug.Trace("Transaction succeeded");
            TransactionSucceededSignal.RemoveListener(HandlePurchaseSuccess);
            View.ItemClickedSignal.AddListener(HandleBuyAction);
            View.ShowLoadingAnimation(false);

            // Maps the store product id back to its shop entry. When there is no match, the method
            // returns without a popup, though the buttons are already re-enabled.
            var entryOrNull = PaymentService.GetPurchase(productId);

            if (entryOrNull == null)
            {
                return;
            }

            // The popup shows the bought and gifted amounts together. For example, amount 100 with
            // gifted 20 shows 120 cash added.
            var config = PlayerItemPopupConfig.Get(PlayerItem.Cash, PopupMessageType.Add,
                entryOrNull.amount + entryOrNull.gifted, entryOrNull.itemOrderId, false);

            ShowPlayerItemPopupSignal.Dispatch(config, () => { });
        }

        private void HandleBuyItemsSuccess(ShopEntry entry, bool success)
        {
            BuyItemsSuccessSignal.RemoveListener(HandleBuyItemsSuccess);

            if (success)
            {
                var config = PlayerItemPopupConfig.Get(entry.playerItem, PopupMessageType.Add,
                    entry.amount + entry.gifted, entry.itemOrderId, false);

                // The view's success update runs as the popup callback, so it comes after the
                // popup.
                ShowPlayerItemPopupSignal.Dispatch(config, () =>
                {
                    View.ShowBuyItemsSuccess(entry, Player);
                });
            }
            else
            {
                // A failed in-game buy shows an out-of-cash popup with amount 0. The shop then
                // switches to the cash tab so the player can buy more currency.
                var config = PlayerItemPopupConfig.Get(PlayerItem.Cash, PopupMessageType.OutOf, 0,
                    entry.itemOrderId, true);

                ShowPlayerItemPopupSignal.Dispatch(config, () => { });
                HandleNewTabChosen((int) ItemShopProductCategory.Cash);
            }

            View.ItemClickedSignal.AddListener(HandleBuyAction);
        }

        private void HandleReloadButtonPressed()
        {
            HandleNewTabChosen(_selectedProductCategory);
        }

        /// <summary>
        /// Records the tab and then unloads. The reload happens through ContentUnloadedSignal and
        /// HandleContentUnloaded. If a load is running, the unload is queued until that load
        /// finishes. If an unload is already running, nothing is added, because its completion
        /// loads whatever category was recorded last. For example, switching from hint to energy
        /// mid-unload ends by loading energy.
        /// </summary>
        private void HandleNewTabChosen(int id)
        {
            _selectedProductCategory = id;
            View.SelectTab(id, null);

            if (View.IsLoading)
            {
                if (!_unloadQueued)
                {
                    View.ContentLoadedSignal.AddListener(HandleViewContentLoadedSignal);
                    _unloadQueued = true;
                }
            }
            else if (!View.IsUnloading)
            {
                // The unload is starting now, so any queued post-load unload is dropped to avoid
                // unloading twice.
                View.ContentLoadedSignal.RemoveListener(HandleViewContentLoadedSignal);
                View.UnloadCurrentItems();
            }
        }

        private void HandleViewContentLoadedSignal()
        {
            View.ContentLoadedSignal.RemoveListener(HandleViewContentLoadedSignal);
            View.UnloadCurrentItems();
        }

        private void HandleContentUnloaded()
        {
            // Loads the category current at completion time, not the one that started the unload.
            TryLoadItems();
            _unloadQueued = false;
        }

        /// <summary>
        /// Hint and energy entries come back synchronously with true. The cash tab returns false
        /// and loads asynchronously: the store is reinitialized, and HandleProductsLoaded fills the
        /// view on success or failure. Unknown ids return false and load nothing.
        /// </summary>
        private bool TryGetItems(int id, out List<ShopEntry> itemShopEntries)
        {
            switch (id)
            {
                case (int) ItemShopProductCategory.Hint:
                    itemShopEntries = PaymentService.GetHints();
                    break;
                case (int) ItemShopProductCategory.Energy:
                    itemShopEntries = PaymentService.GetEnergy();
                    break;
                case (int) ItemShopProductCategory.Cash:
                    View.ShowLoadingAnimation(true);
                    StoreProductsLoadedSignal.AddListener(HandleProductsLoaded);
                    LoadStoreProductsFailedSignal.AddListener(HandleProductsLoaded);
                    ReinitializeStoreSignal.Dispatch();
                    itemShopEntries = null;
                    return false;
                default:
                    itemShopEntries = null;
                    return false;
            }

            return true;
        }
        
        /// <summary>
        /// Delivers a product's price text to the view. If the price is not available yet, the
        /// method subscribes a retry to StoreProductsLoadedSignal and reinitializes the store. The
        /// retry stays subscribed until OnRemove.
        /// </summary>
        private void HandleRealValueRequests(ShopEntry entry, Action<string> callback)
        {
            if (TryToSendRealValue(entry, callback))
            {
                return;
            }
            
            Action listenerCallback = () => { TryToSendRealValue(entry, callback); };
            _storeProductsLoadedSignalListenerList.Add(listenerCallback);
            StoreProductsLoadedSignal.AddListener(listenerCallback);
            ReinitializeStoreSignal.Dispatch();
        }
        
        /// <summary>
        /// Finds a valid product whose id equals the entry's realValue. It returns true when the
        /// callback received the price, or when there is no callback and so nothing left to
        /// deliver. It returns false only when a callback exists and no matching product was found.
        /// </summary>
        private bool TryToSendRealValue(ShopEntry entry, Action<string> callback)
        {
            var p = PaymentService.GetValidPurchases().FirstOrDefault(
                product => product.IsValid && product.id == entry.realValue);

            if (p != null && callback != null)
            {
                callback(p.product.priceText);
                return true;
            }
            
            return callback == null;
        }

        /// <summary>
        /// Handles both the loaded and the failed signal, so the loading animation is hidden either
        /// way. The view gets whatever valid purchases the payment service currently has.
        /// </summary>
        public void HandleProductsLoaded()
        {
            StoreProductsLoadedSignal.RemoveListener(HandleProductsLoaded);
            LoadStoreProductsFailedSignal.RemoveListener(HandleProductsLoaded);
            View.LoadItems(PaymentService.GetValidPurchases(), ShowFullEnergyProducts, Player);
            View.ShowLoadingAnimation(false);
        }

        private void TryLoadItems()
        {
            List<ShopEntry> itemShopEntries;

            if (TryGetItems(_selectedProductCategory, out itemShopEntries))
            {
                View.LoadItems(itemShopEntries, ShowFullEnergyProducts, Player);
            }

            // The countdown tick runs only while the energy tab is shown below full energy;
            // otherwise it is detached.
            if (ShowFullEnergyProducts)
            {
                TickService.SecondsUpdateSignal.AddListener(UpdateFakeEnergyCountdown);
                // Calling once immediately shows the countdown without waiting for the first tick.
                // The elapsed-time argument is not used.
                UpdateFakeEnergyCountdown(0f);
            }
            else
            {
                TickService.SecondsUpdateSignal.RemoveListener(UpdateFakeEnergyCountdown);
            }
        }

        private void CloseShop()
        {
            View.CloseButton.onClick.RemoveListener(CloseShop);
            // CloseCurrentMainViewSignal is dispatched only after the hide animation completes.
            View.ShopAnimationCompletedSignal.AddListener(HandleShopAnimationCloseCompleted);
            View.HideShop();
            MoveBottomBarSignal.Dispatch(false);
            BackButtonView.PopBackButtonHandler(HandleBackButton);
        }

        private void HandleShopAnimationCloseCompleted()
        {
            View.ShopAnimationCompletedSignal.RemoveListener(HandleShopAnimationCloseCompleted);
            CloseCurrentMainViewSignal.Dispatch();
        }

        private void UpdateFakeEnergyCountdown(float elapsedTime)
        {
            // Once energy is full, the countdown is removed and the tick unsubscribes itself.
            if (Player.FullEnergy)
            {
                View.TryRemoveEnergyCountdown();
                TickService.SecondsUpdateSignal.RemoveListener(UpdateFakeEnergyCountdown);
                return;
            }
            
            // Ticks while another tab is selected leave the countdown untouched.
            if (_selectedProductCategory != (int) ItemShopProductCategory.Energy)
            {
                return;
            }

            // The countdown is the next recharge epoch time minus the current epoch time, in
            // seconds. For example, 1000 minus 940 gives 60, shown as one minute.
            var countdown = Player.NextEnergyRechargeDate - TimeService.CurrentTime.EpochTime();
            
            View.UpdateFakeEnergyCountdown(TimeSpan.FromSeconds(countdown));
        }

        private void HandleBackButton()
        {
            // Back presses and close requests while the shop object is inactive are ignored, so
            // the close sequence does not run on a hidden shop.
            if (View.gameObject.activeInHierarchy)
            {
                CloseShop();
            }
        }
    }
}
