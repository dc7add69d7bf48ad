/*
 * Mediates the thank-you popup, which has two stages: a thank-you panel and a cross-promotion web
 * page. SetupThankyouPopupSignal supplies the page URL, which the view loads, and a store URL that
 * is kept for later. Continue moves to the cross-promotion stage when AAContentManager reports a
 * connection and otherwise finishes at once. Closing or opening the store dispatches
 * ThankYouSequenceFinishedSignal, and opening the store also launches the stored URL.
 */
using strange.extensions.mediation.impl;
using strange.extensions.signal.impl;
using UnityEngine;
using Alsanor.HiddenGame.Controller;
using Alsanor.HiddenGame.Model.Localization;
using Alsanor.HiddenGame.Service.CDNService;

namespace Alsanor.HiddenGame.Views.ThankyouPopup
{
    public class ThankyouPopupMediator : Mediator
    {
        [Inject] public ThankyouPopupView View { get; set; }
        [Inject] public ThankYouSequenceFinishedSignal ThankYouSequenceFinishedSignal { get; set; }
        [Inject] public SetupThankyouPopupSignal SetupThankyouPopupSignal { get; set; }

        private string crosspromotionUrl;
        private string crosspromotionStoreUrl;

        public override void OnRegister()
        {
            base.OnRegister();
            SetupThankyouPopupSignal.AddListener(SetupPopupForThankyou);
            View.ContinueBtnClicked.AddListener(HandleContinue);
            View.CrossPromoCloseBtnClicked.AddListener(HandleClose);
            View.OpenStoreBtnClicked.AddListener(HandleOpenStore);
        }

        public override void OnRemove()
        {
            SetupThankyouPopupSignal.RemoveListener(SetupPopupForThankyou);
            View.ContinueBtnClicked.RemoveListener(HandleContinue);
            View.CrossPromoCloseBtnClicked.RemoveListener(HandleClose);
            View.OpenStoreBtnClicked.RemoveListener(HandleOpenStore);
        }

        private void SetupPopupForThankyou(string adUrl, string storeUrl)
        {
            crosspromotionUrl = adUrl;
            crosspromotionStoreUrl = storeUrl;
            View.SetupForThankyou(crosspromotionUrl);
        }

        /// <summary>
        /// Skips the cross-promotion stage when AAContentManager reports no connection.
        /// </summary>
        private void HandleContinue()
        {
            if (AAContentManager.HasConnection)
            {
                SetupPopupForCrosspromotion();
            }
            else
            {
                HandleClose();
            }
        }

        private void SetupPopupForCrosspromotion()
        {
            View.SetupForCrosspromotion();
        }

        private void HandleClose()
        {
            ThankYouSequenceFinishedSignal.Dispatch();
        }

        private void HandleBackButton()
        {
            HandleClose();
        }

        /// <summary>
        /// Finishes the sequence first, then opens the store URL from the last setup through
        /// Application.OpenURL.
        /// </summary>
        private void HandleOpenStore()
        {
            HandleClose();
            Application.OpenURL(crosspromotionStoreUrl);
        }
    }
}
