/*
 * Decides whether the daily reward popup should appear. It appears only when the feature flag is
 * on, the player has enough total sessions, and today's date is later than the last claim date.
 * When it should appear, the command writes the day to claim into GameState and then dispatches
 * the trigger signal.
 */
using Alsanor.HiddenGame.Service.Configuration;
using System;
using Alsanor.HiddenGame.Model.Player;

namespace Alsanor.HiddenGame.Controller.DailyRewards
{
    public class CheckDailyRewardCommand : strange.extensions.command.impl.Command
    {
        [Inject]
        public TriggerDailyRewardSignal TriggerDailyRewardSignal { get; set; }

        [Inject]
        public Model.Player.Progress.Player Player { get; set; }

        [Inject]
        public GameState GameState { get; set; }

        [Inject]
        public FeatureABTestConfigManager FeatureABTestConfigManager { get; set; }

        public override void Execute ()
        {
            if (ShouldDailyRewardSceneBeShown() == true)
            {
                // The day to claim is one past the last claimed day, so a player who last claimed
                // day 3 gets day 4. The value goes into the shared GameState, where the setup and
                // claim commands read it.
                GameState.DailyRewardDayToClaim = Player.DailyRewardLastClaimedDay + 1;
                TriggerDailyRewardSignal.Dispatch();
            }
        }

        public bool ShouldDailyRewardSceneBeShown()
        { 
            // DateTime.Today has no time part, so the popup can return at most once per calendar
            // day.
            if (FeatureABTestConfigManager.FeatureABConfig.dailyRewardsEnabled == true && Player.NumTotalSessions >= Constants.GameConstants.MINIMUM_SESSIONS_TO_DAILY_REWARD
                && DateTime.Today > Player.DailyRewardsLastClaimDate)
            {
                return true;
            }
            return false;
        }
    }
}
