/*
 * Computes the timer gate between finishing an episode and playing the next one: the remaining
 * wait, the price to skip it, and whether the gate is over. It combines the JSON gate config
 * (default hours, per-episode hour overrides, preorder discount and price) with release dates and
 * indices from EpisodeManager, the player's episode progress and TimeService's current time.
 * UpdateConfig must run before any query reads _gateConfig. Skip prices are delegated to
 * TimerPriceConfigManager with the remaining and total gate minutes.
 */
using System;
using System.Collections.Generic;
using Alsanor.HiddenGame.Model.Player.Progress;
using Alsanor.Services.Core.Data;

namespace Alsanor.HiddenGame.Service.Configuration
{
    public class EpisodeGateConfigManager : IConfigHolder
    {
        [Inject]
        public TimerPriceConfigManager TimerPriceConfigManager { get; set; }

        [Inject]
        public IEpisodeManager EpisodeManager { get; set; }

        [Inject]
        public Player Player { get; set; }

        [Inject]
        public ITimeService TimeService { get; set; }

        public TimeSpan PreorderDiscount
        {
            // preorderDiscount is read as hours: 48 becomes a two-day span.
            get { return new TimeSpan(this._gateConfig.preorderDiscount, 0, 0); }
        }

        public int PreorderPrice
        {
            get { return this._gateConfig.preorderPrice; }
        }

        private EpisodeGateConfig _gateConfig;

        public int GetNextEpisodeUnlockCost(string episodeId)
        {
            // Rounds up, so a partly used minute still counts as a full one: 10.2 remaining
            // minutes price as 11.
            int currentMinutes = (int)Math.Ceiling(RemainingUnlockTimeForNextEpisode(episodeId).TotalMinutes);
            int totalMinutes = InitialUnlockTime(episodeId);
            return TimerPriceConfigManager.GetSkipPrice(currentMinutes, totalMinutes);
        }

        public TimeSpan TimeUntilReleaseOfNextEpisode(string currentEpisodeId)
        {
            DateTime nextEpisodeReleaseDate = EpisodeManager.GetNextEpisodeReleaseDate(currentEpisodeId);
            
            // Turns negative once the release moment has passed.
            return nextEpisodeReleaseDate - TimeService.CurrentTime;
        }

        public bool HasPreorderedNextEpisode(string currentEpisodeId)
        {
            // Checks ContainsKey first, so a player without progress for the episode gets false
            // instead of a lookup failure.
            return Player.EpisodeProgresses.ContainsKey(currentEpisodeId) && Player.EpisodeProgresses[currentEpisodeId].HasPreorderedNextEpisode;
        }

        public bool HasSkippedTimerForNextEpisode(string currentEpisodeId)
        {
            return Player.EpisodeProgresses.ContainsKey(currentEpisodeId) && Player.EpisodeProgresses[currentEpisodeId].HasSkippedTimerForNextEpisode;
        }

        //Calculates the unlock time that is used for unlocking an episode and showing the timer
        //Takes into consideration if the default gate timer is shorter than the time till release date of the next episode
        //Negative values mean it is unlocked and inaccessible
        public TimeSpan RemainingUnlockTimeForNextEpisode(string episodeId)
        {
            //skipped -> unlockTime = 0
            bool skippedTimer = HasSkippedTimerForNextEpisode(episodeId);
            if (skippedTimer)
            {
                return TimeSpan.Zero;
            }

            // episode release - time now
            TimeSpan timerTillEpisodeRelease = TimeUntilReleaseOfNextEpisode(episodeId);

            // hours configured for next episode unlock
            // time configured - (time now - time finished)
            int timerHoursForCurrentEpisodes = GetNextEpisodeUnlockTimeInHours(episodeId);
            // Unlike the checks above, this indexes the player's progress directly, so an entry
            // for episodeId has to exist.
            double timerHoursPassed = (TimeService.CurrentTime - Player.EpisodeProgresses[episodeId].DateFinished).TotalHours;
            
            TimeSpan timerGateRemaining = TimeSpan.FromHours(timerHoursForCurrentEpisodes - timerHoursPassed);
            // The longer of the two waits wins. Example: a 24-hour gate finished 20 hours ago
            // leaves 4 hours, but a release 10 hours away makes the result 10 hours.
            if (timerGateRemaining > timerTillEpisodeRelease)
            {
                return timerGateRemaining;
            }

            return timerTillEpisodeRelease;
        }

        public int InitialUnlockTime(string episodeId)
        {
            // Total gate length in minutes, which is the denominator side of the skip price: 24
            // hours gives 1440.
            return GetNextEpisodeUnlockTimeInHours(episodeId) * 60;
        }

        //Used for determining the current state of the mask
        public bool DefaultGateTimerIsLongerThanReleaseDateTimer(string episodeId)
        {
            var releaseDate = EpisodeManager.GetNextEpisodeReleaseDate(episodeId);

            var episodeFinished = Player.EpisodeProgresses[episodeId].DateFinished;

            var defaultGateTimer = new TimeSpan(GetNextEpisodeUnlockTimeInHours(episodeId),0,0);

            var timeUntilRelease = releaseDate - episodeFinished;

            // Measured from the finish time, not from now. Example: a 24-hour gate against a
            // release 30 hours after finishing gives false.
            return defaultGateTimer >= timeUntilRelease;
        }

        //Used for determining the visibility of the gate mask
        public bool IsGateFinished(string episodeId)
        {
            var noNextEpisode = !EpisodeManager.HasNextEpisode(episodeId);
            // Zero or negative remaining time means the wait is over.
            var notObfuscated = RemainingUnlockTimeForNextEpisode(episodeId).Ticks <= 0;
            return noNextEpisode || notObfuscated;
        }

        //looks up the time in hours until unlocking the next episode (without timer skip)
        public int GetNextEpisodeUnlockTimeInHours(string episodeId)
        {
            var configForNextEpisode = FindOverwritenConfigForNextEpisode(episodeId);

            if (configForNextEpisode != null)
            {
                return configForNextEpisode.hours;
            }

            return _gateConfig.defaultTimeInHours;
        }

        private EpisodeGateConfigEntry FindOverwritenConfigForNextEpisode(string episodeId)
        {
            var nextEpisodeIndex = EpisodeManager.GetNextEpisodeIndex(episodeId);

            // List.Find returns null when no override matches the next episode's index, which
            // sends the caller to defaultTimeInHours.
            return _gateConfig.costOverrides.Find(egce => egce.episodeIndex.Equals(nextEpisodeIndex));
        }

        public void UpdateConfig(string json)
        {
            _gateConfig = Json.Deserialize<EpisodeGateConfig>(json);
        }

        public class EpisodeGateConfig
        {
            public int defaultTimeInHours;
            public int preorderDiscount;
            public int preorderPrice;
            public List<EpisodeGateConfigEntry> costOverrides;
        }

        public class EpisodeGateConfigEntry
        {
            public int price;
            public int episodeIndex;
            public int hours;
        }
    }
}
