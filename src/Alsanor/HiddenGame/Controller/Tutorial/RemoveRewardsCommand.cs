/*
 * Strips rewards from the shared hidden-object round model by emptying both reward object ids and
 * clearing the reward collection.
 */
using Alsanor.HiddenGame.Model.HOGame;
using strange.extensions.command.impl;

namespace Alsanor.HiddenGame.Controller.Tutorial
{
    public class RemoveRewardsCommand : Command
    {
        [Inject]
        public HOGameModel HOGameModel { get; set; }

        public override void Execute()
        {
            HOGameModel.randomRewardObjectId = string.Empty;
            HOGameModel.puzzlePieceRewardObjectId = string.Empty;
            HOGameModel.Rewards.Clear();
        }
    }
}
