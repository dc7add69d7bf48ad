/*
 * Schedules a notification for the earliest started timed task in the current episode that still
 * needs at least 30 seconds. GetTimerTaskFinished returns 0 when there is no such task, and
 * Execute treats anything under 30 as "do nothing".
 */
using System;
using Alsanor.HiddenGame.Model.Localization;
using Alsanor.HiddenGame.Model.Player;
using Alsanor.HiddenGame.Model.Player.Progress;
using Alsanor.HiddenGame.Model.Player.Setting;
using strange.extensions.command.impl;

namespace Alsanor.HiddenGame.Controller.Notifications
{
    public class ScheduleTimerTaskNotificationCommand : Command
    {
        private const string Title = "notification.timertaskdone.title";
        private const string Body = "notification.timertaskdone.body";

        private const int IgnoreBelow = 30;

        [Inject]
        public Player Player { get; set; }

        [Inject]
        public GameSettings GameSettings { get; set; }

        public override void Execute()
        {
            int nextTimerTaskFinished = GetTimerTaskFinished();

            if (nextTimerTaskFinished < IgnoreBelow)
            {
                return;
            }

            NotificationHelper.ScheduleNotification
            (
                NotificationID.TIMER_TASK,
                Localization.GetText(Title),
                Localization.GetText(Body),
                nextTimerTaskFinished
            );
        }

        /// <summary>
        /// Keeps the smallest completion time among qualifying tasks, with 0 meaning none found
        /// yet. For tasks needing 20, 100 and 45 s, the 20 is skipped and the result is 45.
        /// </summary>
        private int GetTimerTaskFinished()
        {
            int result = 0;

            var episode = Player.CurrentEpisode;
            // With no current episode there are no tasks to inspect, so the 0 sentinel is
            // returned.
            if (episode == null)
            {
                AlsanorDebug.Trace("Player.CurrentEpisode is null. Can't determine next timer gate and won't shedule a notification.");
                return 0;
            }

            var timerTasks = episode.FindOpenTasks<ITimedTask>();
            foreach (ITimedTask task in timerTasks)
            {
                // Tasks that have not started have no running timer and are ignored.
                if (task.Progress.Started)
                {
                    // Rounded up so a partial second counts as a full one.
                    int completionSeconds = (int)Math.Ceiling(task.Progress.TimeSpanTillCompletion.TotalSeconds);
                    // Tasks under the threshold are skipped here too, so a nearly finished task
                    // cannot hide a later one that is worth notifying.
                    if (completionSeconds < IgnoreBelow)
                    {
                        continue;
                    }

                    if (result == 0 || completionSeconds < result)
                    {
                        result = completionSeconds;
                    }
                }
            }

            return result;
        }
    }
}
