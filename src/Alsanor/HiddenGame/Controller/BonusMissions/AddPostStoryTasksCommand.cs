/*
 * Adds the tasks offered after an episode's story is finished, and does nothing while
 * Progress.IsFinished is false. A navigation task comes first: GoToLatestEpisodeTask when the next
 * episode was already started, else ShowEpisodeGateTask when a next episode exists. Bonus tasks
 * follow if the episode has them and they are not all finished, and ResetPlayerTask is added when
 * there is no next episode. Every task passes through CreateTask, which adds it to Episode and
 * gives it an icon; completion already recorded in Progress is restored as each bonus task is
 * built.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using strange.extensions.command.impl;
using Alsanor.HiddenGame.Model.Player;
using Alsanor.HiddenGame.Model.Player.Progress;
using Alsanor.HiddenGame.Model.Player.Setting;
using Alsanor.HiddenGame.Service;
using Alsanor.HiddenGame.Service.Configuration;

namespace Alsanor.HiddenGame.Controller.BonusMissions
{
    public class AddPostStoryTasksCommand : Command
    {
        /// <summary>
        /// CreateTask looks up typeof(T) here, so a task type missing from this table throws
        /// KeyNotFoundException.
        /// </summary>
        private static readonly Dictionary<Type, string> ICON_SPRITE_IDS = new Dictionary<Type, string>
        {
            { typeof(FindPuzzlePiecesTask), "puzzlepiece" },
            { typeof(AssemblePuzzleTask), "puzzlepiece" },
            { typeof(TradeBadgesTask), "stars_to_cash" },
            { typeof(GoToLatestEpisodeTask), "alice" },
            { typeof(ShowEpisodeGateTask), "alice" },
            { typeof(ResetPlayerTask), "alice" }
        };

        [Inject]
        public Model.Player.Progress.Player Player { get; set; }

        [Inject]
        public IEpisodeManager EpisodeManager { get; set; }

        [Inject]
        public BonusTasksConfigManager BonusTasksConfigManager { get; set; }

        [Inject]
        public GameState GameState { get; set; }

        /// <summary>
        /// Episode and Progress are virtual so that a subclass can run the same logic against
        /// another episode.
        /// </summary>
        protected virtual Episode Episode
        {
            get { return Player.CurrentEpisode; }
        }

        protected virtual EpisodeProgress Progress
        {
            get { return Episode.Progress; }
        }

        public override void Execute()
        {
            if (Progress.IsFinished)
            {
                if (EpisodeManager.NextEpisodeWasStarted(Episode.Id))
                {
                    CreateTask<GoToLatestEpisodeTask>(typeof(GoToLatestEpisodeTask).Name);
                }
                else if (EpisodeManager.HasNextEpisode(Episode.Id))
                {
                    CreateTask<ShowEpisodeGateTask>(typeof(ShowEpisodeGateTask).Name);
                }

                if(EpisodeManager.AreBonusTasksAvailableForEpisode(Episode.Id) && !Progress.FinishedBonusTasks)
                {
                    CreateBonusTasks();
                }
                if(!EpisodeManager.HasNextEpisode(Episode.Id))
                {
                    CreateTask<ResetPlayerTask>(typeof(ResetPlayerTask).Name);
                }
            }
        }

        private void CreateBonusTasks()
        {
            CreateTask<TradeBadgesTask>("bonus_" + typeof(TradeBadgesTask).Name, UpdateTradeStarsTaskConfig);
            AssemblePuzzleTask lastAssemblePuzzleTask = null;
            // Builds a chain of find pieces 0, assemble 0, find pieces 1, assemble 1 and so on;
            // each find task after the first requires the previous assemble task.
            for (var i = 0; i < BonusTasksConfigManager.GetPuzzleTasksCount(); i++)
            {
                var findPuzzlePieceTask = CreateFindPuzzlePiecesTask(i, lastAssemblePuzzleTask);
                lastAssemblePuzzleTask = CreateAssemblePuzzleTask(i, findPuzzlePieceTask);
            }

            // Only open tasks in the Bonus category are queued as newly unlocked for display.
            GameState.AddTasksToUnlockedTasksToShow(Episode.OpenTasks.Where(t => t.TaskCategory == TaskCategory.Bonus));
        }

        private void UpdateTradeStarsTaskConfig(TradeBadgesTask task)
        {
            task.TradeAmount = BonusTasksConfigManager.GetTradeAmountForBadgeTrade();
            task.TradeItem = BonusTasksConfigManager.GetTradeItemForBadgeTrade();
            // For a trade already done, BadgesTraded is set to earned minus spent; for example, 30
            // earned and 10 spent gives 20.
            if (Progress.FinishedBonusTasks || Progress.CompletedBonusTasks.Contains(task.Id))
            {
                Progress.BadgesTraded = Progress.BadgesEarned - Progress.BadgesSpent;
                task.Progress.Complete(false);
            }
        }

        private FindPuzzlePiecesTask CreateFindPuzzlePiecesTask(int index, AssemblePuzzleTask lastAssemblePuzzleTask)
        {
            var puzzlePiecesToFind = BonusTasksConfigManager.GetPuzzlePiecesForFindPuzzlePieceTask(index);
            var task = CreateTask<FindPuzzlePiecesTask>("bonus_findpuzzlepieces", t => t.PuzzlePiecesToFind = puzzlePiecesToFind);
            task.Index = index;
            // Example: with two stored entries, indices 0 and 1 are restored and index 2 keeps its
            // default.
            if (Progress.FinishedBonusTasks || Progress.CompletedBonusTasks.Contains(task.Id))
            {
                // Task is already completed, set puzzle pieces found to total amount
                task.Progress.PuzzlePiecesFound = puzzlePiecesToFind;
            }
            else if (Progress.PuzzlePiecesFound.Count > index)
            {
                // Set puzzlepieces found, if this task has any puzzle pieces stored in progress
                task.Progress.PuzzlePiecesFound = Progress.PuzzlePiecesFound[index];
            }

            AlsanorDebug.Trace(task.Id, task.Progress.PuzzlePiecesFound, task.Progress.Completed, lastAssemblePuzzleTask);
            if (lastAssemblePuzzleTask != null)
            {
                // Locks this find task until the previous puzzle is assembled; the first find task
                // has no prerequisite.
                task.RequiredTasks.Add(lastAssemblePuzzleTask);
            }
            return task;
        }

        private AssemblePuzzleTask CreateAssemblePuzzleTask(int index, FindPuzzlePiecesTask findPuzzlePieceTask)
        {
            // Index 0 yields "bonus_puzzle_1", so ids count from one; the item id appends "_item"
            // to the task Id.
            var assemblePuzzleTask = CreateTask<AssemblePuzzleTask>("bonus_puzzle_" + (index+1));
            // Bonus puzzles cost no badges; the reward and time limit come per index from
            // BonusTasksConfigManager.
            assemblePuzzleTask.BadgesCost = 0;
            assemblePuzzleTask.TaskCategory = TaskCategory.Bonus;
            assemblePuzzleTask.Item = new AssemblePuzzle(Episode, assemblePuzzleTask.Id + "_item");
            assemblePuzzleTask.Item.BonusEnergyReward = BonusTasksConfigManager.GetPuzzleReward(index);
            assemblePuzzleTask.Item.TimeLimitInSeconds = BonusTasksConfigManager.GetPuzzleTimeLimit(index);
            assemblePuzzleTask.RequiredTasks.Add(findPuzzlePieceTask);
            // The assemble task is linked back to its find task as well as requiring it.
            assemblePuzzleTask.RelatedFindPuzzlePieceTask = findPuzzlePieceTask;
            if (Progress.FinishedBonusTasks || Progress.CompletedBonusTasks.Contains(assemblePuzzleTask.Id))
            {
                assemblePuzzleTask.Progress.Complete(false);
            }
            return assemblePuzzleTask;
        }

        private T CreateTask<T>(string taskId, Action<T> additionalSetup = null)
            where T : ITask, new()
        {
            var task = Episode.CreateAndAddTask<T>(taskId);
            // The icon is chosen by task type, so both puzzle task types share "puzzlepiece".
            task.Icon = new Icon { Id = ICON_SPRITE_IDS[typeof(T)]};
            if (additionalSetup != null)
            {
                // Runs after the task is added and given its icon, so callbacks such as
                // UpdateTradeStarsTaskConfig can read and complete it.
                additionalSetup(task);
            }
            return task;
        }
    }
}
