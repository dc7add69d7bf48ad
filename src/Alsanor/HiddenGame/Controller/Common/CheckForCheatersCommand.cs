/*
 * Marks the player as a cheater when the stored max-energy change date lies too far ahead of the
 * server time, then saves the player. Outside production builds it also fades to black and shows a
 * warning popup. The command stays retained until the player presses OK.
 */
namespace Alsanor.HiddenGame.Controller.Common
{
	using Alsanor.HiddenGame;
    using Alsanor.HiddenGame.Constants;
    using Alsanor.HiddenGame.Model.Player;
    using Alsanor.HiddenGame.Model.Player.Progress;
    using Alsanor.HiddenGame.Service;
    using Alsanor.HiddenGame.Views.Common;
    using strange.extensions.command.impl;
    using UnityEngine.Events;
    using Alsanor.Threadsafe;
	
	public class CheckForCheatersCommand : Command {
		[Inject]
		public Player Player { get; set; }

		[Inject]
		public ITimeService ServerTimeService { get; set; }

		[Inject]
		public ShowGenericPopupSignal ShowGenericPopupSignal { get; set; }

        [Inject]
        public ShowLoadingMenuSignal ShowLoadingMenuSignal { get; set; }

        [Inject]
        public SaveCurrentPlayerSignal SaveCurrentPlayerSignal { get; set; }


        [Inject]
        public Model.UI.UIFlowModel UIFlowModel { get; set; }

		/// <summary>
		/// Allowed lead of the change date over server time, in the units returned by
		/// Time.EpochTime.
		/// </summary>
		private const int BUFFER = 600;

        private PopupConfig _popupConfig;

        private int CurrentTime
        {
            get {
                return Time.EpochTime(ServerTimeService.CurrentTime);
            }
        }

        PopupConfig PopupConfig
        {
            get {
                if (_popupConfig.buttonCallbacks == null) {
                    _popupConfig = PopupConfig.CheaterWarning;
                    _popupConfig.buttonCallbacks = new UnityAction[] { HandleButtonOk };
                }
                return _popupConfig;
            }
        }

        public override void Execute()
        {
            // Only a non-zero date at least BUFFER ahead of the server clock counts. With a
            // current time of 1000, a date of 1700 is flagged and a date of 1500 returns here.
            if (Player.MaxEnergyModDate == 0 || Player.MaxEnergyModDate < CurrentTime + BUFFER) {
                return;
            }
            // The flag is set and saved only once.
            if (Player.Cheated) {
                return;
            }
            Player.Cheated = true;
            SaveCurrentPlayerSignal.Dispatch();

			// In production builds the player is flagged and saved without any popup.
			if(SbsConstants.PRODUCTION_BUILD) {
				return;
			}

            Retain();

			ShowLoadingMenuSignal.Dispatch(LoadingState.FadeToBlack);
            ShowGenericPopupSignal.Dispatch(true, PopupConfig);
        }

        void HandleButtonOk()
        {
			// The loading overlay is ended only when the main views have started.
			if (UIFlowModel.AllMainViewsStarted) {
				ShowLoadingMenuSignal.Dispatch(LoadingState.End);
			}
            Release();
        }
    }
}
