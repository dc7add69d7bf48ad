/*
 * Schedules a reminder for the next daily reward. It runs only when the A/B config enables daily
 * rewards and the player has enough sessions. The delay comes from the config's notification time,
 * pushed one reward ahead if today's reward is already claimed. The body names the upcoming
 * reward, either a generic special text or an item-specific key.
 */
using UnityEngine;
using Alsanor.HiddenGame.Model.Localization;
using Alsanor.HiddenGame.Model.Player.Progress;
using Alsanor.HiddenGame.Service.Configuration;
using strange.extensions.command.impl;

namespace Alsanor.HiddenGame.Controller.Notifications
{
    public class ScheduleDailyRewardNotificationCommand : Command
    {
        [Inject]
        public Player Player { get; set; }

        [Inject]
        public DailyRewardsConfigManager DailyRewardsConfigManager { get; set; }

        [Inject]
        public FeatureABTestConfigManager FeatureABTestConfigManager { get; set; }

        private const string NOTIFICATION_PRODUCT_BODY = "notification.dailyreward.playeritem";
        private const int MIN_TIME_IN_SECONDS = 30;

        /// <summary>
        /// True when the last claim date is today or later. For example, with last claim today and
        /// today being the same date, the result is true.
        /// </summary>
        public bool DailyRewardClaimed
        {
            get
            {
                return System.DateTime.Today <= Player.DailyRewardsLastClaimDate;
            }
        }

        public override void Execute()
        {
            if (FeatureABTestConfigManager.FeatureABConfig.dailyRewardsEnabled && Player.NumTotalSessions >= Constants.GameConstants.MINIMUM_SESSIONS_TO_DAILY_REWARD)
            {
                int timeInSeconds = GetSecondsUntilReminding();

                // The reward shown is the one after the last claimed day. If day 3 was claimed
                // last, day 4 is advertised.
                DailyReward reward = DailyRewardsConfigManager.GetDailyReward(Player.DailyRewardLastClaimedDay + 1);
                string notificationProductBody;

                if (reward.special)
                {
                    // Special rewards share one text key instead of a per-item key.
                    notificationProductBody = Localization.GetText(string.Format("{0}.special", NOTIFICATION_PRODUCT_BODY));
                }
                else
                {
                    // The localization key is built from the item, e.g.
                    // "notification.dailyreward.playeritem.<item>"; a missing key falls to
                    // whatever Localization.GetText returns.
                    notificationProductBody = Localization.GetText(string.Format("{0}.{1}", NOTIFICATION_PRODUCT_BODY, reward.item));
                }

                // The product text is upper-cased with the localization culture before being
                // inserted into the body format string.
                string body = string.Format(Localization.GetText("notification.dailyreward.body"), notificationProductBody.ToLocalUpper(Localization.GetCultureInfo()));
                NotificationHelper.ScheduleNotification(NotificationID.DAILY_REWARD, Localization.GetText("notification.dailyreward.title"), body, timeInSeconds);
            }
        }

        private int GetSecondsUntilReminding()
        {
            System.DateTime now = System.DateTime.Now;
            // Offset 1 asks the config for the next trigger time after today's, since today's
            // reward is already taken.
            int rewardOffset = DailyRewardClaimed ? 1 : 0;
            System.DateTime notificationTime = DailyRewardsConfigManager.GetNotificationTimeToTrigger(rewardOffset);

            // Clamped to at least 30 seconds. A trigger time already in the past, e.g. -500 s,
            // still schedules 30 s ahead.
            return Mathf.Max((int)(notificationTime - now).TotalSeconds, MIN_TIME_IN_SECONDS);
        }
    }
}
