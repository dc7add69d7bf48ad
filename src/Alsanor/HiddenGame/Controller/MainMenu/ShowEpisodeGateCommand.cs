/*
 * Opens the episode gate scene, but only while TimeService reports a valid time, which is the
 * connection check here. Execute retains the command and fades to black. When the fade-in
 * completes, CheckConnection either hides the internet-required popup and loads the gate scene
 * non-additively, or shows the popup. Retry hides the popup, shows the loading menu, refreshes the
 * time service with the CDN timeout and checks again. Cancel hides the popup and goes to the main
 * menu. The popup's toggle forwards the allow-mobile-downloads setting.
 */
using System;
using Alsanor.HiddenGame.Controller.GameFlow;
using Alsanor.HiddenGame.Model.UI;
using Alsanor.HiddenGame.Setup;
using Alsanor.HiddenGame.Views.Common;

namespace Alsanor.HiddenGame.Controller.MainMenu
{
	public class ShowEpisodeGateCommand : LoadAndRetainUntilContextStartedCommand
	{

		public ShowEpisodeGateCommand ()
		{
		}

        [Inject]
        public ShowLoadingMenuSignal ShowLoadingMenuSignal { get; set; }

        [Inject]
        public EnableEpisodeGateButtonsSignal EnableEpisodeGateButtonsSignal { get; set; }

        [Inject]
        public Service.ITrackingService TrackingService { get; set; }

        [Inject]
        public Service.ITimeService TimeService { get; set; }

        [Inject]
        public LoadMainMenuSceneSignal LoadMainMenuSceneSignal { get; set; }

        [Inject]
        public LoadingFadeinCompletedSignal LoadingFadeinCompletedSignal { get; set; }

        [Inject]
        public ShowGenericPopupSignal ShowGenericPopupSignal { get; set; }
        
        [Inject]
        public Model.Player.GameSettings GameSettings { get; set; }

        [Inject]
        public ToggleAllowMobileDownloadsSignal ToggleAllowMobileDownloadsSignal { get; set; }
    
		[Inject]
		public Service.Configuration.GenericConfigurationManager GenericConfigurationManager { get; set; }

        protected override MainView MainView {
            get {
                return MainView.EpisodeGateScene;
            }
        }

        protected override bool LoadAdditively {
            get {
                return false;
            }
        }

        protected override void HandleContextAction(HiddenBaseContext context){
            // Base handling first, then the gate buttons are enabled once the gate context exists.
            base.HandleContextAction (context);
			
            EnableEpisodeGateButtonsSignal.Dispatch ();
        }

        /// <summary>
        /// Built lazily; a null buttonCallbacks marks a popup that is not built yet.
        /// </summary>
        protected PopupConfig _internetRequiredPopup;
        protected PopupConfig InternetRequiredPopup {

            get {
                // The base config and callbacks are set only once. Its one button retries, its one
                // toggle sets mobile downloads, and the close button cancels.
                if (_internetRequiredPopup.buttonCallbacks == null) {
                    _internetRequiredPopup = PopupConfig.InternetRequired;
                    _internetRequiredPopup.buttonCallbacks = new UnityEngine.Events.UnityAction[1] { HandlePopupRetry };
                    _internetRequiredPopup.toggleCallbacks = new UnityEngine.Events.UnityAction<bool>[1] { HandlePopupToggleChanged };
                    _internetRequiredPopup.closeButtonCallback = this.HandlePopupCancel;
                }
                // Button and toggle states are refreshed on every read, so the toggle always shows
                // the current AllowMobileDownloads value.
                _internetRequiredPopup.buttonStates = new bool[]{ true };
                _internetRequiredPopup.toggleStates = new bool[]{ GameSettings.AllowMobileDownloads };
                
                return _internetRequiredPopup;
            }
        }

        public override void Execute ()
        {
            Retain ();
            // The check waits for the fade-in to finish; the listener is removed on the first
            // call.
            LoadingFadeinCompletedSignal.AddListener (CheckConnection);
            ShowLoadingMenuSignal.Dispatch (LoadingState.FadeToBlack);
        }

        /// <summary>
        /// Has no parameters so it fits the fade-in signal; it marks the first attempt.
        /// </summary>
        private void CheckConnection() {
            CheckConnection(true);
        }

        private void CheckConnection(bool firstTry) {
            // Removing the listener keeps later fade-ins from starting another check; retries call
            // the bool overload directly.
            LoadingFadeinCompletedSignal.RemoveListener (CheckConnection);

            AlsanorDebug.Trace(TimeService.IsValid);

            if (TimeService.IsValid) {
                // On success the popup is hidden first, in case a retry showed it, and then
                // base.Execute loads the gate scene.
                ShowGenericPopupSignal.Dispatch(false, InternetRequiredPopup);
                base.Execute ();
            } else {
                Services.ErrorAnalytics.ErrorAnalytics.AddBreadcrumb($"[{Threadsafe.Time.Now().ToLongTimeString()}] No internet connection");
                ShowGenericPopupSignal.Dispatch(true, InternetRequiredPopup);
                // Only the first failure is tracked, so repeated retries add no further errorpopup
                // events.
                if (firstTry) {
                    TrackingService.TrackEvent("errorpopup", "noconnection");
                }
            }
        }

        void HandlePopupRetry() {
            ShowGenericPopupSignal.Dispatch(false, InternetRequiredPopup);
			ShowLoadingMenuSignal.Dispatch (LoadingState.FadeToLoadingMenu);
			// The callback runs on the main thread after the update whatever time it returns, and
			// TimeService.IsValid then decides the outcome.
			PromiseExtensions.QueueOnMainThread<DateTime>(TimeService.UpdateAsync(GenericConfigurationManager.Cdn.progressTimeoutFront), (time) => {
				CheckConnection(false);
            });
        }

        void HandlePopupCancel() {
            ShowGenericPopupSignal.Dispatch(false, InternetRequiredPopup);
            LoadMainMenuSceneSignal.Dispatch ();
        }

        protected void HandlePopupToggleChanged(bool state) {
            ToggleAllowMobileDownloadsSignal.Dispatch(state);
        } 
	}
}
