/*
 * Reports the badge-task step as performed through the base command, only while that step is still
 * open.
 */
namespace Alsanor.HiddenGame.Controller.Tutorial
{
    public class TriggerBadgeTaskTutorialCompletedCommand : TriggerTutorialStepPerformedCommand
    {
        protected override HiddenGame.Model.Tutorial.TutorialStep TutorialType { get { return HiddenGame.Model.Tutorial.TutorialStep.BadgeTask; } }
    }
}
