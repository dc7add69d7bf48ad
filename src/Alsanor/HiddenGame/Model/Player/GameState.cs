using System.Collections.Generic;
using System.Linq;
using Alsanor.HiddenGame.Model.HOGame;
using Alsanor.HiddenGame.Model.Player.Setting;
using Alsanor.HiddenGame.Model.Puzzle;

namespace Alsanor.HiddenGame.Model.Player
{
    /// <summary>
    /// State of the running session that is not saved: the last round, the task's dialogue
    /// phase, and what the map still has to animate after gameplay.
    /// </summary>
    public class GameState
    {
        private readonly List<Scene> _discoveredScenesToShow = new List<Scene>();
        private readonly List<Scene> _showStatusUpdateForScenes = new List<Scene>();
        private readonly List<ITask> _unlockedTasksToShow = new List<ITask>();

        /// <summary>
        /// The current or last hidden-object round; kept until the map has shown its progress.
        /// </summary>
        public HOGameModel HOGameModel { get; set; }

        public PuzzleGameModel PuzzleGameModel { get; set; }

        public TaskState TaskState { get; set; }

        /// <summary>
        /// Keeps the badge count of the top bar at the round's start until the map animates the
        /// new badges.
        /// </summary>
        public bool DelayBadgeUpdate { get; set; }

        public bool MainMenuAnimationsShown { get; set; }

        public bool TutorialRunning { get; set; }

        public TrackingOrigin TrackingStartOfRoundOrigin { get; set; }

        public TrackingOrigin TrackingTaskCompletedOrigin { get; set; }

        public int DailyRewardDayToClaim { get; set; }

        /// <summary>
        /// Names of the music shipped with the game; null until the audio was set up once.
        /// </summary>
        public List<string> BundledMusic { get; set; }

        public List<Scene> DiscoveredScenesToShow
        {
            get { return _discoveredScenesToShow; }
        }

        public List<Scene> ShowStatusUpdateForScenes
        {
            get { return _showStatusUpdateForScenes; }
        }

        public IEnumerable<ITask> UnlockedTasksToShow
        {
            get { return _unlockedTasksToShow; }
        }

        /// <summary>
        /// A task already waiting to be shown is not added twice.
        /// </summary>
        public void AddTasksToUnlockedTasksToShow(IEnumerable<ITask> tasks)
        {
            foreach (ITask task in tasks.Where(t => t != null && !_unlockedTasksToShow.Contains(t)).ToList())
            {
                _unlockedTasksToShow.Add(task);
            }
        }

        public void ClearUnlockedTasksToShow()
        {
            _unlockedTasksToShow.Clear();
        }

        /// <summary>
        /// Drops everything the map was still to animate, e.g. when the episode changes.
        /// </summary>
        public void ClearAnimationStateVariables()
        {
            _discoveredScenesToShow.Clear();
            _showStatusUpdateForScenes.Clear();
            _unlockedTasksToShow.Clear();
            DelayBadgeUpdate = false;
            HOGameModel = null;
        }
    }
}
