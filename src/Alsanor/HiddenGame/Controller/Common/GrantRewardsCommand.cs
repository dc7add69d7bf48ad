/*
 * Applies a list of rewards to the injected player and then saves whatever changed. Each reward is
 * checked for its value, then its type picks which player field or episode task it changes. Two
 * flags record whether player data or episode progress changed, and each flag leads to its own
 * save signal at the end. If UpdateRoundsWithoutRewardCounter is set, the player's counters of
 * rounds without a reward of each kind are then reset or advanced by CalcRoundsWithoutReward.
 */
using Alsanor.HiddenGame.Model.Player;
using Alsanor.HiddenGame.Model.Player.Progress;
using Alsanor.HiddenGame.Model.Player.Setting;
using System.Collections.Generic;
using System.Linq;
using Alsanor.Services.ErrorAnalytics;
using strange.extensions.command.impl;

namespace Alsanor.HiddenGame.Controller.Common
{
	public class GrantRewardsCommand : Command
	{
		[Inject]
		public Player Player { get; set; }

        [Inject]
        public List<Reward> Rewards { get; set; }

        [Inject]
        public SaveCurrentPlayerSignal SaveCurrentPlayerSignal { get; set; }

        [Inject]
        public SaveEpisodeProgressSignal SaveEpisodeProgressSignal { get; set; }

        [Inject]
        public GameState GameState { get; set; }

        /// <summary>
        /// When true, Execute also updates the energy, hint, cash and puzzle-piece counters of
        /// rounds that ended without that kind of reward.
        /// </summary>
        [Inject]
        public bool UpdateRoundsWithoutRewardCounter { get; set; }

		public override void Execute()
		{
			bool playerDataModified = false;
            bool episodeDataModified = false;

            foreach (var r in Rewards)
            {
                // A negative value is logged and skipped unless the reward explicitly allows it; a
                // zero value is skipped silently just below.
                if (r.Value < 0 && !r.AllowNegativeValues)
                {
                    Log.Error("Negative Reward", string.Format("Reward of type {0} with negative value: {1}. Will be skipped.", r.Type, r.Value), null);
                    continue;
                }

                if (r.Value == 0)
                {
                    continue;
                }

                switch (r.Type)
                {
                    case PlayerItem.Cash:
                        Player.Cash += r.Value;
                        playerDataModified = true;
                        break;
                    case PlayerItem.Energy:
                        Player.Energy += r.Value;
                        playerDataModified = true;
                        break;
                    // r.Value only has to be nonzero here; the refill sets Energy to MaxEnergy and
                    // changes nothing when energy is already full.
                    case PlayerItem.EnergyRefill:
                        if (!Player.FullEnergy)
                        {
                            Player.Energy = Player.MaxEnergy;
                            playerDataModified = true;
                        }
                        break;
                    case PlayerItem.HintToken:
                        Player.RegularHintCharge += r.Value;
                        playerDataModified = true;
                        break;
                    case PlayerItem.SuperHintToken:
                        Player.SuperHintCharge += r.Value;
                        playerDataModified = true;
                        break;
                    case PlayerItem.PuzzlePiece:
                        // Only the first open FindPuzzlePiecesTask of the current episode receives
                        // the pieces; if there is none, the reward is dropped and nothing is
                        // marked for saving.
                        FindPuzzlePiecesTask fppTask = Player.CurrentEpisode.FindOpenTasks<FindPuzzlePiecesTask>().FirstOrDefault();
                        if (fppTask != null)
                        {
                            fppTask.Progress.PuzzlePiecesFound += r.Value;
                            if (fppTask.Progress.Completed)
                            {
                                GameState.AddTasksToUnlockedTasksToShow(fppTask.SuccedingTasks);
                            }
                            episodeDataModified = true;
                        }
                        break;
                }
            }

            if (UpdateRoundsWithoutRewardCounter)
            {
                // The types come from every entry of Rewards, including entries skipped above for
                // a zero or negative value.
                var recievedRewards = Rewards.Select(r => r.Type).Distinct();

                Player.RoundsWithoutGettingEnergyReward = CalcRoundsWithoutReward(Player.RoundsWithoutGettingEnergyReward, recievedRewards, PlayerItem.Energy);
                Player.RoundsWithoutGettingHintReward = CalcRoundsWithoutReward(Player.RoundsWithoutGettingHintReward, recievedRewards, PlayerItem.HintToken, PlayerItem.SuperHintToken);
                Player.RoundsWithoutGettingCashReward = CalcRoundsWithoutReward(Player.RoundsWithoutGettingCashReward, recievedRewards, PlayerItem.Cash);
                // The puzzle-piece counter is only reset or advanced once the current episode's
                // progress is finished.
                if (Player.CurrentEpisode.Progress.IsFinished)
                {
                    Player.RoundsWithoutGettingPuzzlePieceReward = CalcRoundsWithoutReward(Player.RoundsWithoutGettingPuzzlePieceReward, recievedRewards, PlayerItem.PuzzlePiece);
                }
            }

            // Only the reward switch sets these flags, so changed round counters alone do not
            // dispatch a save.
            if (playerDataModified)
            {
                SaveCurrentPlayerSignal.Dispatch();
            }

            if (episodeDataModified && Player.CurrentEpisode != null)
            {
                SaveEpisodeProgressSignal.Dispatch(Player.CurrentEpisode.Progress);
            }
		}

		/// <summary>
		/// Returns 0 if any of rewardTypes was received, else the count plus one. For example, with
		/// a count of 3, received types {Cash, Energy} and rewardTypes {HintToken, SuperHintToken},
		/// the intersection is empty and the result is 4.
		/// </summary>
		private int CalcRoundsWithoutReward(int roundsWithoutGettingReward, IEnumerable<PlayerItem> gotRewardsOfType, params PlayerItem[] rewardTypes)
		{
			if (gotRewardsOfType.Intersect(rewardTypes).Count() > 0)
			{
				return 0;
			}
			else
			{
				return roundsWithoutGettingReward + 1;
			}
		}
	}
}
