/*
 * Runs the badge-task tutorial step only when four things hold: the step is open, the player's
 * first open task is an ExamineClueTask or TalkToCharacterTask, and the player has enough badges
 * to pay for it. For example, 3 badges against a cost of 3 passes, but a cost of 4 does not.
 */
using System.Linq;
using Alsanor.HiddenGame.Model.Player.Setting;
using Alsanor.HiddenGame.Model.Tutorial;
using Alsanor.HiddenGame.Service;

namespace Alsanor.HiddenGame.Controller.Tutorial
{
    public class CheckBadgeTaskTutorialCommand : BaseCheckTutorialCommand<TryDoTutorialStepSignal>
    {
        protected override TutorialStep TutorialStep { get { return TutorialStep.BadgeTask; } }

        protected override bool ShouldShowTutorial
        {
            get
            {
                var task = Player.CurrentEpisode.OpenTasks.FirstOrDefault();
                return  base.ShouldShowTutorial
                     && task != null && (task is ExamineClueTask || task is TalkToCharacterTask)
                     && Player.CurrentEpisode.Progress.BadgesToUse >= task.BadgesCost;
            }
        }
    }
}
