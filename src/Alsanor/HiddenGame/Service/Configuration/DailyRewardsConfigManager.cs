using System.Collections.Generic;
using LitJson;
using System.Linq;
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
            return new DateTime(
                now.Year, now.Month, now.Day, notificationHourMinSec.Hour, notificationHourMinSec.Minute,
                notificationHourMinSec.Second
                ).AddDays(timeOffsetInDays);
        }

        public DailyReward GetNextSpecialReward(int playerCurrentClaimDay)
        {
            return GetAllDailyRewards().FirstOrDefault(rwd => rwd.special && (rwd.dayNumber >= playerCurrentClaimDay));
        }

        public DailyReward GetDailyReward(int playerCurrentClaimDay)
        {
            var rewards = GetLoopedRewardSet(playerCurrentClaimDay);

            return rewards[GetLocalIdxInCycle(playerCurrentClaimDay)];
        }

        public List<DailyReward> GetDailyRewardsToDisplay(int playerCurrentClaimDay)
        {
            var rewards = GetLoopedRewardSet(playerCurrentClaimDay);

            var displayRewards = ListExtensions.Clone<DailyReward>(rewards);

            var tmp = playerCurrentClaimDay % 7;

            var proxyDay = tmp == 0 ? 7 : tmp;
            var offsetFactor = proxyDay-1;
            var cycleOffset = playerCurrentClaimDay - offsetFactor;

            var cycleIdx = cycleOffset;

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

            var subsetStartIdx = availableRewards.Count - 7;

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
            var maxDayInCycle = startCycleIndex + 7;

            var eligibleRewards = GetAllDailyRewards()
                .Where(rwd => rwd.dayNumber <= maxDayInCycle)
                .Where(rwd =>
                    (!rwd.special) ||
                    (rwd.special && rwd.dayNumber > startCycleIndex))
                .ToList();

            return eligibleRewards;
        }

        //week cycle = block of 7 days
        private List<DailyReward> ReorderSpecials(List<DailyReward> rewardCycleList)
        {
            var rwdSequence = new DailyReward[7];

            foreach (var rwd in rewardCycleList)
            {
                if (rwd.special)
                {
                    rwdSequence[GetLocalIdxInCycle(rwd.dayNumber)] = rwd;
                }
            }

            var normalRewards = rewardCycleList.Where(rwd => rwd.special == false).ToList();

            var j = 0;

            for (int i = 0; i < rwdSequence.Length; i++)
            {
                if (rwdSequence[i] == null)
                {
                    rwdSequence[i] = normalRewards[j];
                    j++;
                }
            }

            return rwdSequence.ToList();
        }

        private int GetCycleStartIndex(int dailyRewardsCount)
        {
            return ((dailyRewardsCount - 1) / 7) * 7;
        }

        private int GetLocalIdxInCycle(int rewardDay)
        {
            return ((rewardDay-1) % 7);
        }
    }
}
