/*
 * Builds the daily reward view for the day in GameState.DailyRewardDayToClaim. It asks the config
 * manager for the rewards to display and for the next special reward, then dispatches them with
 * the player's MaxEnergy. It depends on the day to claim having been set beforehand, as
 * CheckDailyRewardCommand does.
 */
using strange.extensions.command.impl;
using Alsanor.HiddenGame.Model.Player.Progress;
using Alsanor.HiddenGame.Model.Player;
using Alsanor.HiddenGame.Service.Configuration;
using System.Collections.Generic;

namespace Alsanor.HiddenGame.Controller.DailyRewards
{
    public class SetupDailyRewardCommand : Command
    {
        [Inject]
        public Model.Player.Progress.Player Player { get; set; }

        [Inject]
        public GameState GameState { get; set; }

        [Inject]
        public DailyRewardsConfigManager ConfigManager { get; set; }

        [Inject]
        public SetupDailyRewardSignal SetupDailyRewardSignal { get; set; }

        public override void Execute ()
        {
            int currentDay = GameState.DailyRewardDayToClaim;

            List<DailyReward> dailyRewards = ConfigManager.GetDailyRewardsToDisplay(currentDay);
            DailyReward nextSpecialReward = ConfigManager.GetNextSpecialReward(currentDay);

            // MaxEnergy is read at dispatch time, so it reflects any energy bar extension already
            // granted.
            SetupDailyRewardSignal.Dispatch(currentDay, dailyRewards, nextSpecialReward, Player.MaxEnergy);
        }
    }
}
