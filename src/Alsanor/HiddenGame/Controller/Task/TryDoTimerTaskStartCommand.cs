/*
 * Starts a timer task: it plays the start jingle, starts the task's timer progress, then tracks a
 * timer_started funnel step.
 */
using Alsanor.HiddenGame.Model.Player.Setting;
using Alsanor.HiddenGame.Constants;



namespace Alsanor.HiddenGame.Controller.Task
{
    public class TryDoTimerTaskStartCommand : strange.extensions.command.impl.Command
    {
        [Inject]
        public ITask Task { get; set; }

        [Inject]
        public PlayJingleSignal PlayJingleSignal { get; set; }

        [Inject]
        public TrackFunnelSignal TrackFunnelSignal { set; get; }

        public override void Execute()
        {
            PlayJingleSignal.Dispatch("jingle_start_task");
                        
            // The task must implement ITimedTask, or this cast throws after the jingle has already
            // played.
            ITimedTask timedTask = (ITimedTask)Task;            
            timedTask.Progress.Start();

            TrackFunnelSignal.Dispatch(Constants.FunnelType.timer_started.ToString(), true);
        }
    }
}
