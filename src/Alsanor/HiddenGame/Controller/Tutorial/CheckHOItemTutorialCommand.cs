/*
 * Retained tutorial check for the HOItem step; it differs from the default only by returning false
 * for ShouldSavePlayer.
 */
using Alsanor.HiddenGame.Model.Tutorial;
using Alsanor.HiddenGame.Controller.Tutorial;

namespace Alsanor.HiddenGame.Controller.Tutorial
{
    public class CheckHOItemTutorialCommand : BaseCheckRetainedTutorialCommand<TryDoTutorialStepSignal>
    {

        protected override TutorialStep TutorialStep
        {
            get { return TutorialStep.HOItem; }
        }

        protected override bool ShouldSavePlayer
        {
            get
            {
                return false;
            }
        }
    }
}
