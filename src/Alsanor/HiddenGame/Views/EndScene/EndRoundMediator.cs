/*
 * Drives the end-of-round screen. On registration it wires the view's signals, pushes a
 * back-button handler, fills an EndRoundData from GameState and Player, hands it to the view,
 * plays a jingle and draws. The close, back, continue and replay handlers each start by removing
 * the view listeners, so the screen stops answering taps while it leaves. Close and continue show
 * a loading fade and dispatch CloseMainViewSignal only once the fade-in completes. Replay
 * dispatches ReplayHOSceneSignal, and if the out-of-item popup follows, it restores the view
 * listeners when the item shop context exits.
 */
using System;
using strange.extensions.mediation.impl;
using Alsanor.HiddenGame.Constants;
using Alsanor.HiddenGame.Controller;
using Alsanor.HiddenGame.Model.Player.Progress;
using FunnelType = Alsanor.HiddenGame.Constants.FunnelType;
using GameState = Alsanor.HiddenGame.Model.Player.GameState;
using MainView = Alsanor.HiddenGame.Model.UI.MainView;
using Player = Alsanor.HiddenGame.Model.Player.Progress.Player;
using TrackingOrigin = Alsanor.HiddenGame.Model.Player.TrackingOrigin;

namespace Alsanor.HiddenGame.Views.EndScene
{
    public class EndRoundMediator : Mediator
    {
        [Inject] public Player Player { get; set; }

        [Inject] public EndRoundView View { get; set; }

        [Inject] public ReplayHOSceneSignal ReplayHOSceneSignal { get; set; }

        [Inject] public CloseMainViewSignal CloseMainViewSignal { get; set; }

        [Inject] public GameState GameState { get; set; }

        [Inject] public PlayJingleSignal PlayJingleSignal { get; set; }

        [Inject] public PlaySFXSignal PlaySFXSignal { get; set; }

        [Inject] public PlaySFXLoopSignal PlaySFXLoopSignal { get; set; }

        [Inject] public TrackFunnelSignal TrackFunnelSignal { get; set; }

        [Inject] public ShowLoadingMenuSignal ShowLoadingMenuSignal { get; set; }

        [Inject] public LoadingFadeinCompletedSignal LoadingFadeinCompletedSignal { get; set; }

        [Inject] public ShowOutOfItemSignal ShowOutOfItemSignal { get; set; }
        [Inject] public ContextExitedSignal ContextExitedSignal { get; set; }

        public override void OnRegister()
        {
            AddViewListeners();
            
            // BackToMainMenu is pushed here and popped in OnRemove, so the back button acts like
            // the close button while this screen is registered.
            BackButtonView.PushBackButtonHandler(BackToMainMenu);

            SetupEndRound();
            StartEndRound();
        }

        private void AddViewListeners()
        {
            View.PlaySFXScoreLoopSignal.AddListener(PlayScoreSound);
            View.ScreenTappedSignal.AddListener(OnTappedDetected);
            View.CloseButtonPressedSignal.AddListener(BackToMainMenu);
            View.ContinueButtonPressedSignal.AddListener(StartNextTaskImmediately);
            View.ReplayButtonPressedSignal.AddListener(RestartGame);
        }

        private void RemoveViewListeners()
        {
            View.PlaySFXScoreLoopSignal.RemoveListener(PlayScoreSound);
            View.ScreenTappedSignal.RemoveListener(OnTappedDetected);
            View.CloseButtonPressedSignal.RemoveListener(BackToMainMenu);
            View.ContinueButtonPressedSignal.RemoveListener(StartNextTaskImmediately);
            View.ReplayButtonPressedSignal.RemoveListener(RestartGame);
        }

        public override void OnRemove()
        {
            RemoveViewListeners();

            // These may still be attached if the screen is removed during a replay that showed the
            // out-of-item popup, so they are detached here regardless.
            ShowOutOfItemSignal.RemoveListener(HandleShowOutOfItemSignal);
            ContextExitedSignal.RemoveListener(HandleContextExitedSignal);
            
            BackButtonView.PopBackButtonHandler(BackToMainMenu);
        }

        private void SetupEndRound()
        {
            var roundData = new EndRoundData();
            roundData.HOGameModel = GameState.HOGameModel;
            roundData.PuzzleGameModel = GameState.PuzzleGameModel;
            roundData.Task = Player.CurrentTask;
            // The energy reward is 0 for hidden-object rounds, where PuzzleGameModel is null.
            roundData.PuzzleAdditionalEnergy = GameState.PuzzleGameModel != null
                ? GameState.PuzzleGameModel.EnergyReward
                : 0;
            View.SetupEndRound(roundData);
        }

        private void StartEndRound()
        {
            PlayJingle();
            View.DrawView();
        }

        private void PlayJingle()
        {
            // don't need to check for PreviousGameState because EndRound is only called after completing a task not after scores
            if (Player.CurrentTask != null && Player.CurrentTask.Progress.Completed)
            {
                PlayJingleSignal.Dispatch("jingle_task_successfully_finished_popup");
            }
            else if (GameState.HOGameModel != null)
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
        }

        /// <summary>
        /// param is passed straight through to the looping score_up sound, as requested by the
        /// view's score animation.
        /// </summary>
        private void PlayScoreSound(bool param)
        {
            PlaySFXLoopSignal.Dispatch("score_up", param);
        }

        private void OnTappedDetected() {
            View.SkipAnimations();
        }

        private void BackToMainMenu()
        {
            // Removing the listeners first keeps a second tap from starting another fade.
            RemoveViewListeners();

            PlaySFXSignal.Dispatch("tap_open");
            TrackFunnelSteps();
            FadeinLoadingThenClose(LoadingState.FadeToBlack);
        }

        private void FadeinLoadingThenClose(LoadingState loadingState)
        {
            LoadingFadeinCompletedSignal.AddListener(HandleLoadingFadeinCompleted);
            ShowLoadingMenuSignal.Dispatch(loadingState);
        }

        /// <summary>
        /// One-shot: the listener detaches itself, so a later LoadingFadeinCompletedSignal does not
        /// dispatch the close again.
        /// </summary>
        private void HandleLoadingFadeinCompleted()
        {
            LoadingFadeinCompletedSignal.RemoveListener(HandleLoadingFadeinCompleted);
            CloseMainViewSignal.Dispatch(MainView.EndRoundScene);
        }

        private void StartNextTaskImmediately()
        {
            RemoveViewListeners();

            // Continue applies only after a hidden-object round with no active task and a task to
            // grind for. TaskToGrindFor is flagged before HOGameModel is cleared, because clearing
            // it first would lose the reference.
            if (GameState.HOGameModel != null && Player.CurrentTask == null && GameState.HOGameModel.HasTaskToGrindFor)
            {
                GameState.TrackingTaskCompletedOrigin = TrackingOrigin.Continue;
                TrackFunnelSteps();
                GameState.HOGameModel.TaskToGrindFor.StartImmediately = true;
                GameState.HOGameModel = null;
                FadeinLoadingThenClose(LoadingState.FadeToLoadingMenu);
            }
            else
            {
                // this should not happen, if there is a running task this button should not be displayed
                BackToMainMenu();
            }
        }

        private void RestartGame()
        {
            RemoveViewListeners();

            // This covers the case where the replay shows the out-of-item popup. The view
            // listeners removed above are then restored in HandleContextExitedSignal.
            ShowOutOfItemSignal.AddListener(HandleShowOutOfItemSignal);
            ReplayHOSceneSignal.Dispatch();
        }

        private void HandleShowOutOfItemSignal(PlayerItem item) {
            ShowOutOfItemSignal.RemoveListener(HandleShowOutOfItemSignal);
            // Switches to waiting for a context exit; the item passed in is not used.
            ContextExitedSignal.AddListener(HandleContextExitedSignal);
        }

        private void HandleContextExitedSignal(Setup.HiddenBaseContext context) {
            // Only the item shop exiting re-enables the end screen's buttons. Other contexts
            // exiting leave this listener attached.
            if (context.MainView == MainView.ItemShopScene) {
                AddViewListeners();

                ContextExitedSignal.RemoveListener(HandleContextExitedSignal);
            }
        }

        private void TrackFunnelSteps()
        {
            // Builds the funnel key from the last completed task id, a dot, then the
            // score_continue funnel type.
            TrackFunnelSignal.Dispatch(Player.LastCompletedTaskId + "." + FunnelType.score_continue, false);
        }
    }
}
