/*
 * Passes the injected tutorial step to ShowTutorialStepSignal unchanged. Unlike the check
 * commands, it does not test whether the step is still open before dispatching.
 */
using Alsanor.HiddenGame.Model.Tutorial;
using Alsanor.HiddenGame.Service;
using Alsanor.HiddenGame.Service.Configuration;

namespace Alsanor.HiddenGame.Controller.Tutorial
{
    public class ShowTutorialUICommand : strange.extensions.command.impl.Command
    {
        [Inject]
        public TutorialStep TutorialStep { get; set; }

        [Inject]
        public ShowTutorialStepSignal ShowTutorialStepSignal { get; set; }

        [Inject]
        public TutorialConfigManager TutorialConfigManager { get; set; }

        public override void Execute()
        {
            ShowTutorialStepSignal.Dispatch(TutorialStep);
        }
    }
}
