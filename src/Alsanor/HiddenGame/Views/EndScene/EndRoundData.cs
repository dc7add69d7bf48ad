/*
 * Carries what the end-of-round screen needs: the finished hidden-object or puzzle model, the
 * player's current task and the puzzle energy reward, with flags that depend on which of these are
 * null.
 */
using Alsanor.HiddenGame.Model.HOGame;
using Alsanor.HiddenGame.Model.Player.Setting;
using Alsanor.HiddenGame.Model.Puzzle;

namespace Alsanor.HiddenGame.Views.EndScene
{
    public class EndRoundData
    {
        public HOGameModel HOGameModel;

        public PuzzleGameModel PuzzleGameModel;

        public ITask Task;

        public int PuzzleAdditionalEnergy;

        public bool IsPuzzle
        {
            get { return PuzzleGameModel != null; }
        }

        public bool IsHOScene
        {
            get { return HOGameModel != null; }
        }

        public bool HasTask
        {
            get { return Task != null; }
        }

        /// <summary>
        /// False when there is no task, so Progress is never read from a null Task.
        /// </summary>
        public bool TaskIsCompleted
        {
            get { return HasTask && Task.Progress.Completed; }
        }
    }
}
