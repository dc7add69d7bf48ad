/*
 * Runs the game-loop tutorial step only when two things hold beyond the base check: the funnel has
 * reached the step before this tutorial, and the player is short of badges for some open task. On
 * Release it records a funnel event naming that task.
 */
using Alsanor.HiddenGame.Constants;
using Alsanor.HiddenGame.Model.Tutorial;
using Alsanor.HiddenGame.Service;
using System.Linq;

namespace Alsanor.HiddenGame.Controller.Tutorial
{
    public class CheckGameLoopTutorialCommand : BaseCheckRetainedTutorialCommand<TryDoTutorialStepSignal>
    {
        [Inject]
        public ITrackingService TrackingService { get; set; }

        [Inject]
        public TrackFunnelSignal TrackFunnelSignal { get; set; }

        protected override TutorialStep TutorialStep { get { return TutorialStep.TutorialGameLoop; } }

        protected override bool ShouldShowTutorial
        {
            get { return base.ShouldShowTutorial 
                    && TrackingService.LastFunnelStep >= FunnelConstants.BEFORE_GAME_LOOP_TUTORIAL_STEP
                    && DoesPlayerNeedToGrind(); }
        }

        private string GetTaskIdToGrindFor()
        {
            // Finds the first open task whose badge cost exceeds the badges the player holds, for
            // example cost 5 with 3 badges; an empty id means there is no such task.
            var task = Player.CurrentEpisode.OpenTasks.FirstOrDefault(t => t.BadgesCost > Player.CurrentEpisode.Progress.BadgesToUse);
            return task != null ? task.Id : string.Empty;
        }

        public override void Release()
        {
            // Looks up the task again at release time, producing for example
            // "t1.gameloop_tutorial".
            TrackFunnelSignal.Dispatch(string.Format("{0}.{1}", GetTaskIdToGrindFor(), FunnelType.gameloop_tutorial), false);
            base.Release();
        }

        private bool DoesPlayerNeedToGrind()
        {
            return !string.IsNullOrEmpty(GetTaskIdToGrindFor());
        }
    }
}
