/*
 * Variant of the rating-flow trigger for use after a puzzle. It adds one more requirement to both
 * the early and the late check: the puzzle must have been solved in less time than the configured
 * threshold. A slow puzzle therefore blocks both paths, while the common conditions stay as in the
 * base class.
 */
using Alsanor.HiddenGame.Model.Player;

namespace Alsanor.HiddenGame.Controller.Common
{
    public class TryTriggerRatingFlowAfterPuzzleCommand : TryTriggerRatingFlowCommand
    {
        [Inject]
        public GameState GameState {
            get;
            set;
        }

        private bool PuzzleTriggerCondition {
            get {
                // Strictly less than: with a threshold of 60, a puzzle taking exactly 60 seconds
                // does not count.
                return GameState.PuzzleGameModel.TimeElapsedInSeconds < RatingFilter.puzzleTimeElapsedThreshold;
            }
        }

        protected override bool EarlyConditionsFulfilled
        {
            get
            {
                return base.EarlyConditionsFulfilled && PuzzleTriggerCondition;
            }
        }

        protected override bool LateConditionsFulfilled
        {
            get
            {
                return base.LateConditionsFulfilled && PuzzleTriggerCondition;
            }
        }
    }
}
