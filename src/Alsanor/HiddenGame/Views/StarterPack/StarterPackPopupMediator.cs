/*
 * Drives the starter pack popup, which switches between a buy panel and a nag panel on one view.
 * ShowStarterPackSignal opens the buy panel with a PackConfig that is stored in packConfig and
 * read by every later step. Cancelling the buy panel shows the nag panel and starts a countdown on
 * each tick; confirming the nag returns to the buy panel, and cancelling it closes the popup.
 * Buying checks the network first. On CI or staging builds it dispatches PurchaseSignal directly;
 * otherwise it starts a store purchase and waits for a transaction signal. After a purchase
 * succeeds, one item popup is shown per pack entry in turn and the starter pack scene is closed.
 */
using strange.extensions.mediation.impl;
using strange.extensions.injector;
using strange.extensions.signal.impl;
using Alsanor.Tracking;
using Alsanor.Tracking.Parameters;
using UnityEngine;
using System;
using Alsanor.InAppPurchase;
using Alsanor.HiddenGame.Model.UI;
using Alsanor.HiddenGame.Service;
using Alsanor.HiddenGame.Service.Configuration;
using Alsanor.HiddenGame.Views.Common;
using Alsanor.HiddenGame.Model.Localization;
using Alsanor.HiddenGame.Controller.Offers;
using Alsanor.HiddenGame.Controller;
using Alsanor.HiddenGame.Views.PlayerItemPopup;
using Alsanor.HiddenGame.Setup;
using System.Linq;

namespace Alsanor.HiddenGame.Views.StarterPack
{
    public class StarterPackPopupMediator : Mediator
    {
        [Inject]
        public ShowStarterPackSignal ShowStarterPackSignal { get; set; }
        [Inject]
        public StarterPackPopupView View { get; set; }
        [Inject]
        public IPaymentService PaymentService { get; set; }
        [Inject]
        public ITickService TickService { get; set; }
        [Inject]
        public ShowOffersCommand ShowOffersCommand { get; set; }
        [Inject]
        public ShowGenericPopupSignal ShowGenericPopupSignal { get; set; }
        [Inject]
        public CloseMainViewSignal CloseMainViewSignal { get; set; }
        [Inject]
        public ShowPlayerItemPopupSignal ShowPlayerItemPopupSignal { get; set; }
        [Inject]
        public PurchaseSignal PurchaseSignal { get; set; }
        [Inject]
        public TriggerDailyRewardSignal TriggerDailyRewardSignal { get; set; }
        [Inject]
        public CloseDailyRewardPopupSignal CloseDailyRewardPopupSignal { get; set; }
        [Inject]
        public TransactionSucceededSignal TransactionSucceededSignal { get; set; }
        [Inject]
        public TransactionFailedSignal TransactionFailedSignal { get; set; }
        [Inject]
        public TransactionCancelledSignal TransactionCancelledSignal { get; set; }

        /// <summary>
        /// Pack currently shown. ShowBuyPopup sets it and all the handlers below read it, so they
        /// depend on ShowBuyPopup having run first.
        /// </summary>
        private PackConfig packConfig = null;
        
        /// <summary>
        /// Wires the signals and panel buttons, then hides the popup until a pack is shown.
        /// TransactionSucceededSignal is not subscribed here: Buy adds it for each purchase and
        /// every outcome handler removes it, so only a purchase started from this popup leads to
        /// the item popups.
        /// </summary>
        public override void OnRegister()
        {
            ShowStarterPackSignal.AddListener(ShowBuyPopup);
            View.panelBuy.ClickedCancel += ShowNagPopup;
            View.panelBuy.ClickedOk += Buy;
            View.panelNag.ClickedCancel += Close;
            View.panelNag.ClickedOk += ReturnToBuy;
            TransactionFailedSignal.AddListener(HandleTransactionFailed);
            TransactionCancelledSignal.AddListener(HandleTransactionCancelled);

            gameObject.SetActive(false);
        }

        /// <summary>
        /// The countdown listener is removed as well, in case the nag panel was still ticking when
        /// the mediator goes away.
        /// </summary>
        public override void OnRemove()
        {
            ShowStarterPackSignal.RemoveListener(ShowBuyPopup);
            TickService.SecondsUpdateSignal.RemoveListener(HandleSecondsUpdatedSignal);
            TransactionFailedSignal.RemoveListener(HandleTransactionFailed);
            TransactionCancelledSignal.RemoveListener(HandleTransactionCancelled);
        }

        /// <summary>
        /// Opens the buy panel for the given pack. SetupProducts runs before panelBuy.Setup, so the
        /// config passed to the panel already carries whatever products could be looked up.
        /// </summary>
        private void ShowBuyPopup(PackConfig config)
        {
            packConfig = config;
            SetupProducts();
            gameObject.SetActive(true);
            View.panelBuy.gameObject.SetActive(true);
            View.panelNag.Close();
            View.panelBuy.Setup(config);
        }

        /// <summary>
        /// Switches to the nag panel and subscribes to the tick service, so
        /// HandleSecondsUpdatedSignal refreshes the countdown on each SecondsUpdateSignal until the
        /// time runs out or the popup closes.
        /// </summary>
        private void ShowNagPopup()
        {
            View.panelNag.Setup(packConfig);
            TickService.SecondsUpdateSignal.AddListener(HandleSecondsUpdatedSignal);
            View.panelNag.gameObject.SetActive(true);
            View.panelBuy.Close();
        }

        /// <summary>
        /// Goes back from the nag panel to the buy panel by re-running ShowBuyPopup with the same
        /// pack, so products are resolved again.
        /// </summary>
        private void ReturnToBuy()
        {
            View.panelNag.Close();
            ShowBuyPopup(packConfig);
        }

        /// <summary>
        /// Starts a purchase of packConfig.id. When offline, it shows the generic no-connection
        /// popup and does nothing else. On CI or staging builds it skips the store and uses
        /// DummyBuy. Otherwise the loading animation stays visible until a success, failure or
        /// cancel signal arrives.
        /// </summary>
        private void Buy()
        {
            if (NetworkStatus.status != NetworkStatus.NETWORK_STATUS.ONLINE)
            {
                ShowGenericPopupSignal.Dispatch(true, GetPopup());
                return;
            }

            if (Constants.SbsConstants.CI_BUILD || Constants.SbsConstants.STAGING_BUILD)
            {
                DummyBuy();
                return;
            }
            
            AlsanorDebug.Trace("Initialize Purchase");
            View.ShowLoadingAnimation(true);
            // Subscribed before the store call, so a success reported during Purchase still
            // reaches the handler; the success, failure and cancel handlers each remove it again.
            TransactionSucceededSignal.AddListener(HandleTransactionSuccess);
            var store = Store.GetStore();
            store.Purchase(packConfig.id);
        }

        /// <summary>
        /// A cancelled purchase removes the pending success listener and hides the loading
        /// animation, leaving the buy panel open for another try.
        /// </summary>
        private void HandleTransactionCancelled(string productId)
        {
            AlsanorDebug.Trace("Transaction cancelled");
            TransactionSucceededSignal.RemoveListener(HandleTransactionSuccess);
            View.ShowLoadingAnimation(false);
        }

        /// <summary>
        /// Clean-up is the same as for a cancellation; the error code is only logged.
        /// </summary>
        private void HandleTransactionFailed(string product, TransactionErrorCode error)
        {
            AlsanorDebug.Trace("Transaction failed", product, error);
            TransactionSucceededSignal.RemoveListener(HandleTransactionSuccess);
            View.ShowLoadingAnimation(false);
        }

        /// <summary>
        /// Removes itself first, so it runs once per purchase, then continues to the item popups
        /// and scene close.
        /// </summary>
        private void HandleTransactionSuccess(string productId)
        {
            AlsanorDebug.Trace("Transaction succeeded");
            TransactionSucceededSignal.RemoveListener(HandleTransactionSuccess);
            View.ShowLoadingAnimation(false);
            ShowPurchaseAndCloseStarterPackScene();
        }

        private void ShowPurchaseAndCloseStarterPackScene()
        {
            ShowPlayerItemPopups();
            CloseMainViewSignal.Dispatch(MainView.StarterPackScene);
        }

        /// <summary>
        /// Dispatches PurchaseSignal with the pack id without going through the store, then
        /// continues the same way as after a real success.
        /// </summary>
        private void DummyBuy()
        {
            PurchaseSignal.Dispatch(packConfig.id);
            ShowPurchaseAndCloseStarterPackScene();
        }

        /// <summary>
        /// Shows packConfig.items one at a time. Each popup's callback calls this method with the
        /// next index, and the chain stops once index reaches the item count. For three items the
        /// calls use 0, 1 and 2, and the call with 3 shows nothing; an empty list shows no popup at
        /// all.
        /// </summary>
        private void ShowPlayerItemPopups(int index = 0)
        {
            if (packConfig.items.Count > index)
            {
                ShopEntry entry = packConfig.items[index];
                PlayerItemPopupConfig config = PlayerItemPopupConfig.Get(entry.playerItem, PopupMessageType.Add, entry.amount, entry.itemOrderId, true);
                int increasedIndex = index + 1;
                ShowPlayerItemPopupSignal.Dispatch(config, () => ShowPlayerItemPopups(increasedIndex));
            }
        }

        /// <summary>
        /// Builds the no-connection popup. Its single try-again button runs ClosePopup, and the
        /// back button can also close it.
        /// </summary>
        private PopupConfig GetPopup()
        {
            var popupConfig = new PopupConfig(GenericPopUpId.GenericPopup)
            {
                title = Localization.GetText("loadingmenu.popupnoconnection.title"),
                body = Localization.GetText("starterpack.popupnoconnection.message"),
                buttonCaptions = new[] {
                    Localization.GetText("mainmenuscene.buttontryagain")
                },
                buttonCallbacks = new[] {
                    new UnityEngine.Events.UnityAction(ClosePopup)
                },
                shouldCloseOnBackButton = true,
                shouldAutoClose = new[] { true }
            };
            return popupConfig;
        }

        /// <summary>
        /// Hides the generic popup by dispatching false with a fresh config of the same popup id.
        /// </summary>
        private void ClosePopup()
        {

            ShowGenericPopupSignal.Dispatch(false, new PopupConfig(GenericPopUpId.GenericPopup));
        }
    
        /// <summary>
        /// Hides the popup and both panels and stops the countdown. packConfig is kept until the
        /// next ShowBuyPopup replaces it.
        /// </summary>
        private void Close()
        {
            gameObject.SetActive(false);
            View.panelBuy.gameObject.SetActive(false);
            View.panelNag.gameObject.SetActive(false);
            TickService.SecondsUpdateSignal.RemoveListener(HandleSecondsUpdatedSignal);
        }

        /// <summary>
        /// Tick handler for the nag countdown. panelNag must be a NagView, because the cast
        /// otherwise gives null. The pack comes from the nag view's own packConfig, not from this
        /// mediator's field. At exactly zero the time is still shown; at minus one second the
        /// listener is removed and the last shown value stays on screen.
        /// </summary>
        private void HandleSecondsUpdatedSignal(float seconds)
        {
            NagView nagView = View.panelNag as NagView;
            TimeSpan timeLeft = ShowOffersCommand.GetTimeLeft(nagView.packConfig);
            if (timeLeft < TimeSpan.Zero)
            {
                StopTick();
                return;
            }
            nagView.SetTime(timeLeft);
        }

        private void StopTick()
        {
            TickService.SecondsUpdateSignal.RemoveListener(HandleSecondsUpdatedSignal);
        }

        /// <summary>
        /// Fills packConfig.product and referenceProduct. If either one is missing, both are looked
        /// up in the cached store products, by pack id and by realValue respectively, and an id
        /// with no match yields null. If one is still null afterwards, the editor and CI or staging
        /// builds get placeholder prices, while other builds keep the nulls.
        /// </summary>
        private void SetupProducts()
        {
            if (packConfig.product == null || packConfig.referenceProduct == null)
            {
                AlsanorDebug.Trace("use cached products");
                Product[] cachedProducts = PaymentService.LoadCachedProducts();
                packConfig.product = cachedProducts.FirstOrDefault(p => p.productId == packConfig.id);
                packConfig.referenceProduct = cachedProducts.FirstOrDefault(p => p.productId == packConfig.realValue);
            }
            if (packConfig.product == null || packConfig.referenceProduct == null)
            {
                if (Application.isEditor
                    || Constants.SbsConstants.CI_BUILD || Constants.SbsConstants.STAGING_BUILD)
                {
                    SetupDummyProducts();
                }
            }
        }

        /// <summary>
        /// Placeholder prices for testing: 10 for the reference product and 2 for the pack. Both
        /// are overwritten even if one of them was already found.
        /// </summary>
        private void SetupDummyProducts()
        {
            AlsanorDebug.LogWarning("using dummy products");
            packConfig.referenceProduct = new Product()
            {
                priceAmount = 10f,
                priceText = "10$",
            };

            packConfig.product = new Product()
            {
                priceAmount = 2f,
                priceText = "2$",
            };
        }
    }
}
