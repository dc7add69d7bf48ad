/*
 * Runs the end-round tutorial step, marks it done as soon as it is dispatched, then fails so the
 * sequence stops there.
 */
using Alsanor.HiddenGame.Model.Tutorial;
using Alsanor.HiddenGame.Service;

namespace Alsanor.HiddenGame.Controller.Tutorial
{
    public class CheckEndRoundTutorialCommand : BaseCheckTutorialCommand<TryDoTutorialStepSignal>
    {
        protected override TutorialStep TutorialStep { get { return TutorialStep.EndRound; } }

        protected override bool CompleteOnContextStart { get { return true; } }
    }
}
