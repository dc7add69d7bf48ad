/*
 * Routes a timer task by the state of its timer. An unstarted timer goes to the start signal; a
 * started one is tracked as a timer_complete funnel step and sent to the completion signal. The
 * task must be an ITimedTask, or the cast throws.
 */
using Alsanor.HiddenGame.Model.Player.Setting;
using Alsanor.HiddenGame.Model.Player.Progress;
using Alsanor.HiddenGame.Model.Player;
using Alsanor.HiddenGame.Service;
using Alsanor.HiddenGame.Views.PlayerItemPopup;
using Alsanor.HiddenGame.Constants;
using Alsanor.HiddenGame.Service.Configuration;



namespace Alsanor.HiddenGame.Controller.Task
{
    public class TryDoTimerTaskCommand : strange.extensions.command.impl.Command
    {
        [Inject]
        public ITask Task { get; set; }

        [Inject]
        public TryDoTimerTaskStartSignal TryDoTimerTaskStartSignal { get; set; }

        [Inject]
        public TryDoTimerTaskCompleteSignal TryDoTimerTaskCompleteSignal { get; set; }

        [Inject]
        public TrackFunnelSignal TrackFunnelSignal { set; get; }

        [Inject]
        public GameState GameState { set; get; }

        public override void Execute()
        {
            ITimedTask timedTask = (ITimedTask)Task;

            // Only Started decides the branch; whether the time has run out is left to the
            // completion handling.
            if (timedTask.Progress.Started)
            {            
                TrackFunnelSignal.Dispatch(Constants.FunnelType.timer_complete.ToString(), true);
                TryDoTimerTaskCompleteSignal.Dispatch(Task);
            }
            else
            {
                TryDoTimerTaskStartSignal.Dispatch(Task);
            }
        }
    }
}
