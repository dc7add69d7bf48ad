/*
 * Reports the hidden-object item step as performed through the base command, only while that step
 * is open.
 */
namespace Alsanor.HiddenGame.Controller.Tutorial
{
    public class TriggerHOItemTutorialPerformedCommand : TriggerTutorialStepPerformedCommand
    {
        protected override HiddenGame.Model.Tutorial.TutorialStep TutorialType { get { return HiddenGame.Model.Tutorial.TutorialStep.HOItem; } }
    }
}
