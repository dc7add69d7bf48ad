/*
 * Completes a timer task and lets the player pay cash to skip any remaining wait. The task state
 * moves to before_complete_dialogue first, on every path. If the task cannot be completed yet, the
 * skip price is charged and tracked, the timer is forced done, and the command retains itself
 * until the cash-spend animation ends. Without enough cash it shows an out-of-cash prompt and
 * fails. Only the paths that do not fail play the start jingle and track task_start.
 */
using Alsanor.HiddenGame.Model.Player.Setting;
using Alsanor.HiddenGame.Model.Player.Progress;
using Alsanor.HiddenGame.Model.Player;
using Alsanor.HiddenGame.Service;
using Alsanor.HiddenGame.Views.PlayerItemPopup;
using Alsanor.HiddenGame.Service.Configuration;
using Alsanor.HiddenGame.Constants;



namespace Alsanor.HiddenGame.Controller.Task
{

    public class TryDoTimerTaskCompletedCommand : strange.extensions.command.impl.Command
    {
        [Inject]
        public ITask Task { get; set; }

        [Inject]
        public Player Player { get; set; }

        [Inject]
        public GameState GameState { set; get; }

        [Inject]
        public ITrackingService TrackingService { set; get; }

        [Inject]
        public ShowOutOfItemSignal ShowOutOfItemSignal { get; set; }

        [Inject]
        public TimerPriceConfigManager TimerPriceConfigManager { get; set; }

        [Inject]
        public TrackFunnelSignal TrackFunnelSignal { set; get; }

        [Inject]
        public ShowSpendItemMenuSignal ShowSpendItemMenuSignal { get; set; }

        [Inject]
        public SpendItemAnimationCompletedSignal SpendItemAnimationCompletedSignal { get; set; }

        [Inject]
        public PlayJingleSignal PlayJingleSignal { set; get; }

        public override void Execute()
        {
            GameState.TaskState = TaskState.before_complete_dialogue;
            
            if (!Task.Progress.CanBeCompleted)
            {
                int skipPrice = TimerPriceConfigManager.GetSkipPrice((ITimedTask)Task);
                // For example, a price of 5 with 12 cash leaves 7. With 3 cash the out-of-cash
                // prompt appears and nothing is charged.
                if (Player.Cash >= skipPrice)
                {
                    Player.Cash -= skipPrice;
                    ITimedTask timedTask = (ITimedTask)Task;
                    TrackingService.TrackTimerTaskTimeSkipped(timedTask, skipPrice);
                    TrackingService.TrackInGamePurchase(PlayerItem.TaskTimerSkip, skipPrice, 1);
                    timedTask.Progress.CompleteTimeNow();

                    ShowCashSpendAnimation(skipPrice);
                }
                else
                {
                    ShowOutOfItemSignal.Dispatch(PlayerItem.Cash);
                    // The return stops the jingle and the funnel event from firing for the failed
                    // attempt.
                    Fail();
                    return;
                }
            }

            PlayJingleSignal.Dispatch("jingle_start_task");
            TrackFunnelSignal.Dispatch(Constants.FunnelType.task_start.ToString(), true);
        }

        /// <summary>
        /// Retain keeps the command alive after Execute returns. The jingle and funnel event below
        /// still fire at once, but Release waits for the animation-complete signal. The handler
        /// unsubscribes itself, so one animation releases the command only once.
        /// </summary>
        private void ShowCashSpendAnimation(int skipPrice) {
            Retain();
            SpendItemAnimationCompletedSignal.AddListener(HandleAnimationComplete);
            ShowSpendItemMenuSignal.Dispatch(PlayerItem.Cash, skipPrice);
        }

        private void HandleAnimationComplete()
        {
            SpendItemAnimationCompletedSignal.RemoveListener(HandleAnimationComplete);
            Release();
        }
    }
}
