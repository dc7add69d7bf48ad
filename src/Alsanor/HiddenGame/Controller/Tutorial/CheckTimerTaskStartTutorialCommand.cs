/*
 * Shows the timer-task-start tutorial step only when the base check passes and the first open task
 * is a timed task whose timer has not started.
 */
using System.Linq;
using Alsanor.HiddenGame.Model.Player.Setting;
using Alsanor.HiddenGame.Model.Tutorial;



namespace Alsanor.HiddenGame.Controller.Tutorial
{
    public class CheckTimerTaskStartTutorialCommand : BaseCheckRetainedTutorialCommand<TryDoTutorialStepSignal>
    {
        protected override TutorialStep TutorialStep
        {
            get { return TutorialStep.TimerTaskStart; }
        }

        protected override bool ShouldShowTutorial
        {
            get
            {
                // Only the first open task counts; an empty list gives null, and no step is shown.
                var nextTask = Player.CurrentEpisode.OpenTasks.FirstOrDefault();
                return base.ShouldShowTutorial
                    && nextTask != null
                    && nextTask is ITimedTask
                    && !(nextTask as ITimedTask).Progress.Started;
            }
        }

    }
}
