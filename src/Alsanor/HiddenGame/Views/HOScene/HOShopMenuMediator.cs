/*
 * Runs the in-scene shop popup. Opening it pauses the scene, fills the view with the payment
 * service's entry for the requested item, and registers a back-button handler. A purchase request
 * is sent out, and its single reply either plays the bought animation or shows the out-of-cash
 * state. Closing the popup unpauses the scene, refreshes hint charges and removes the back-button
 * handler.
 */
using UnityEngine;
using Alsanor.HiddenGame.Constants;
using Alsanor.HiddenGame.Controller;
using Alsanor.HiddenGame.Model.Player.Progress;
using Alsanor.HiddenGame.Service.Configuration;
using Alsanor.HiddenGame.Views.Common;

namespace Alsanor.HiddenGame.Views.HOScene
{
    public class HOShopMenuMediator : strange.extensions.mediation.impl.Mediator
    {
        [Inject]
        public HOShopMenuView View
        {
            get;
            set;
        }

        [Inject]
        public HOShowShopMenuSignal HOShowShopMenuSignal
        {
            get;
            set;
        }

        [Inject]
        public BuyItemsSignal BuyItemsSignal
        {
            get;
            set;
        }

        [Inject]
        public BuyItemsSuccessSignal BuyItemsSuccessSignal
        {
            get;
            set;
        }

        [Inject]
        public HOPauseSignal HoPauseSignal
        {
            get;
            set;
        }

        [Inject]
        public HOUpdateHintChargesSignal HOUpdateHintChargesSignal
        {
            get;
            set;
        }

        [Inject]
        public IPaymentService PaymentService
        {
            get;
            set;
        }

        public override void OnRegister()
        {
            HOShowShopMenuSignal.AddListener(HandleShowShopMenu);
            View.BuyItemSignal.AddListener(HandleBuyItem);
            View.PopupClosedSignal.AddListener(HandlePopupClosed);

            View.gameObject.SetActive(false);
        }

        /// <summary>
        /// The success listener is removed too, in case a purchase reply is still pending.
        /// </summary>
        public override void OnRemove()
        {
            HOShowShopMenuSignal.RemoveListener(HandleShowShopMenu);
            View.BuyItemSignal.RemoveListener(HandleBuyItem);
            View.PopupClosedSignal.RemoveListener(HandlePopupClosed);
            BuyItemsSuccessSignal.RemoveListener(HandleBuyItemsSuccess);

            BackButtonView.PopBackButtonHandler(HandleBackButton);
        }

        private void HandleShowShopMenu(PlayerItem playerItem)
        {
            HoPauseSignal.Dispatch(true);
            View.SetupShopMenuView(PaymentService.GetHOSceneItem(playerItem));
            View.ShowPopup();
            BackButtonView.PushBackButtonHandler(HandleBackButton);
        }

        /// <summary>
        /// The reply listener is added just before dispatch and removes itself on the first reply,
        /// so each purchase gets one response.
        /// </summary>
        private void HandleBuyItem(ShopEntry entry)
        {
            BuyItemsSuccessSignal.AddListener(HandleBuyItemsSuccess);
            BuyItemsSignal.Dispatch(entry);
        }

        private void HandleBuyItemsSuccess(ShopEntry entry, bool success)
        {
            BuyItemsSuccessSignal.RemoveListener(HandleBuyItemsSuccess);

            if (success)
            {
                View.PlayBoughtAnimation();

                // After a successful purchase, the back button no longer closes the popup through
                // this handler.
                BackButtonView.PopBackButtonHandler(HandleBackButton);
            }
            else
            {
                View.ShowOutOfCash();
            }
        }

        private void HandlePopupClosed()
        {
            HoPauseSignal.Dispatch(false);
            HOUpdateHintChargesSignal.Dispatch();

            BackButtonView.PopBackButtonHandler(HandleBackButton);
        }

        private void HandleBackButton()
        {
            // Closes only while the popup is shown and accepting interaction; otherwise a back
            // press does nothing here.
            if (View.gameObject.activeInHierarchy && View.InteractionEnabled)
            {
                View.ClosePopup(null);
            }
        }
    }
}
