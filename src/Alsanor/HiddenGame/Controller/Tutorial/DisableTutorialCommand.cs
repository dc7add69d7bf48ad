/*
 * Delegates to TutorialConfigManager.CompleteAllTutorialSteps to close the tutorial steps; the
 * per-step counts in Player.DoneTutorialSteps are left untouched.
 */
using Alsanor.HiddenGame.Model.Player.Progress;
using Alsanor.HiddenGame.Model.Tutorial;
using Alsanor.HiddenGame.Service;
using Alsanor.HiddenGame.Service.Configuration;

namespace Alsanor.HiddenGame.Controller.Tutorial
{
    public class DisableTutorialCommand : strange.extensions.command.impl.Command
    {
        [Inject]
        public HiddenGame.Model.Player.Progress.Player Player { get; set; }

        [Inject]
        public TutorialConfigManager TutorialConfigManager { get; set; }

        public override void Execute()
        {
            TutorialConfigManager.CompleteAllTutorialSteps();
        }
    }
}
