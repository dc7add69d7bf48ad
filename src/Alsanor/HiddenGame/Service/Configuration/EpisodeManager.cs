/*
 * Owns the ordered episode release list parsed from JSON and answers navigation, availability and
 * unlock questions about episodes. List order defines next and previous. Ids are found by linear
 * search, and a missing neighbour is reported as -1 or null. Release dates are the configured date
 * minus the staging prerelease time; early access dates also subtract EpisodeGateConfigManager's
 * preorder discount. Unlock state combines the player's progress with the gate manager, which in
 * turn asks this class for release dates and indices, so both configs must be loaded before either
 * is queried.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Alsanor.HiddenGame.Constants;
using Alsanor.HiddenGame.Model.Player;
using Alsanor.HiddenGame.Model.Player.Progress;
using Alsanor.HiddenGame.Util.Versioning;
using Alsanor.Services.Core.Data;
using Version = Alsanor.HiddenGame.Util.Versioning.Version;

namespace Alsanor.HiddenGame.Service.Configuration
{
    public class EpisodeManager : IConfigHolder, IEpisodeManager
    {
        [Inject]
        public GameSettings GameSettings { get; set; }

        [Inject]
        public Player Player { get; set; }

        [Inject]
        public EpisodeGateConfigManager EpisodeGateConfigManager { get; set; }

        [Inject]
        public ITimeService TimeService { get; set; }

        [Inject]
        public BonusTasksConfigManager BonusTasksConfigManager { get; set; }

        [Inject]
        public FeatureABTestConfigManager FeatureABTestConfigManager { get; set; }

        //if adding only episodes here, clean EpisodeProgress in Player
        private List<EpisodeReleaseListEntry> episodeReleaseList;

        public List<string> AllEpisodes
        {
            get
            {
                // Ids in release-list order.
                return this.episodeReleaseList.Select(e => e.id).ToList();
            }
        }

        // returns the list of all available episodes
        // availability for a episodes X occurs when: Previous Episode X-1 was once accessible
        // It won't flip back to inaccessible again once it becomes accessible
        public List<string> AvailableEpisodesPlusOne
        {
            get
            {
                // GetPreviousEpisodeId followed by GetNextEpisodeEarlyAccessDate gives each entry
                // its own early access date. For the first entry the previous id is null, the
                // index is -1 and the next index is 0, so the rule still holds.
                var availableEpisodes = new List<string>();

                // check the available episode for every episode in the list
                foreach (var epReleaseEntry in this.episodeReleaseList)
                {
                    // compute availability based on prev epsiode
                    var prevResult = GetNextEpisodeEarlyAccessDate(GetPreviousEpisodeId(epReleaseEntry.id));

                    // current episode (and any prev) is available?
                    if (this.TimeService.CurrentTime >= prevResult || SbsConstants.CI_BUILD)
                    {
                        // flag next episode as available
                        // its not yet released so no access, but uncommitted progress and infos are available
                        availableEpisodes.Add(epReleaseEntry.id);
                    }
                }

                // local release dates are indeterministic, make sure atleast one episode (the next one) is available
                if (episodeReleaseList.Count > availableEpisodes.Count && !SbsConstants.CI_BUILD)
                {
                    // When the available entries are the leading ones, this appends the first
                    // episode not yet available, so outside CI at least one locked episode is
                    // always listed.
                    availableEpisodes.Add(episodeReleaseList[availableEpisodes.Count].id);
                }

                return availableEpisodes;
            }
        }

        public string GetEpisodeId(int episodeIndex) {
            // Null only when no config is loaded; an out-of-range index still throws.
            return episodeReleaseList?[episodeIndex].id;
        }

        public int GetEpisodesLeftCount(int episodeIndex)
        {
            // Example: 5 episodes at index 1 leave 3 after it.
            return this.episodeReleaseList.Count - (episodeIndex+1);
        }

        public EpisodeGateState GetEpisodeGateState()
        {
            var state = new EpisodeGateState();

            // A next episode counts only once its early access date has arrived; before that the
            // state is EpisodeNotReleased.
            var hasNextEpisode = HasNextEpisode(this.Player.CurrentEpisodeId) && GetNextEpisodeIsEarlyAccess(this.Player.CurrentEpisodeId);
            var nextEpisodeIsReleased = GetNextEpisodeIsReleased(this.Player.CurrentEpisodeId);
            // Evaluated before branching and for every state; it indexes the player's progress for
            // the current episode, so that entry must exist.
            var timerGateLongerThanReleaseDateTimer = this.EpisodeGateConfigManager.DefaultGateTimerIsLongerThanReleaseDateTimer(this.Player.CurrentEpisodeId);
            var nextEpisodeUnlocked = this.NextEpisodeUnlocked(this.Player.CurrentEpisodeId);
            var hasPreorderedNextEpisode = this.EpisodeGateConfigManager.HasPreorderedNextEpisode(this.Player.CurrentEpisodeId);

            if (hasNextEpisode)
            {
                // Decision order: playable if unlocked or preordered. Otherwise the timer runs if
                // the episode is released or the gate outlasts the release wait. Otherwise only
                // early access is open.
                if (nextEpisodeUnlocked || hasPreorderedNextEpisode)
                {
                    state.state = EpisodeGateState.State.EpisodePlayable;
                }
                else if (nextEpisodeIsReleased || timerGateLongerThanReleaseDateTimer)
                {
                    state.state = EpisodeGateState.State.EpisodeGateTimerRunning;
                }
                else
                {
                    state.state = EpisodeGateState.State.EarlyAccessAvailable;
                }
            }
            else
            {
                state.state = EpisodeGateState.State.EpisodeNotReleased;
            }
            // Price and early access date are filled for every state, including
            // EpisodeNotReleased.
            state.price = this.EpisodeGateConfigManager.GetNextEpisodeUnlockCost(this.Player.CurrentEpisodeId);
            state.earlyAccessDate = this.GetNextEpisodeEarlyAccessDate(this.Player.CurrentEpisodeId);
            state.bonusTasksAvailable = !this.Player.CurrentEpisode.Progress.FinishedBonusTasks &&
                                         this.AreBonusTasksAvailableForEpisode(this.Player.CurrentEpisodeId);
            return state;
        }

        public int GetEpisodeIndex(string episodeId)
        {
            // -1 when the id is not in the list.
            return episodeReleaseList.FindIndex(e => e.id == episodeId);
        }

        public bool HasNextEpisode(string episodeId)
        {
            return GetNextEpisodeIndex(episodeId) >= 0;
        }

        //Returns indexes for episodes one step fore or back
        public int GetNextEpisodeIndex(string episodeId)
        {
            var currentIndex = GetEpisodeIndex(episodeId);

            var nextIndex = currentIndex + 1;
            // Returns -1 for the last episode. An unknown id has index -1, so its next index is 0,
            // the first episode.
            return nextIndex < episodeReleaseList.Count ? nextIndex : -1;
        }

        //Returns indexes for episodes one step fore or back
        public int GetPreviousEpisodeIndex(string episodeId)
        {
            var currentIndex = GetEpisodeIndex(episodeId);

            var previousIndex = currentIndex - 1;
            // An unknown id gives -2, which is reported as -1, the same as for the first episode.
            return previousIndex >= 0 ? previousIndex : -1;
        }

        public bool GetNextEpisodeIsReleased(string episodeId)
        {
            // default release date
            return this.TimeService.CurrentTime >= GetNextEpisodeReleaseDate(episodeId);
        }

        public bool GetNextEpisodeIsEarlyAccess(string episodeId)
        {
            // early release date
            return this.TimeService.CurrentTime >= GetNextEpisodeEarlyAccessDate(episodeId);
        }

        private bool PrevEpisodeExists(string episodeId)
        {
            return GetPreviousEpisodeIndex(episodeId) != -1;
        }

        //Returns the episodeId of one step fore or back
        public string GetNextEpisodeId(string episodeId)
        {
            var nextIndex = GetNextEpisodeIndex(episodeId);
            return nextIndex > -1 ? this.episodeReleaseList[nextIndex].id : null;
        }

        //Returns the episodeId of one step fore or back
        public string GetPreviousEpisodeId(string episodeId)
        {
            return this.PrevEpisodeExists(episodeId) ? episodeReleaseList[GetPreviousEpisodeIndex(episodeId)].id : null;
        }

        public bool NextEpisodeUnlocked(string episodeId) {
            return EpisodeUnlocked(GetNextEpisodeId(episodeId));
        }

        public bool AreBonusTasksAvailableForEpisode(string episodeId) {
            // The A/B feature flag is checked before the bonus-task episode window.
            if (!this.FeatureABTestConfigManager.FeatureABConfig.bonusMissionsEnabled)
                return false;

            return this.BonusTasksConfigManager.AvailableForEpisodeId(episodeId);
        }

        public bool ShouldDisplayBonusTasksPanel(string episodeId)
        {
            if (!this.Player.EpisodeProgresses.ContainsKey(episodeId) || !this.Player.EpisodeProgresses[episodeId].IsFinished)
                return false;

            var list = this.AvailableEpisodesPlusOne;
            // Reversed so that the latest available episode comes first. The panel is shown only
            // for the most recent finished episode that still has open, enabled bonus tasks.
            list.Reverse();

            return list
                .Select(eid => this.Player.EpisodeProgresses.GetValueOrDefault(eid))
                .Where(ep => ep != null && ep.IsFinished && !ep.FinishedBonusTasks && this.AreBonusTasksAvailableForEpisode(ep.Id))
                .FirstOrDefault() is EpisodeProgress potentialNextEpisode
                    && potentialNextEpisode?.Id == episodeId;
        }

        public DateTime GetNextEpisodeReleaseDate(string currentEpisodeId)
        {
            var nextIndex = GetNextEpisodeIndex(currentEpisodeId);

            if (nextIndex >= 0)
            {
                // On staging the prerelease time moves every release earlier; elsewhere it is
                // zero.
                return episodeReleaseList[nextIndex].releaseDate - GetPrereleaseTimeByEnvironment();
            }

            // DateTime.MinValue makes "now >= date" comparisons true when there is no next
            // episode.
            return DateTime.MinValue;
        }

        public DateTime GetNextEpisodeEarlyAccessDate(string currentEpisodeId)
        {
            var nextIndex = GetNextEpisodeIndex(currentEpisodeId);

            if (nextIndex >= 0)
            {
                // Example: release on day 10, a 48-hour discount and no staging offset give early
                // access on day 8.
                return episodeReleaseList[nextIndex].releaseDate - this.EpisodeGateConfigManager.PreorderDiscount - GetPrereleaseTimeByEnvironment();
            }

            return DateTime.MinValue;


        }

        public bool IsNextEpisodeAccessible(string currentEpisodeId)
        {
            var unlocked = this.NextEpisodeUnlocked(currentEpisodeId);
            return unlocked && GetNextEpisodeIsReleased(currentEpisodeId);
        }

        public bool EpisodeUnlocked(string episodeId)
        {
            // Ids already listed in Player.AllEpisodeIds count as unlocked without further checks.
            if (this.Player.AllEpisodeIds.Contains(episodeId))
            {
                return true;
            }

            string previousEpisodeId = GetPreviousEpisodeId(episodeId);

            if (previousEpisodeId == null)
            {
                // The first episode has no predecessor and is always unlocked.
                return true;
            }

            if (this.Player.EpisodeProgresses.ContainsKey(previousEpisodeId))
            {
                if (this.Player.EpisodeProgresses[previousEpisodeId].IsFinished || this.Player.EpisodeProgresses[previousEpisodeId].IsSkipped)
                {
                    // The predecessor must be finished or skipped, and its gate must be over or
                    // cost nothing to skip.
                    if (this.EpisodeGateConfigManager.IsGateFinished(previousEpisodeId) || this.EpisodeGateConfigManager.GetNextEpisodeUnlockCost(previousEpisodeId) <= 0)
                    {
                        return true;
                    }
                }
            }

            return false;
        }

        public bool NextEpisodeWasStarted(string episodeId)
        {
            var nextEpisodeId = GetNextEpisodeId(episodeId);
            return EpisodeWasStarted(nextEpisodeId);
        }

        public bool EpisodeWasStarted(string episodeId)
        {
            // Null-safe because GetNextEpisodeId returns null for the last episode.
            return episodeId != null && this.Player.EpisodeProgresses.ContainsKey(episodeId);
        }

        public List<EpisodeProgress> EpisodeProgresses
        {
            get
            {
                List<EpisodeProgress> list = new List<EpisodeProgress>();
                List<string> availableEpisodes = this.AvailableEpisodesPlusOne;

                foreach (string availableEp in availableEpisodes)
                {
                    EpisodeProgress epProgress = null;

                    if (this.Player.EpisodeProgresses.TryGetValue(availableEp, out epProgress)) {}
                    else {
                        // A fresh progress object is built for episodes the player hasn't started;
                        // it is returned but not stored in Player.
                        epProgress = new EpisodeProgress(availableEp);
                    }

                    list.Add(epProgress);
                }

                return list;
            }
        }

        public EpisodeProgress GetNextEpisodeProgress(string episodeId)
        {
            var nextEpisodeId = GetNextEpisodeId(episodeId);

            if (nextEpisodeId != null && this.Player.EpisodeProgresses.ContainsKey(nextEpisodeId))
            {
                return this.Player.EpisodeProgresses[nextEpisodeId];
            }
            return null;
        }

        public EpisodeProgress GetPreviousEpisodeProgress(string episodeId)
        {
            var previousEpisodeId = GetPreviousEpisodeId(episodeId);

            if (previousEpisodeId != null && this.Player.EpisodeProgresses.ContainsKey(previousEpisodeId))
            {
                return this.Player.EpisodeProgresses[previousEpisodeId];
            }
            return null;
        }

        public bool PreviousEpisodeFinishedOrSkipped(string episodeId)
        {
            var progress = GetPreviousEpisodeProgress(episodeId);

            // True for the first episode, which has no predecessor.
            return GetPreviousEpisodeId(episodeId) == null || (progress != null && (progress.IsFinished || progress.IsSkipped));
        }

        public bool EpisodeNeedsAppUpdate(string episodeId)
        {
            var episode = this.episodeReleaseList.FirstOrDefault(ep => ep.id == episodeId);

            // Ids not in the release list never need an update.
            if (episode == null)
                return false;

            var minimumRequiredAppVersion = Version.GetVersionFromString(episode.minAppVersion);
            var appVersion = Version.Load();
            AlsanorDebug.Trace($"App Version: {appVersion}, Episode minimum required version: {minimumRequiredAppVersion}");
            // Compares the numeric forms of the two versions; an update is needed only when the
            // episode's minimum is strictly higher.
            return minimumRequiredAppVersion.VersionAsNumber > appVersion.VersionAsNumber;
        }

        public void UpdateConfig(string json)
        {
            // The JSON array order becomes the episode order used by every index lookup.
            this.episodeReleaseList = Json.Deserialize<List<EpisodeReleaseListEntry>>(json);
        }

        public TimeSpan GetPrereleaseTimeByEnvironment()
        {
            //default release staging
            //dev and cs will always use the default time and "early access Wednesdays"
            return SbsConstants.STAGING_BUILD ? TimeSpan.FromDays(GameConstants.PRERELEASE_TIME_ON_STAGING_IN_DAYS) : TimeSpan.Zero;
        }
    }
}
