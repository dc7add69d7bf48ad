/*
 * Asks the player to confirm a full progress reset. On OK it wipes every episode's progress,
 * saves, and restarts at the first episode. The command retains itself while the popup is open so
 * the button handlers can still run on it. Cancel changes nothing.
 */
using Alsanor.HiddenGame.Model.Player;
using Alsanor.HiddenGame.Model.Player.Progress;
using Alsanor.HiddenGame.Model.Player.Setting;
using Alsanor.HiddenGame.Service;
using Alsanor.HiddenGame.Views.Common;
using Alsanor.Tracking;



namespace Alsanor.HiddenGame.Controller.Task
{
    public class TryResetPlayerCommand : strange.extensions.command.impl.Command
    {
        [Inject]
        public ITask Task { get; set; }

        [Inject]
        public Player Player { get; set; }

        [Inject]
        public ShowGenericPopupSignal ShowGenericPopupSignal { set; get; }

        [Inject]
        public LoadEpisodeSignal LoadEpisodeSignal { set; get; }

        [Inject]
        public ITrackingService TrackingService { set; get; }

        [Inject]
        public CloseCurrentMainViewSignal CloseCurrentMainViewSignal { set; get; }

        [Inject]
        public SaveCurrentPlayerSignal SaveCurrentPlayerSignal { set; get; }

        private PopupConfig _popupConfig;

        /// <summary>
        /// Built on the first read from the ResetPlayer preset, with the OK and Cancel handlers
        /// attached. A null buttonCallbacks marks it as not yet built, so later reads reuse the
        /// built value.
        /// </summary>
        private PopupConfig PopupConfig
        {
            get
            {
                if (_popupConfig.buttonCallbacks == null)
                {
                    _popupConfig = PopupConfig.ResetPlayer;
                    _popupConfig.buttonCallbacks = new UnityEngine.Events.UnityAction[] { HandleButtonOk, HandleButtonCancel};
                }
                return _popupConfig;
            }
        }

        public override void Execute()
        {
            ShowGenericPopupSignal.Dispatch(true, PopupConfig);
            Retain();
        }

        private void HandleButtonOk()
        {
            Player.Resetted = true;
			// Every entry in EpisodeProgresses is cleared, not only the current episode's, and
			// DateFinished goes back to default(DateTime).
			foreach (EpisodeProgress episodeProgress in Player.EpisodeProgresses.Values)
			{	
				episodeProgress.DateFinished = default(System.DateTime);

                episodeProgress.CompletedTasks.Clear();
                episodeProgress.StartedTimerTasks.Clear();
                episodeProgress.CompletedBonusTasks.Clear();

                episodeProgress.PuzzlePiecesFound.Clear();
                episodeProgress.ChoicesMade.Clear();
                episodeProgress.HasPreorderedNextEpisode = false;
                episodeProgress.HasSkippedTimerForNextEpisode = false;
                episodeProgress.IsSkipped = false;
                episodeProgress.PlayableScenes = 0;
			}

			// Saving after the loop means the stored player holds the cleared progress by the time
			// the first episode load is dispatched.
			SaveCurrentPlayerSignal.Dispatch();
            TrackingService.TrackEvent("reset");
            CloseCurrentMainViewSignal.Dispatch();
            LoadEpisodeSignal.Dispatch(Constants.GameConstants.FIRST_EPISODE);
        }


        private void HandleButtonCancel()
        {
            
        }

    }
}
