/*
 * Updates the rating-filter bookkeeping when a session starts. It records the build version. If
 * the player has already answered the rating request, it returns early unless the version changed
 * and the configuration allows asking again, in which case the session history is cleared. It then
 * resets the answer to Later and updates the per-day session counts, with the most recent day at
 * index 0. The list is trimmed to the configured number of days, and the crash flag is set from
 * marker files. Finally it stores the session start, increments the session total and requests a
 * save.
 */
using System;
using Alsanor.HiddenGame.Model.Player;
using Alsanor.HiddenGame.Model.Player.Progress;
using Alsanor.HiddenGame.Util.Versioning;
using System.Collections.Generic;
using Alsanor.HiddenGame.Constants;
using Alsanor.HiddenGame.Service.Configuration;
using Alsanor.Tracking;

namespace Alsanor.HiddenGame.Controller.Common
{
    public class UpdateSessionDataForRatingFilterCommand : strange.extensions.command.impl.Command
    {
        [Inject]
        public Model.Player.Progress.Player Player {
            get;
            set;
        }

        [Inject]
        public SaveCurrentPlayerSignal SaveCurrentPlayerSignal {
            get;
            set;
        }

        [Inject]
        public GenericConfigurationManager GenericConfigurationManager {
            get;
            set;
        }

        public override void Execute ()
        {
            // When the tracking parameters carry no version string, the version is loaded and
            // formatted instead.
            var gameVersionString = Alsanor.Tracking.Parameters.BuildVersion.version;
            if(String.IsNullOrEmpty(gameVersionString)) {
                var gameVersion = Util.Versioning.Version.Load ();
                gameVersionString = gameVersion.ToString ();
            }
            var lastRunGameVersion = Player.BuildVersion;
            Player.BuildVersion = gameVersionString;

            // user gave rating in this version, no need to increment sessions etc.
            if (Player.RateApp != RateApp.Later) {
                // With no previous version, or the same version, the answer is kept. Each early
                // return here also skips the session-count increment and the save at the end.
                if (lastRunGameVersion == null || lastRunGameVersion.EqualsIgnoreCase (gameVersionString)) {
                    return;
                } else if (Player.RateApp == RateApp.No && !GenericConfigurationManager.RatingFilter.askAgainIfDeclinedRatingInOlderVersion) {
                    return;
                } else if(Player.RateApp == RateApp.Yes && !GenericConfigurationManager.RatingFilter.askAgainIfRatedInOlderVersion) {
                    return;
                }

                // Clearing starts the consecutive-day count over for the new version.
                Player.SessionData.Clear ();
            }

            Player.RateApp = RateApp.Later;
            DateTime current = DateTime.Now;
            DateTime today = current.Date;
            DateTime yesterday = today.Subtract (TimeSpan.FromDays (1));
            DateTime lastEndOfSession = AppConstants.GetSessionEnd ();
            // Starting from [2,3]: a last session ending today gives [3,3]; one ending yesterday
            // gives [1,2,3]; an older one empties the list, and this session is not counted, so
            // the next session today starts it at [1].
            if (lastEndOfSession.Date == today) {
                // Also covers a null list, which is replaced with a fresh one.
                if (Player.SessionData.IsNullOrEmptyCollection ()) {
                    Player.SessionData = new List<int> () { 1 };
                } else {
                    Player.SessionData [0]++;
                }
            } else if (lastEndOfSession.Date == yesterday || lastEndOfSession == DateTime.MinValue) {
                Player.SessionData.Insert (0, 1);
            } else {
                Player.SessionData.Clear ();
            }

            // clamp session list to only store data for required days
            int dayThreshold = GenericConfigurationManager.RatingFilter.consecutivePlayingDays;
            // With 3 days and [1,2,3,4,5], removeCount is 2 and RemoveRange(3,2) leaves the three
            // newest entries, [1,2,3].
            int removeCount = Player.SessionData.Count - dayThreshold;
            if (removeCount > 0) {
                Player.SessionData.RemoveRange (dayThreshold, removeCount);
            }

            Player.CrashedInLast24Hours = CrashMarkerForLast24HoursExists(current);
            // The new session start is stored only after the previous session end has been read
            // above.
            AppConstants.SetSessionStart(current);
            Player.NumTotalSessions++;
            SaveCurrentPlayerSignal.Dispatch ();
        }

        private bool CrashMarkerForLast24HoursExists(DateTime now) {
            // Marker files are named by a tick count; names that do not parse as a number are
            // ignored.
            var files = System.IO.Directory.GetFiles(AppConstants.CRASH_MARKER_DIR);
            foreach (var file in files) {
                long filenameTicks;
                bool isTicks = Int64.TryParse(System.IO.Path.GetFileName(file), out filenameTicks);
                if(isTicks) {
                    // A marker counts when less than one day has passed since its time. A marker
                    // at 10:00 yesterday with now at 09:00 today returns true.
                    if (new System.DateTime(filenameTicks).AddDays(1) > now) {
                        return true;
                    }
                }
            }
            return false;
        }
    }
}
