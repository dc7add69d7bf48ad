using Alsanor.HiddenGame.Model.Player.Setting;
using System;
using Alsanor.HiddenGame.Model.Player.Progress;
using Alsanor.HiddenGame.Model.Player;
using System.Linq;

namespace Alsanor.HiddenGame.Controller.HiddenDebug
{
    /// <summary>
    /// Debug command that toggles a task of the current episode. A completed task is reset,
    /// together with every completed task that depends on it, with rewards, scene accesses and
    /// badges spent reversed. A task that is not completed gets all its unmet prerequisites
    /// completed depth-first, granting their rewards and accesses. Timed tasks also make sure the
    /// player has enough cash to skip. Each step may dispatch mastery, and the episode progress is
    /// saved at the end.
    /// </summary>
    public class DebugUnlockTaskCommand : strange.extensions.command.impl.Command
    {
        [Inject]
        public string TaskId { get; set; }

        [Inject]
        public Model.Player.Progress.Player Player { get; set; }

        //Signals
        [Inject]
        public SaveEpisodeProgressSignal SaveEpisodeProgressSignal { get; set; }

        [Inject]
        public GrantRewardsSignal GrantRewardsSignal { get; set; }

        [Inject]
        public GrantSceneAccessesSignal GrantSceneAccessesSignal { get; set; }

        [Inject]
        public Service.Configuration.TimerPriceConfigManager TimerPriceConfigManager { get; set; }

        [Inject]
        public AddMasteryToSceneProgressSignal AddMasteryToSceneProgressSignal { get; set; }

        [Inject]
        public ILoaderService LoaderService { get; set; }

        public override void Execute () 
        {
            Episode episode = Player.CurrentEpisode;

            // The task is searched only in the current episode.
            ITask task = episode.Tasks.Find(t => t.Id == TaskId);

            // DateTime.MinValue clears the episode's finished date after the toggle.
            episode.Progress.DateFinished = DateTime.MinValue;


            if (task is ITimedTask)
            {
                ITimedTask timedTask = (ITimedTask) task;

                // This only raises cash and never lowers it; for example, cash 20 with a skip
                // price 50 becomes 50.
                Player.Cash = Math.Max(Player.Cash, TimerPriceConfigManager.GetSkipPrice(timedTask));
            }


            if (task.Progress.Completed)
            {
                RecursiveResetTasks(task);
            }
            else
            {
                // Only the prerequisites are completed; the task itself stays open for the player.
                RecursiveCompleteRequiredTasks(task);
            }

            AddMasteryToSceneProgressIfNeededForTask(task);
            SaveEpisodeProgressSignal.Dispatch(Player.CurrentEpisode.Progress);
        }

        private void RecursiveCompleteRequiredTasks(ITask task)
        {
            foreach (ITask requiredTask in task.RequiredTasks)
            {
                if (!requiredTask.Progress.Completed)
                {
                    // Recursing first completes deeper prerequisites before this one, which keeps
                    // dependency order.
                    RecursiveCompleteRequiredTasks(requiredTask);

                    requiredTask.Progress.Complete(true);
						
                    HandleSceenDiscovery(requiredTask.Item as Scene);

                    // Mastery is checked before BadgesSpent grows, so it uses the badge count
                    // before this task's cost.
                    AddMasteryToSceneProgressIfNeededForTask(requiredTask);

                    Player.CurrentEpisode.Progress.BadgesSpent += requiredTask.BadgesCost;

                    GrantRewardsSignal.Dispatch(requiredTask.Rewards, false);
                    GrantSceneAccessesSignal.Dispatch(requiredTask.SceneAccesses);
                }
            }
        }

        private void AddMasteryToSceneProgressIfNeededForTask(ITask reqTask) {
            // Example: BadgesCost 5 with BadgesToUse 3 dispatches 2 mastery; a value of zero or
            // less dispatches nothing.
            int masteryToAdd = reqTask.BadgesCost - reqTask.Episode.Progress.BadgesToUse;
            if (masteryToAdd > 0) {
                AddMasteryToSceneProgressSignal.Dispatch (reqTask.Episode.Id, masteryToAdd);
            }
        }

        private void HandleSceenDiscovery(Scene scene)
        {
            if (scene != null)
            {
                scene.Progress.Discovered = true;
                LoaderService.LoadSceneBackground(scene, null);
            }
        }

        private void RecursiveResetTasks(ITask task)
        {
            if (task.Progress.Completed)
            {
                // Each reward is re-granted with its value negated, so a cash reward of 100 takes
                // 100 away.
                GrantRewardsSignal.Dispatch(task.Rewards.ConvertAll(r => new Reward(r.Type, r.Value * -1, true)), false);
                GrantSceneAccessesSignal.Dispatch(task.SceneAccesses.ConvertAll(s => s.Opposite()));

                task.Progress.Reset();

                Player.CurrentEpisode.Progress.BadgesSpent -= task.BadgesCost;

                // Dependent tasks are found by scanning the whole episode. Incomplete dependents
                // fail the check at the top, which ends that branch.
                var relevantTasks = task.Episode.Tasks.Where(t => t.RequiredTasks.Contains(task));

                foreach (var relevantTask in relevantTasks)
                {
                    RecursiveResetTasks(relevantTask);
                }
            }
        }
    }
}
