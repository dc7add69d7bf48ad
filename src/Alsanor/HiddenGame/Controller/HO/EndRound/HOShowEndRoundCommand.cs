/*
 * Shows the end-of-round scene, loaded additively on top of the current one, and plays a jingle
 * that depends on whether the round set a high score. It keeps listening for replay requests until
 * the command is released. Loading and retention come from the
 * LoadAndRetainUntilContextExitedCommand base class, which these overrides feed with the view and
 * the load mode. Every Release removes the replay listener and stops the Jingle playlist.
 */
using Alsanor.HiddenGame.Controller.GameFlow;
using Alsanor.HiddenGame.Model.UI;
using Alsanor.HiddenGame.Service.Configuration;
using Alsanor.HiddenGame.Constants;
using Alsanor.HiddenGame.Model.Player;
using Alsanor.HiddenGame.Model.Player.Progress;
using strange.extensions.promise.api;
using DarkTonic.MasterAudio;
using Alsanor.HiddenGame.Setup;


namespace Alsanor.HiddenGame.Controller.HO.EndRound
{
    public class HOShowEndRoundCommand : LoadAndRetainUntilContextExitedCommand
    {
        public HOShowEndRoundCommand()
        {
        }

        [Inject]
        public ReplayHOSceneSignal ReplayHOSceneSignal { get; set; }

        [Inject]
        public TryPlayHOSceneSignal TryPlayHOSceneSignal { get; set; }

        [Inject]
        public GameState GameState { get; set; }

        [Inject]
        public Player Player { get; set; }

        [Inject]
        public PlayJingleSignal PlayJingleSignal { get; set; }
        [Inject]
        public StopAudioPlayListSignal StopAudioPlayListSignal { get; set; }

        protected override MainView MainView { get { return MainView.EndRoundScene; } }

        protected override bool LoadAdditively { get { return true; } }


        public override void Execute()
        {
            base.Execute();
            PlayAudio();

            ReplayHOSceneSignal.AddListener(HandleReplayHOScene);
        }

        private void PlayAudio()
        {
            if (GameState.HOGameModel.IsHighScore)
            {
                PlayJingleSignal.Dispatch("jingle_score_screen_highscore");
            }
            else
            {
                PlayJingleSignal.Dispatch("jingle_score_screen_regular");
            }
        }

        /// <summary>
        /// When the player's energy covers the scene's EnergyCost, the command fails and cleans up
        /// at once. TryPlayHOSceneSignal is dispatched in both cases, with the tracking origin set
        /// to Replay.
        /// </summary>
        private void HandleReplayHOScene()
        {

            if (Player.Energy >= GameState.HOGameModel.Scene.EnergyCost)
            {
                Fail();
                CleanUpSignalsAndSound();
            }
            GameState.TrackingStartOfRoundOrigin = Model.Player.TrackingOrigin.Replay;
            TryPlayHOSceneSignal.Dispatch(GameState.HOGameModel.Scene);
        }

        private void CleanUpSignalsAndSound()
        {
            ReplayHOSceneSignal.RemoveListener(HandleReplayHOScene);
           
            StopAudioPlayListSignal.Dispatch("Jingle");
        }

        /// <summary>
        /// Cleanup runs before the base release, so the replay listener and the jingle do not
        /// outlive the command.
        /// </summary>
        public override void Release()
        {
            CleanUpSignalsAndSound();
            base.Release();
        }

    }
}
