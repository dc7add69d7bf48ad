/*
 * Schedules a notification for when the episode after the player's last one unlocks.
 * GetNextEpisodeAvailable returns 0 for every case that should not notify: no last episode, no
 * progress for it, unfinished, no next episode, or next episode not released. That 0 falls below
 * the 30-second threshold in Execute, so nothing is scheduled. Only the final case asks
 * EpisodeGateConfigManager for the remaining unlock time.
 */
using System;
using Alsanor.HiddenGame.Constants;
using Alsanor.HiddenGame.Model.Localization;
using Alsanor.HiddenGame.Model.Player;
using Alsanor.HiddenGame.Model.Player.Progress;
using Alsanor.HiddenGame.Service;
using Alsanor.HiddenGame.Service.Configuration;
using Alsanor.Services.ErrorAnalytics;
using strange.extensions.command.impl;

namespace Alsanor.HiddenGame.Controller.Notifications
{
    public class ScheduleNextEpisodeNotificationCommand : Command
    {
        private const string Title = "notification.nextepisode.title";
        private const string Body = "notification.nextepisode.body";

        /// <summary>
        /// Minimum delay in seconds. Smaller values, including the 0 sentinel, suppress the
        /// notification.
        /// </summary>
        private const int IgnoreBelow = 30;

        [Inject]
        public Player Player { get; set; }
         
        [Inject]
        public IEpisodeManager IEpisodeManager { get; set; }

        [Inject]
        public EpisodeGateConfigManager EpisodeGateConfigManager { get; set; }

        [Inject]
        public GameSettings GameSettings { get; set; }

        [Inject]
        public IStorageService StorageService { get; set; }

        public override void Execute()
        {
            int nextEpisodeAvailable = GetNextEpisodeAvailable();

            if (nextEpisodeAvailable < IgnoreBelow)
            {
                return;
            }

            // Cancels every NotificationID before scheduling, so energy, retention, timer and
            // daily-reward notifications already pending are dropped too.
            NotificationHelper.CancelAllNotifications();
            NotificationHelper.ScheduleNotification
            (
                NotificationID.NEXT_EPISODE,
                Localization.GetText(Title), 
                Localization.GetText(Body), 
                nextEpisodeAvailable
            );
        }

        private int GetNextEpisodeAvailable()
        {
            string lastEpisodeId = Player.LastEpisodeId;
            // A null id means player data has not been set up yet. The method logs and returns the
            // 0 sentinel.
            if (lastEpisodeId == null)
            {
                AlsanorDebug.LogWarning("lastEpisodeID is null. Player not initialized?");
                return 0;
            }
            
            if (!Player.EpisodeProgresses.ContainsKey(lastEpisodeId))
            {
                // Missing progress is expected for the first episode, so only other episodes are
                // reported. The report includes the id and the known progress keys.
                if (lastEpisodeId != GameConstants.FIRST_EPISODE)
                {
                    const string message = "No Episode Progress for last episode existing.";
                    var extraData = new System.Collections.Generic.Dictionary<string, object>
                    {
                        {"LastEpisodeId", lastEpisodeId},
                        {"EpisodeProgresses", AlsanorDebug.EnumerableToString(Player.EpisodeProgresses.Keys)}
                    };
                    Log.Warning(message, extraData: extraData);
                }

                return 0;
            }

            EpisodeProgress lastEpisdoeProgress = Player.EpisodeProgresses[lastEpisodeId];
            // The next episode is only relevant once the last one is finished. Until then no
            // notification is scheduled.
            if (!lastEpisdoeProgress.IsFinished)
            {
                return 0;
            }

            if (!IEpisodeManager.HasNextEpisode(lastEpisodeId))
            {
                return 0;
            }

            // An unreleased next episode has no unlock time to wait for, so 0 is returned.
            if (!IEpisodeManager.GetNextEpisodeIsReleased(lastEpisodeId))
            {
                return 0;
            }

            TimeSpan remainingUnlockTime = EpisodeGateConfigManager.RemainingUnlockTimeForNextEpisode(lastEpisodeId);
            // Rounded up so a partial second still counts. For example, 29.2 s becomes 30 and
            // passes the 30-second threshold, while 29.0 does not.
            return (int)Math.Ceiling(remainingUnlockTime.TotalSeconds);
        }
    }
}
