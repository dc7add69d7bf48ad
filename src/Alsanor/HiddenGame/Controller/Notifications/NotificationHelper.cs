/*
 * Static gateway for local notifications. Scheduling and cancelling go through EtceteraAndroid and
 * use each NotificationID value cast to int as the platform id, so a command schedules and cancels
 * the same notification through one enum value. NeedsUserPermission is read by the permission
 * popup command to decide whether to ask at all.
 */
using System.Text.RegularExpressions;
using UnityEngine;

namespace Alsanor.HiddenGame.Controller.Notifications
{
    public static class NotificationHelper
    {
        private const string REGEX_IOS_VERSION_NUMBER = "iPhone OS (\\d)";
        private const int IOS_VERSION_NOTIFICATION_REQUEST_NEEDED = 8;

        public static bool NeedsUserPermission
        {
            get
            {
                // Stays false off iPhone, or when the OS string has no "iPhone OS" digit, so no
                // permission request is made then.
                bool resultSoFar = false;

                if (Application.platform == RuntimePlatform.IPhonePlayer)
                {
                    Match match = Regex.Match(SystemInfo.operatingSystem, REGEX_IOS_VERSION_NUMBER);

                    if (match.Success)
                    {
                        int systemVersion = int.Parse(match.Groups[1].Value);
                        // The captured digit is compared to 8: a digit of 8 or more gives true.
                        resultSoFar = (systemVersion >= IOS_VERSION_NOTIFICATION_REQUEST_NEEDED);
                    }
                }

                return resultSoFar;
            }
        }

        public static void SchedulePendingNotifications()
        {
        }

        public static void RequestPermission()
        {
        }

        public static void CancelAllNotifications()
        {
            // Walks every value declared in NotificationID, so adding an enum member automatically
            // includes it here.
            foreach (NotificationID notificationTokenId in System.Enum.GetValues(typeof(NotificationID)))
            {
                EtceteraAndroid.cancelNotification((int)notificationTokenId);
            }
        }

        public static void ResetAppIconBadgeAndClearLocalNotifications()
        {
        }

        /*
         * Schedules a notification given:
         * - the id of the notification
         * - the notification's title
         * - the notification's content
         * - the delay in seconds after which the notification will be displayed
         */
        public static void ScheduleNotification(NotificationID id, string title, string body, long timeInSeconds)
        {
            // The body text is passed for two of the text arguments, and the two icon names refer
            // to app drawable resources. The delay is in seconds from now.
            EtceteraAndroid.scheduleNotification(timeInSeconds, title, body, body, string.Empty, "ic_launcher_small", "ic_launcher", (int)id);
        }

        public static bool WasAppStartedFromNotification()
        {
            return false;
        }

        public static NotificationID GetNotificationIdForAppStart()
        {
            return NotificationID.NONE;
        }
        
        public static void cancelNotification(NotificationID id)
        {
            EtceteraAndroid.cancelNotification((int)id);
        }
    }
}
