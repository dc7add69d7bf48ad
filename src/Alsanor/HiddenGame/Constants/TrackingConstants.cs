/*
 * Tracking string constants, grouped by name prefix: a host, an asset category, three download
 * outcomes (started, completed, failed), an error popup type with three error kinds, and the two
 * names EVENT and TYPE.
 */
namespace Alsanor.HiddenGame.Constants
{
    public static class TrackingConstants
    {
        public const string TRACKING_HOST = "tracking.example/w";

        public const string EPISODE_ASSETS = "episode";
        public const string EPISODE_OR_GENERAL_ASSETS_DOWNLOAD_STARTED = "started_download";
        public const string EPISODE_OR_GENERAL_ASSETS_DOWNLOAD_COMPLETED = "completed_download";
        public const string EPISODE_OR_GENERAL_ASSETS_DOWNLOAD_FAILED = "failed_download";

        public const string ERROR_TYPE_POPUP = "errorpopup";
        public const string ERROR_DISK_FULL = "diskfull";
        public const string ERROR_NO_CONNECTION = "noconnection";
        public const string ERROR_GENERIC = "generic";

        public const string EVENT = "event";
        public const string TYPE = "type";
    }
}
