/*
 * Runs the task-complete tutorial step, marking it done the moment it is dispatched instead of
 * waiting for the performed signal, then fails the sequence.
 */
using Alsanor.HiddenGame.Model.Tutorial;
using Alsanor.HiddenGame.Model.Player.Progress;
using Alsanor.HiddenGame.Model.HOGame;
using Alsanor.HiddenGame.Service;

namespace Alsanor.HiddenGame.Controller.Tutorial
{
    public class CheckTaskCompletedTutorialCommand : BaseCheckTutorialCommand<TryDoTutorialStepSignal>
    {
        protected override TutorialStep TutorialStep { get { return TutorialStep.TaskComplete; } }

        protected override bool CompleteOnContextStart { get { return true; } }
    }
}
