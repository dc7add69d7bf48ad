/*
 * Plays the player's current cutscene video and shows its subtitles. On register it wires the
 * view's skip, finish and load-failure signals and waits for ContextStartedSignal. Once a context
 * whose MainView is Cutscene starts, it tracks the start, plays the file resolved by
 * AAContentManager and advances subtitles on the video's frame updates. Skipping and finishing
 * both go through Exit, which tracks the end, drops the listeners and closes the current main
 * view. Load failures are forwarded as a disk error popup.
 */
namespace Alsanor.HiddenGame.Views
{
    using Controller;
    using strange.extensions.context.api;
    using UnityEngine;
	using global::Alsanor.HiddenGame.Model.Player.Progress;
    using global::Alsanor.HiddenGame.Model.Player;
    using global::Alsanor.HiddenGame.Setup;
    using global::Alsanor.HiddenGame.Constants;
    using global::Alsanor.HiddenGame.Model.General;
    using global::Alsanor.HiddenGame.Model.UI;

	public class CutsceneMediator : strange.extensions.mediation.impl.Mediator
    {
        [Inject]
        public CutsceneView                             View { get; set; }

        [Inject]
        public Player                                   Player { get; set; }

        [Inject]
        public CloseCurrentMainViewSignal               CloseCurrentMainViewSignal { get; set; }

        [Inject]
        public GameSettings                             GameSettings { get; set; }

        [Inject(ContextKeys.CONTEXT_VIEW)]
        public GameObject                               ContextView { get; set; }

        [Inject]
        public Service.CDNService.AAContentManager      AAContentManager { get; set; }

        [Inject]
        public TrackFunnelSignal                        TrackFunnelSignal { get; set; }

        [Inject]
        public ContextStartedSignal                     ContextStartedSignal { get; set; }

        [Inject]
        public ShowDiskErrorPopUpSignal                 ShowDiskErrorPopUpSignal { get; set; }



        /// <summary>
        /// Index of the next subtitle line to show. It only grows, by at most one step per frame
        /// update.
        /// </summary>
        private int             _currentIndex;

        private Cutscene Cutscene
        {
            get
            {
                return Player.CurrentCutscene;
            }
        }

        private string CutsceneFilePath
        {
            get
            {
                // Needs Player.CurrentEpisode and Player.CurrentCutscene to be set before
                // StartCutscene runs.
                return AAContentManager.GetCutscenePath(Player.CurrentEpisode.Id, Cutscene.Id);
            }
        }


        private CutsceneLine CurrentLine
        {
            get
            {
                return Cutscene.Lines[_currentIndex];
            }
        }

        
        public override void OnRegister()
        {
            View.SkippedSignal.AddListener(HandleSkipped);
            // The skip button is visible only when DebugUnlocked is set in the game settings.
            View.ToggleSkipButton = GameSettings.DebugUnlocked;
            View.LoadFailedSignal.AddListener(HandleLoadFailedSignal);
            View.CutsceneFinishedSignal.AddListener(Exit);
            View.Init();
	        ContextStartedSignal.AddListener(HandleContextStarted);

            BackButtonView.PushBackButtonHandler(HandleBackButton);
        }

        public override void OnRemove()
        {
            ContextStartedSignal.RemoveListener(HandleContextStarted);
            BackButtonView.PopBackButtonHandler(HandleBackButton);
        }


        private void HandleContextStarted( HiddenBaseContext context )
        {
            // Contexts with any other main view are ignored. The listener removes itself on the
            // first match, so the cutscene starts only once.
            if ( context.MainView == MainView.Cutscene )
            {
	            ContextStartedSignal.RemoveListener(HandleContextStarted);
                StartCutscene();
            }
        }


        private void HandleBackButton()
        {
        }

        private void HandleSkipped()
        {
            Exit();
        }


        private void Exit()
        {
            TrackFunnel(FunnelType.movie_end);

            View.SkippedSignal.RemoveListener(HandleSkipped);
            View.CutsceneFinishedSignal.RemoveListener(Exit);
            View.LoadFailedSignal.RemoveListener(HandleLoadFailedSignal);
            ContextStartedSignal.RemoveListener(HandleContextStarted);
            CloseCurrentMainViewSignal.Dispatch();

            BackButtonView.PopBackButtonHandler(HandleBackButton);
        }

        private void StartCutscene()
        {
            TrackFunnel(FunnelType.movie_start);
            View.StartScene(CutsceneFilePath);
            View.VideoPlayer.OnFrameUpdated += UpdateSubtitle;
        }

        private void UpdateSubtitle( float videoPosition )
        {
            if ( _currentIndex < Cutscene.Lines.Count && videoPosition >= CurrentLine.time )
            {
                View.VideoPlayer.SetLocaKey( Cutscene.GetLocaKey( _currentIndex ) );
                _currentIndex++;
            }
        }

        private void HandleLoadFailedSignal(System.Exception ex)
        {
            ShowDiskErrorPopUpSignal.Dispatch(ex);
        }

        private void TrackFunnel(FunnelType funnelType)
        {
            // An unfinished current task reports the funnel name as it is, for example
            // "movie_start" with true. No task, or a completed one, reports "trailer.movie_start"
            // with false.
            if (Player.CurrentTask != null && !Player.CurrentTask.Progress.Completed)
            {
                TrackFunnelSignal.Dispatch(funnelType.ToString(), true);
            }
            else
            {
                TrackFunnelSignal.Dispatch("trailer." + funnelType, false);
            }
        }
    }
}
