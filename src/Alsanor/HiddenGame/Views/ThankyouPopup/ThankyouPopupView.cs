/*
 * Displays the thank-you panel and the cross-promotion web view, and turns button presses and web
 * page messages into signals for the mediator. SetupForThankyou loads the page ahead of time and
 * plays the show animation followed by a looping one. SetupForCrosspromotion stops that loop,
 * plays the hide animation, then swaps panels and shows the web view. The page asks to close or
 * open the store through UniWebView messages, which are told apart by their path.
 */
using System;
using System.Collections;
using strange.extensions.signal.impl;
using UnityEngine;
using UnityEngine.UI;
using Alsanor.HiddenGame.Views.Common;

namespace Alsanor.HiddenGame.Views.ThankyouPopup
{
    public class ThankyouPopupView : BaseView
    {
        public GameObject thankyouPanel;
        public Button thankyouContinueBtn;
        public GameObject crosspromotionPanel;
        public Button crossPromotionCloseBtn;
        public Signal ContinueBtnClicked = new Signal();
        public Signal CrossPromoCloseBtnClicked = new Signal();
        public Signal OpenStoreBtnClicked = new Signal();
        public AnimationClip showThankyou;
        public AnimationClip thankyouLoop;
        public AnimationClip hideThankyou;
        public UniWebView uniWebView;
        
        
        /// <summary>
        /// Both panels start hidden until the mediator calls a setup method.
        /// </summary>
        private void Awake()
        {
            thankyouPanel.gameObject.SetActive(false);
            crosspromotionPanel.gameObject.SetActive(false);
        }

        public void SetupForThankyou(string webViewUrl)
        {
            thankyouPanel.gameObject.SetActive(true);
            crosspromotionPanel.gameObject.SetActive(false);
            thankyouContinueBtn.onClick.AddListener(OnContinueBtnClicked);
            SetWebView(webViewUrl);
            StartCoroutine(ShowThankyouAnimations());
        }

        /// <summary>
        /// Waits for the show clip to finish, then starts the loop clip without waiting for it.
        /// </summary>
        private IEnumerator ShowThankyouAnimations()
        {
            yield return StartCoroutine(animation.PlayAnimationRoutine(showThankyou));
            StartCoroutine(animation.PlayAnimationRoutine(thankyouLoop));
        }

        private void OnContinueBtnClicked()
        {
            ContinueBtnClicked.Dispatch();
        }

        public void SetupForCrosspromotion()
        {
            StartCoroutine(ShowCrosspromotionRoutine());
        }

        /// <summary>
        /// The loop is stopped before the hide clip plays. The close button is wired and the panels
        /// are swapped only after the hide animation finishes.
        /// </summary>
        private IEnumerator ShowCrosspromotionRoutine()
        {
            animation.Stop();
            yield return StartCoroutine(animation.PlayAnimationRoutine(hideThankyou));
            crossPromotionCloseBtn.onClick.AddListener(OnCrossPromoCloseBtnClicked);
            thankyouPanel.gameObject.SetActive(false);
            crosspromotionPanel.gameObject.SetActive(true);
            uniWebView.Show();
        }

        /// <summary>
        /// Configures the web view for a wide viewport, a loading spinner and manual loading, then
        /// loads the URL straight away while the thank-you panel is still up, so the page can be
        /// ready when Show is called.
        /// </summary>
        private void SetWebView(string webViewUrl)
        {
            crosspromotionPanel.gameObject.SetActive(true);
            uniWebView.SetUseWideViewPort(true);
            uniWebView.OnReceivedMessage += OnReceivedMessage;
            uniWebView.loadOnStart = false;
            uniWebView.SetShowSpinnerWhenLoading(true);
            uniWebView.url = webViewUrl;
            uniWebView.Load();
        }

        /// <summary>
        /// A "close" path unsubscribes this handler and dispatches the close signal, and a "store"
        /// path dispatches the store signal; other paths are ignored. The store path leaves the
        /// handler subscribed, so the page can send it more than once.
        /// </summary>
        private void OnReceivedMessage(UniWebView webView, UniWebViewMessage message)
        {
            if (string.Equals(message.path, "close"))
            {
                uniWebView.OnReceivedMessage -= OnReceivedMessage;
                OnCrossPromoCloseBtnClicked();
            }
            else if (string.Equals(message.path, "store"))
            {
                OpenStoreBtnClicked.Dispatch();
            }
        }

        private void OnCrossPromoCloseBtnClicked()
        {
            CrossPromoCloseBtnClicked.Dispatch();
        }
    }
}
