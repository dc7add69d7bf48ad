/*
 * Opens the support page after forcing a sync of the current save state. BuildUrl is static and
 * gathers a platform code, the device id, the build version, the device model and OS, the network
 * status, the language and the logged-in user id into query parameters. It then hands them to
 * UrlBuilder with the support host and call name. When the tracking build version is empty, the
 * version loaded through Version.Load is used instead.
 */
namespace Alsanor.HiddenGame.Controller.GameFlow
{
    using Alsanor.HiddenGame.Model.Player;
    using strange.extensions.command.impl;
    using Alsanor.HiddenGame.Model.Player.Progress;
    using System.Collections.Generic;
    using Alsanor.DeviceInfo;
    using Alsanor.HiddenGame.Util.Versioning;
    using Alsanor.Tracking;
    using UnityEngine;
    using static Alsanor.Services.SBS;
    using Tracking = Alsanor.Tracking.Parameters;

    public class InitSupportViewCommand : Command
    {
        /// <summary>
        /// Host and call name that BuildUrl passes to UrlBuilder; the host is prefixed with https.
        /// </summary>
        const string SUPPORT_HOST = "support.example";
        const string SUPPORT_CALL_NAME = "support";

        [Inject]
        public GameSettings GameSettings { get; set; }

        [Inject]
        public ShowSupportViewSignal ShowSupportViewSignal { get; set; }

        [Inject]
        public SaveCurrentPlayerSignal SaveCurrentPlayerSignal { get; set; }

        [Inject]
        public Player Player { get; set; }

        [Inject]
        public ForceSyncCurrentSaveStateSignal ForceSyncCurrentSaveStateSignal { get; set; }

        public override void Execute()
        {
            // The save sync is dispatched before the support view is shown.
            ForceSyncCurrentSaveStateSignal.Dispatch();
            ShowSupportViewSignal.Dispatch(BuildUrl(this.GameSettings));
        }

        public static string BuildUrl(GameSettings settings, bool userSbsUserIdAsUserId = false)
        {
            // Android gets one platform code and every other platform gets the other.
            string buildTarget = Application.platform == RuntimePlatform.Android ? "aaa" : "aai";
            string uuid = DeviceId.uniqueIdentifier;
            string buildVersion = Tracking.BuildVersion.version;
            if (string.IsNullOrEmpty(buildVersion))
            {
                Version gameVersion = Version.Load();
                buildVersion = gameVersion.ToString();
            }

            string deviceModel = SystemInfo.deviceModel;
            string deviceOs = SystemInfo.operatingSystem;

            // Network status is sent as 1 on WiFi and 0 for any other state.
            int networkStatus = Tracking.NetworkStatus.status == Tracking.NetworkStatus.Status.WiFi ? 1 : 0;

            string language = settings.Language.ToIsoCode();

            string userId = Credentials.user_id;

            Dictionary<string, object> urlParameters = new Dictionary<string, object>
            {
                { "game", buildTarget },
                { "mid", uuid },
                { "app_version", buildVersion },
                { "device", deviceModel },
                { "ios_version", deviceOs },
                { "network_status", networkStatus },
                { "language", language },
                { "sbsuserid", userId }
            };

            // When asked, the same user id is sent a second time under the user_id key, next to
            // sbsuserid.
            if (userSbsUserIdAsUserId)
            {
                urlParameters["user_id"] = userId;
            }

            UrlBuilder builder = new UrlBuilder(Constants.SbsConstants.Server("https://" + SUPPORT_HOST));

            return builder.BuildUrl(SUPPORT_CALL_NAME, urlParameters);
        }
    }
}
