/*
 * Turns the configured daily rewards into one cycle of GameConstants.DAILY_REWARDS_CYCLE slots for
 * the player's current claim day. UpdateConfig sorts the rewards by day. GetEligibleDailyRewards
 * keeps the entries up to the end of the current cycle and drops specials from earlier cycles.
 * GetLoopedRewardSet takes the last cycle-length entries of that list, and ReorderSpecials pins
 * each special to its slot in the cycle and fills the other slots with normal rewards in order.
 * GetDailyReward picks one slot, and GetDailyRewardsToDisplay clones the set, renumbers it to real
 * days and sets the claim flags.
 */
using System.Collections.Generic;
using LitJson;
using System.Linq;
using Alsanor.HiddenGame.Constants;
using Alsanor.HiddenGame.Model.Player.Progress;
using System;

namespace Alsanor.HiddenGame.Service.Configuration
{
    public class DailyRewardsConfigManager : IConfigHolder
    {
        private DailyRewardTemplate _rewardsTemplate;

        public DailyRewardsConfigManager() 
        { }

        public void UpdateConfig(string json)
        {
            _rewardsTemplate = JsonMapper.ToObject<DailyRewardTemplate>(json);
            // Ascending day order is what the last-N slicing in GetLoopedRewardSet and the
            // FirstOrDefault in GetNextSpecialReward rely on.
            _rewardsTemplate.dailyRewards = _rewardsTemplate.dailyRewards.OrderBy(rwd => rwd.dayNumber).ToList();
        }

        public List<DailyReward> GetAllDailyRewards()
        {
            return _rewardsTemplate.dailyRewards;
        }

        public DateTime GetNotificationTimeToTrigger(int timeOffsetInDays)
        {
            var notificationHourMinSec = _rewardsTemplate.notificationTime;
            var now = DateTime.Now;
            // Only the hour, minute and second of the configured time are used, applied to today's
            // local date. An offset of 1 gives the same time tomorrow.
            return new DateTime(
                now.Year, now.Month, now.Day, notificationHourMinSec.Hour, notificationHourMinSec.Minute,
                notificationHourMinSec.Second
                ).AddDays(timeOffsetInDays);
        }

        public DailyReward GetNextSpecialReward(int playerCurrentClaimDay)
        {
            // Because the list is sorted, this is the earliest special due on or after the given
            // day. Null if there is none.
            return GetAllDailyRewards().FirstOrDefault(rwd => rwd.special && (rwd.dayNumber >= playerCurrentClaimDay));
        }

        public DailyReward GetDailyReward(int playerCurrentClaimDay)
        {
            var rewards = GetLoopedRewardSet(playerCurrentClaimDay);

            // Example with a cycle of 7: day 10 gives (10 - 1) % 7 = 2, the third slot.
            return rewards[GetLocalIdxInCycle(playerCurrentClaimDay)];
        }

        public List<DailyReward> GetDailyRewardsToDisplay(int playerCurrentClaimDay)
        {
            var rewards = GetLoopedRewardSet(playerCurrentClaimDay);

            var displayRewards = ListExtensions.Clone<DailyReward>(rewards);

            var dayRemainder = playerCurrentClaimDay % GameConstants.DAILY_REWARDS_CYCLE;

            // A remainder of 0 means the last day of a cycle, so it is treated as position
            // DAILY_REWARDS_CYCLE rather than 0.
            var proxyDay = dayRemainder == 0 ? GameConstants.DAILY_REWARDS_CYCLE : dayRemainder;
            var offsetFactor = proxyDay-1;

            // First real day of the current cycle. Example with a cycle of 7 and day 10: remainder
            // 3, offset 2, start 8. The slots become days 8 to 14; days 8 and 9 are marked claimed
            // and day 10 toBeClaimed. Day 14 gives remainder 0, proxyDay 7, start 8.
            var cycleIdx = playerCurrentClaimDay - offsetFactor;

            foreach (var reward in displayRewards)
            {
                reward.dayNumber = cycleIdx;

                if (reward.dayNumber == playerCurrentClaimDay)
                {
                    reward.toBeClaimed = true;
                }
                else if (reward.dayNumber < playerCurrentClaimDay)
                {
                    reward.claimed = true;
                }
                cycleIdx++;
            }
            return displayRewards;
        }


        private List<DailyReward> GetLoopedRewardSet(int playerCurrentClaimDay)
        {
            var rewards = new List<DailyReward>();
            var availableRewards = GetEligibleDailyRewards(playerCurrentClaimDay);

            // Takes the last cycle-length eligible rewards. At least that many must be eligible;
            // otherwise the start index is negative and the indexing below throws.
            var subsetStartIdx = availableRewards.Count - GameConstants.DAILY_REWARDS_CYCLE;

            for (int subsetIdx = subsetStartIdx; subsetIdx < availableRewards.Count; subsetIdx++)
            {
                rewards.Add(availableRewards[subsetIdx]);
            }

            rewards = ReorderSpecials(rewards);

            return rewards;
        }

        private List<DailyReward> GetEligibleDailyRewards(int playerCurrentClaimDay)
        {
            var startCycleIndex = GetCycleStartIndex(playerCurrentClaimDay);
            // Example with a cycle of 7 and day 10: start 7, max 14. Normal rewards up to day 14
            // are kept, and specials only on days 8 to 14.
            var maxDayInCycle = startCycleIndex + GameConstants.DAILY_REWARDS_CYCLE;

            return GetAllDailyRewards()
                .Where(rwd => rwd.dayNumber <= maxDayInCycle)
                .Where(rwd =>
                    (!rwd.special) ||
                    (rwd.special && rwd.dayNumber > startCycleIndex))
                .ToList();
        }

        //week cycle = block of 7 days
        private List<DailyReward> ReorderSpecials(List<DailyReward> rewardCycleList)
        {
            var rwdSequence = new DailyReward[GameConstants.DAILY_REWARDS_CYCLE];

            foreach (var rwd in rewardCycleList)
            {
                if (rwd.special)
                {
                    // A special is placed by its own day number, so it keeps the same position in
                    // every cycle; each slot holds one special.
                    rwdSequence[GetLocalIdxInCycle(rwd.dayNumber)] = rwd;
                }
            }

            var normalRewards = rewardCycleList.Where(rwd => rwd.special == false).ToList();

            var j = 0;

            for (int i = 0; i < rwdSequence.Length; i++)
            {
                if (rwdSequence[i] == null)
                {
                    // Normal rewards fill the free slots in their sorted order. There must be at
                    // least as many normal rewards as free slots.
                    rwdSequence[i] = normalRewards[j];
                    j++;
                }
            }

            return rwdSequence.ToList();
        }

        private int GetCycleStartIndex(int claimDay)
        {
            // Integer division rounds down to the cycle boundary: with 7, days 1 to 7 give 0 and
            // days 8 to 14 give 7.
            return ((claimDay - 1) / GameConstants.DAILY_REWARDS_CYCLE) * GameConstants.DAILY_REWARDS_CYCLE;
        }

        private int GetLocalIdxInCycle(int rewardDay)
        {
            // With 7, day 7 gives 6 and day 8 gives 0.
            return ((rewardDay-1) % GameConstants.DAILY_REWARDS_CYCLE);
        }
    }
}
