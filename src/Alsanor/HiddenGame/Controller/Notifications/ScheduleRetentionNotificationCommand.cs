/*
 * Schedules six "come back" notifications at 1, 2, 3, 5, 7 and 10 days. Each is paired with a
 * title/body pair picked by a shuffled index, so the texts appear in random order. The delay order
 * and the notification ids stay fixed.
 */
using Alsanor.HiddenGame.Model.Localization;
using strange.extensions.command.impl;

namespace Alsanor.HiddenGame.Controller.Notifications
{
    public class ScheduleRetentionNotificationCommand : Command
    {
        /// <summary>
        /// Must have the same length as ShuffledOffsets, and no more entries than there are
        /// consecutive RETENTIION ids.
        /// </summary>
        private static int[] RetentionDelay = new int[]
        {
            1, 2, 3, 5, 7, 10   // in Days.
        };

        private static string[] RetentionTitles = new string[]
        {
            "notification.comebackplease.title.1",
            "notification.comebackplease.title.2",
            "notification.comebackplease.title.3",
            "notification.comebackplease.title.4",
            "notification.comebackplease.title.5",
            "notification.comebackplease.title.6",
        };

        private static string[] RetentionBodies = new string[]
        {
            "notification.comebackplease.body.1",
            "notification.comebackplease.body.2",
            "notification.comebackplease.body.3",
            "notification.comebackplease.body.4",
            "notification.comebackplease.body.5",
            "notification.comebackplease.body.6",
        };

        /// <summary>
        /// Static, so the shuffled order persists across executions; each run shuffles the previous
        /// order again.
        /// </summary>
        static int[] ShuffledOffsets = new int[] { 0, 1, 2, 3, 4, 5 };

        public override void Execute()
        {
            ListExtensions.Shuffle(ShuffledOffsets);

            for (int i = 0; i < RetentionDelay.Length; ++i)
            {
                // The title and body share one index, so a title always goes with its matching
                // body.
                var offsetIndex = ShuffledOffsets[i];
                string title = Localization.GetText(RetentionTitles[offsetIndex]);
                string body = Localization.GetText(RetentionBodies[offsetIndex]);
                int delayInDays = RetentionDelay[i];
                // Relies on the retention ids being consecutive enum values starting at
                // RETENTIION_1.
                NotificationID notificationID = NotificationID.RETENTIION_1 + i;

                // Days are converted to seconds; 10 days gives 864000.
                NotificationHelper.ScheduleNotification(notificationID, title, body, delayInDays * 24*60*60);
            }
        }
    }
}
