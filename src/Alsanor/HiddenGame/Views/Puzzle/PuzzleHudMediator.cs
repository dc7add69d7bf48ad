/*
 * Connects the puzzle HUD view to the game's signals and model. Setup and the start tutorial each
 * run once and then unsubscribe. A puzzle start subscribes a per-frame update that pushes the
 * model's energy reward and elapsed time into the view while the game is not paused; completion,
 * quit and skip remove that update again. Pause, tutorial, quit and skip buttons on the view
 * become PuzzlePausedSignal, QuitPuzzleSignal and SkipPuzzleSignal dispatches. Every pause change
 * resets the tutorial panel, pause menu and HUD buttons together.
 */
using strange.extensions.mediation.impl;
using UnityEngine;

using Alsanor.HiddenGame.Controller;
using Alsanor.HiddenGame.Service;
using Alsanor.HiddenGame.Model.Puzzle;

namespace Alsanor.HiddenGame.Views.Puzzle
{
    public class PuzzleHudMediator : Mediator
    {
        [Inject]
        public SetupPuzzleViewSignal SetupPuzzleViewSignal { get; set; }

        [Inject]
        public PuzzlePausedSignal PuzzlePausedSignal { get; set; }

        [Inject]
        public ShowPuzzleTutorialSignal ShowPuzzleTutorialSignal { get; set; }

        [Inject]
        public PuzzleTutorialCompletedSignal PuzzleTutorialCompletedSignal { get; set; }

        [Inject]
        public PuzzleCompletedSignal PuzzleCompletedSignal { get; set; }

        [Inject]
        public StartPuzzleSignal StartPuzzleSignal { get; set; }

        [Inject]
        public QuitPuzzleSignal QuitPuzzleSignal { get; set; }

        [Inject]
        public SkipPuzzleSignal SkipPuzzleSignal { get; set; }

        [Inject]
        public PuzzleGameModel PuzzleGameModel { get; set; }

        [Inject]
        public PlaySFXSignal PlaySFXSignal { get; set; }

        [Inject]
        public PuzzleHudView View { get; set; }

        [Inject]
        public ITickService TickService { get; set; }

        public override void OnRegister()
        {
            ShowPuzzleTutorialSignal.AddListener(ShowStartPuzzleTutorial);
            SetupPuzzleViewSignal.AddListener(SetupEnergyRewardsViewAndSkipButtonView);
            PuzzlePausedSignal.AddListener(HandlePuzzlePaused);
            StartPuzzleSignal.AddListener(HandlePuzzleStarted);
            PuzzleCompletedSignal.AddListener(HandlePuzzleCompleted);
            View.PausePuzzleTriggeredSignal.AddListener(HandlePauseButton);
            View.QuitButtonClickedSignal.AddListener(Quit);
            View.TutorialButtonClickedSignal.AddListener(HandleTutorialButton);
            View.SkipButtonClickedSignal.AddListener(Skip);
        }

        public override void OnRemove()
        {
            ShowPuzzleTutorialSignal.RemoveListener(ShowStartPuzzleTutorial);
            SetupPuzzleViewSignal.RemoveListener(SetupEnergyRewardsViewAndSkipButtonView);
            PuzzlePausedSignal.RemoveListener(HandlePuzzlePaused);
            StartPuzzleSignal.RemoveListener(HandlePuzzleStarted);
            PuzzleCompletedSignal.RemoveListener(HandlePuzzleCompleted);
            // Dropping the frame update here keeps ticks from reaching this mediator if it is
            // removed while a puzzle is still running.
            TickService.FrameUpdateSignal.RemoveListener(UpdateEnergyRewardsViewAndSkipButtonView);
        }

        private void SetupEnergyRewardsViewAndSkipButtonView(PuzzleConfig config, System.Collections.Generic.Dictionary<string, Sprite> sprites)
        {
            // Unsubscribes first, so only the first setup dispatch configures the view.
            SetupPuzzleViewSignal.RemoveListener(SetupEnergyRewardsViewAndSkipButtonView);
            View.SetupEnergyRewardsViewAndSkipButtonView(PuzzleGameModel.StartEnergyReward, PuzzleGameModel.TimePerEnergy, PuzzleGameModel.TimeToSolveInSeconds);
        }

        private void UpdateEnergyRewardsViewAndSkipButtonView(float deltaTime)
        {
            // The null check skips updates once the view is gone. While paused, the displayed
            // values stay frozen.
            if (!PuzzleGameModel.Paused && View != null)
            {				
                View.UpdateEnergyRewardsView(PuzzleGameModel.CurrentEnergyReward);
                View.UpdateSkipButtonView(PuzzleGameModel.TimeElapsedInSeconds);
            }
        }

        private void HandlePauseButton(bool pause)
        {
            // The second argument, false, marks a plain pause, which opens the pause menu rather
            // than the tutorial panel.
            PuzzlePausedSignal.Dispatch(pause, false);
        }

        private void HandleTutorialButton()
        {
            PuzzlePausedSignal.Dispatch(true, true);
            // Listens for a single tap: the handler removes itself before unpausing, so later taps
            // on the panel do not reach it.
            View.PuzzleTutorialPanel.ScreenTappedSignal.AddListener(HandleViewPuzzleTutorialPanelScreenTappedSignal);
        }

        private void HandleViewPuzzleTutorialPanelScreenTappedSignal()
        {
			View.PuzzleTutorialPanel.ScreenTappedSignal.RemoveListener(HandleViewPuzzleTutorialPanelScreenTappedSignal);
			PuzzlePausedSignal.Dispatch(false, true);
		}

        private void HandlePuzzlePaused(bool pause, bool showTutorial)
        {
            if (showTutorial)
            {
                PlaySFXSignal.Dispatch("continue");
            }
            else
            {
                PlaySFXSignal.Dispatch("tap_close");
            }
            // Shows at most one overlay. With pause true and showTutorial false, the pause menu
            // opens and the tutorial panel closes. With pause false, both close and the HUD
            // buttons return.
            View.ToggleTutorialPanel(pause && showTutorial);
            View.TogglePauseMenu(pause && !showTutorial);
            View.ToggleHud(!pause);
        }

        private void HandlePuzzleStarted()
        {
            TickService.FrameUpdateSignal.AddListener(UpdateEnergyRewardsViewAndSkipButtonView);
        }

        private void HandlePuzzleCompleted()
        {
            TickService.FrameUpdateSignal.RemoveListener(UpdateEnergyRewardsViewAndSkipButtonView);
            View.ToggleHud(false);
        }

        private void ShowStartPuzzleTutorial(bool fullWait)
        {
            // Only the first tutorial request is handled, and the HUD stays hidden until the
            // player taps the panel.
            ShowPuzzleTutorialSignal.RemoveListener(ShowStartPuzzleTutorial);

            PlaySFXSignal.Dispatch("continue");
            View.ToggleTutorialPanel(true, fullWait);
            View.ToggleHud(false);

            View.PuzzleTutorialPanel.ScreenTappedSignal.AddListener(StartPuzzleTutorialCompleted);
        }

        private void StartPuzzleTutorialCompleted()
        {
            PlaySFXSignal.Dispatch("continue");
            View.ToggleTutorialPanel(false);
            View.ToggleHud(true);

            View.PuzzleTutorialPanel.ScreenTappedSignal.RemoveListener(StartPuzzleTutorialCompleted);
            // Dispatched after the panel is closed and the HUD restored, so listeners see the
            // puzzle screen in its playing state.
            PuzzleTutorialCompletedSignal.Dispatch();
        }

        private void Quit()
        {
			TickService.FrameUpdateSignal.RemoveListener(UpdateEnergyRewardsViewAndSkipButtonView);
			PlaySFXSignal.Dispatch("tap_close");
            QuitPuzzleSignal.Dispatch();
        }

        private void Skip()
        {
            // Removes every view button listener before dispatching, so further taps on pause,
            // tutorial, quit or skip are ignored once a skip is under way.
            View.PausePuzzleTriggeredSignal.RemoveListener(HandlePauseButton);
            View.QuitButtonClickedSignal.RemoveListener(Quit);
            View.TutorialButtonClickedSignal.RemoveListener(HandleTutorialButton);
            View.SkipButtonClickedSignal.RemoveListener(Skip);
            TickService.FrameUpdateSignal.RemoveListener(UpdateEnergyRewardsViewAndSkipButtonView);
			PlaySFXSignal.Dispatch("tap_close");
            SkipPuzzleSignal.Dispatch();
        }
    }
}
