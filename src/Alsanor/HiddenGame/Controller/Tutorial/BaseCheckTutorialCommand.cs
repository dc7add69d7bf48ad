/*
 * Base for StrangeIoC commands that run one tutorial step inside a command sequence. Execute
 * checks ShouldShowTutorial, dispatches signal T with the step and sets GameState.TutorialRunning.
 * The step then completes either at once or, with the command retained, on the next
 * TutorialStepPerformedSignal. Completion bumps the player's per-step count, may save, and clears
 * the running flag. It then either releases the command so the sequence continues or fails it so
 * the rest is skipped.
 */
using System.Collections.Generic;
using UnityEngine;
using Alsanor.HiddenGame.Model.HOGame;
using Alsanor.HiddenGame.Model.Tutorial;
using Alsanor.HiddenGame.Service;
using Alsanor.HiddenGame.Service.Configuration;
using Alsanor.HiddenGame.Model.Player.Setting;
using Alsanor.HiddenGame.Model.Player;

namespace Alsanor.HiddenGame.Controller.Tutorial
{
    public abstract class BaseCheckTutorialCommand<T> : strange.extensions.command.impl.Command where T : TryDoTutorialStepSignal
    {
        [Inject]
        public TutorialConfigManager TutorialConfigManager { get; set; }

        [Inject]
        public HiddenGame.Model.Player.Progress.Player Player { get; set; }

        [Inject]
        public IEpisodeManager EpisodeManager { get; set; }

        [Inject]
        public TutorialStepPerformedSignal TutorialStepPerformedSignal { get; set; }

        [Inject]
        public SaveCurrentPlayerSignal SaveCurrentPlayerSignal { get; set; }

        [Inject]
        public GameSettings GameSettings { get; set; }

        [Inject]
        public GameState GameState { get; set; }

        protected abstract TutorialStep TutorialStep { get; }

        protected virtual bool ContinueSequence { get { return false; } }

        protected virtual bool CompleteOnContextStart { get { return false; } }

        protected virtual void ConcludingActionOnCompletion()
        {
        }

        protected virtual bool ShouldShowTutorial
        {
            get { return TutorialConfigManager.HasOpenStep(TutorialStep); }
        }

        protected virtual bool ShouldSavePlayer { get { return true; } }

        /// <summary>
        /// When ShouldShowTutorial is false, nothing is dispatched or retained, so the command
        /// finishes normally and the sequence moves on.
        /// </summary>
        public override void Execute()
        {
            if (ShouldShowTutorial)
            {
                AlsanorDebug.Trace("Tutorial Step Started: " + TutorialStep);
                injectionBinder.GetInstance<T>().Dispatch(TutorialStep);
                GameState.TutorialRunning = true;

                if (CompleteOnContextStart)
                {
                    TutorialStepPerformed();
                }
                else
                {
                    TutorialStepPerformedSignal.AddListener(TutorialStepPerformed);
                    // Retain keeps the command alive past Execute until TutorialStepPerformed
                    // calls Release or Fail.
                    Retain();
                }
            }
        }

        private void TutorialStepPerformed()
        {
            // The listener is removed first, so a later dispatch of the same signal cannot
            // complete this step a second time.
            TutorialStepPerformedSignal.RemoveListener(TutorialStepPerformed);
            CompleteTutorialStep();
            ConcludingActionOnCompletion();

            if (ContinueSequence)
            {
                Release();
            }
            else
            {
                Fail();
            }
        }

        private void CompleteTutorialStep()
        {
            AlsanorDebug.Trace("Tutorial Step Completed: " + TutorialStep);
            // Counts completions per step: a missing entry reads as its default, so a first
            // completion stores 1 and a repeat stores 2.
            Player.DoneTutorialSteps[TutorialStep] = Player.DoneTutorialSteps.GetValueOrDefault(TutorialStep) + 1;

            if (ShouldSavePlayer)
                SaveCurrentPlayerSignal.Dispatch();

            GameState.TutorialRunning = false;
        }
    }
}
