/*
 * Turns each ShowLoadingMenuSignal dispatch into calls on LoadingMenuView. LoadingState.End fades
 * the screen out, dispatching LoadingFadeoutCompletedSignal and hiding the spinner when the fade
 * ends, and pops the back handler; any other state clears the label, fades in with
 * LoadingFadeinCompletedSignal as the completion callback and pushes the back handler.
 */
namespace Alsanor.HiddenGame.Views.Common {

    using System.Collections;
    using strange.extensions.mediation.impl;
    using UnityEngine;
    using Alsanor.HiddenGame.Android;
    using Alsanor.HiddenGame.Controller;
    using Alsanor.HiddenGame.Model.Localization;
    using Alsanor.HiddenGame.Model.Player;
    using Alsanor.HiddenGame.Model.Tutorial;
    using Alsanor.HiddenGame.Model.UI;

    public class LoadingMenuMediator : Mediator {

        [Inject]
        public LoadingMenuView View { get; set; }

        [Inject]
        public ShowLoadingMenuSignal ShowLoadingMenuSignal { get; set; }

        [Inject]
        public LoadingFadeinCompletedSignal LoadingFadeinCompletedSignal { get; set; }

        [Inject]
        public LoadingFadeoutCompletedSignal LoadingFadeoutCompletedSignal { get; set; }

        [Inject]
        public ShowReachabilityPopupSignal ShowReachabilityPopupSignal { get; set; }

        [Inject]
        public GameState GameState { get; set; }

        [Inject]
        public UIFlowModel UIFlowModel { get; set; }

        #region mediator lifecycle

        public override void OnRegister() {
            ShowLoadingMenuSignal.AddListener(ShowLoadingMenu);
        }

        public override void OnRemove() {
            ShowLoadingMenuSignal.RemoveListener(ShowLoadingMenu);
        }

        #endregion

        /// <summary>
        /// Its body is empty, so while it is pushed for the loading screen a back press that
        /// reaches it has no effect.
        /// </summary>
        void BackButtonHandler(){
        }

        private void ShowLoadingMenu(LoadingState loadingState) {
            if(loadingState == LoadingState.End) {
                View.HideLoading(() =>{
                        LoadingFadeoutCompletedSignal.Dispatch();
                        ProgressSpinner.HideSpinner();
                    });
                // The spinner is also hidden 0.2 seconds after End on this mediator's own
                // coroutine, whether or not the fade-out has finished; WaitForSeconds uses scaled
                // time, so with Time.timeScale at 0 this never fires.
                StartCoroutine(DelayedHideProgressSpinner());
                BackButtonView.PopBackButtonHandler(BackButtonHandler);
            } else {
                View.Label.text = string.Empty;
                View.ShowLoading(loadingState, LoadingFadeinCompletedSignal.Dispatch);
                BackButtonView.PushBackButtonHandler(BackButtonHandler);
            }
        }

        private IEnumerator DelayedHideProgressSpinner() {
            yield return new WaitForSeconds(0.2f);
            ProgressSpinner.HideSpinner();
        }
    }
}
