using System;

namespace Alsanor.HiddenGame.Model.Player
{
    /// <summary>
    /// Settings of the device's player, saved in the "settings" bucket. Member names are the keys
    /// of the saved data.
    /// </summary>
    public class GameSettings
    {
        public GameSettings()
        {
            Language = AlsanorSystemLanguage.English;
            DateAskedForNotifications = DateTime.MinValue;
        }

        public AlsanorSystemLanguage Language { get; set; }

        public bool MuteMusic { get; set; }

        public bool MuteSFX { get; set; }

        public bool AllowMobileDownloads { get; set; }

        public bool DebugUnlocked { get; set; }

        public bool HasSeenIAPWarning { get; set; }

        public bool AllowNotifications { get; set; }

        public DateTime DateAskedForNotifications { get; set; }

        public int NotificationsRequestCount { get; set; }
    }
}
