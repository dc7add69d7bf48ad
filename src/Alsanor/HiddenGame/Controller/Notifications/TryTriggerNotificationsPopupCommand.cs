/*
 * Decides whether to show a popup asking the player to enable notifications, shows it, and handles
 * the two buttons. The ask happens only where NotificationHelper reports that permission is needed
 * and the player has not allowed notifications. It triggers either on the first ask after a fixed
 * task is completed, or on a later ask during a long timed task. The later ask also requires the
 * request limit not to be reached and the block period since the last ask to have passed. The
 * command stays retained while the popup is open, and either button releases it. Each show stores
 * the date and increments the request count, which both later decisions read.
 */
using System.Text.RegularExpressions;
using UnityEngine.Events;
using Alsanor.HiddenGame.Constants;
using Alsanor.HiddenGame.Model.Localization;
using Alsanor.HiddenGame.Model.Player;
using Alsanor.HiddenGame.Model.Player.Progress;
using Alsanor.HiddenGame.Model.Player.Setting;
using Alsanor.HiddenGame.Service;
using Alsanor.HiddenGame.Service.Configuration;
using Alsanor.HiddenGame.Views.Common;
using strange.extensions.command.impl;

namespace Alsanor.HiddenGame.Controller.Notifications
{
    public class TryTriggerNotificationsPopupCommand : Command
    {
        [Inject]
        public Player Player { get; set; }

        [Inject]
        public GameSettings GameSettings { get; set; }

        [Inject]
        public SaveSettingsSignal SaveSettingsSignal { get; set; }

        [Inject]
        public ShowGenericPopupSignal ShowGenericPopupSignal { get; set; }

        [Inject]
        public ITimeService TimeService { get; set; }

        [Inject]
        public IEpisodeManager EpisodeManager { get; set; }

        [Inject]
        public ITrackingService TrackingService { get; set; }

        private PopupConfig _popupConfig = new PopupConfig();
        /// <summary>
        /// Built lazily on first access; the null button-callback array marks it as not yet built.
        /// The same instance is then reused when the handlers dispatch false to hide the popup.
        /// </summary>
        private PopupConfig PopupConfig
        {
            get
            {
                if (_popupConfig.buttonCallbacks == null)
                {
                    _popupConfig.id = GenericPopUpId.Notification;
                    _popupConfig.buttonCallbacks = new UnityAction[]
                    {
                        HandleButtonOk,
                        HandleCancel
                    };

                    // Evaluated when the config is first built, which happens in Execute before
                    // the count is incremented. So the count checked is the number of earlier
                    // asks.
                    string declineLocaKey = GetLocaKeyForDeclineButton();
                    _popupConfig.buttonCaptions = new string[] { Localization.GetText("notificationspopup.enablenotifications.accept"), Localization.GetText(declineLocaKey) };
                    _popupConfig.title = Localization.GetText("notificationspopup.enablenotifications.title");
                    _popupConfig.body = Localization.GetText("notificationspopup.enablenotifications.body");
                }

                return _popupConfig;
            }
        }

        public override void Execute()
        {
            if (ShouldShowNotificationsRequest())
            {
                TrackingService.TrackEvent("notification_popup", "show");

                // Keeps the command alive until HandleButtonOk or HandleCancel calls Release.
                Retain();
                ShowGenericPopupSignal.Dispatch(true, PopupConfig);

                // Set only in memory here; the button handlers dispatch SaveSettingsSignal
                // afterwards.
                GameSettings.DateAskedForNotifications = TimeService.CurrentTime;
                ++GameSettings.NotificationsRequestCount;
            }
        }

        private string GetLocaKeyForDeclineButton()
        {
            // On the third ask (two earlier ones) the decline caption changes.
            if (GameSettings.NotificationsRequestCount >= 2)  // Notification was cancelled before, emphasize that this is the last time it is asked for notification permission.
                return "notificationspopup.enablenotifications.lastdecline";

            return "notificationspopup.enablenotifications.decline"; // Default
        }

        private bool ShouldShowNotificationsRequest()
        {
            if (GameSettings.AllowNotifications || !NotificationHelper.NeedsUserPermission)
                return false;

            // Splits the fixed id at the dot into an episode id, "oberon_part2", and a task id,
            // "find_vines".
            Match defaultEpisodeTaskMatch = Regex.Match("oberon_part2.find_vines", "(?<episodeId>[a-z0-9_]*)\\.(?<taskId>[a-z0-9_]*)");
            string defaultEpisodeId = defaultEpisodeTaskMatch.Groups["episodeId"].Value;
            string defaultTaskId = defaultEpisodeTaskMatch.Groups["taskId"].Value;

            // The first trigger applies only before any ask has been made.
            bool triggerBecauseFirstDefaultTaskCompleted = (GameSettings.NotificationsRequestCount == 0 && Player.HasTaskCompleted(defaultEpisodeId, defaultTaskId));

            var activeTimerTask = Player.CurrentTask as ITimedTask;
            // For the later trigger, every condition must hold. For example, with a block period
            // of 7 days and a last ask 8 days ago, the date test passes.
            bool triggerBecauseSevenDaysPassedAndTimerTask =
                (activeTimerTask != null
                 && (activeTimerTask.TimerPeriodInMinutes >= GameConstants.MIN_TIMER_LENGTH_FOR_NOTIFACTIONS_REQUEST_IN_MINUTES)
                 && (GameSettings.NotificationsRequestCount < GameConstants.MAX_NOTIFICATIONS_REQUESTS)
                 && Player.HasTaskCompleted(defaultEpisodeId, defaultTaskId)
                 && ((GameSettings.DateAskedForNotifications.AddDays(GameConstants.BLOCK_NOTIFICATIONS_REQUEST_TIME_IN_DAYS)) <= TimeService.CurrentTime));

            return (triggerBecauseFirstDefaultTaskCompleted || triggerBecauseSevenDaysPassedAndTimerTask);
        }

        /// <summary>
        /// Hides the popup and asks the platform for permission. It records consent and saves
        /// settings before releasing the retained command.
        /// </summary>
        private void HandleButtonOk()
        {
            TrackingService.TrackEvent("notification_popup", "ok");

            ShowGenericPopupSignal.Dispatch(false, PopupConfig);
            NotificationHelper.RequestPermission();
            GameSettings.AllowNotifications = true;
            SaveSettingsSignal.Dispatch();
            Release();
        }

        /// <summary>
        /// A decline saves settings so the ask date and count survive. AllowNotifications stays
        /// false, so later triggers can still fire.
        /// </summary>
        private void HandleCancel()
        {
            TrackingService.TrackEvent("notification_popup", "cancel");

            ShowGenericPopupSignal.Dispatch(false, PopupConfig);
            SaveSettingsSignal.Dispatch();
            Release();
        }
    }
}
