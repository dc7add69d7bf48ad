/*
 * Builds the same daily reward display as SetupDailyRewardCommand, but for the day after the day
 * to claim. For example, day to claim 4 produces the data for day 5. Only a local copy is
 * incremented, so GameState.DailyRewardDayToClaim stays unchanged.
 */
using strange.extensions.command.impl;
using Alsanor.HiddenGame.Service.Configuration;
using Alsanor.HiddenGame.Model.Player;
using Alsanor.HiddenGame.Model.Player.Progress;
using System.Collections.Generic;

namespace Alsanor.HiddenGame.Controller.DailyRewards
{
    public class SetupNextDailyRewardCommand : Command
    {
        [Inject]
        public Model.Player.Progress.Player Player { get; set; }

        [Inject]
        public GameState GameState { get; set; }

        [Inject]
        public DailyRewardsConfigManager ConfigManager { get; set; }

        [Inject]
        public SetupDailyRewardForNextDaySignal SetupDailyRewardForNextDaySignal { get; set; }

        public override void Execute ()
        {
            int currentDay = GameState.DailyRewardDayToClaim;

            // Incrementing the local value leaves the day in GameState for ClaimDailyRewardCommand
            // and the other commands.
            currentDay++;

            List<DailyReward> dailyRewards = ConfigManager.GetDailyRewardsToDisplay(currentDay);
            DailyReward nextSpecialReward = ConfigManager.GetNextSpecialReward(currentDay);

            SetupDailyRewardForNextDaySignal.Dispatch(currentDay, dailyRewards, nextSpecialReward, Player.MaxEnergy);
        }
    }
}
