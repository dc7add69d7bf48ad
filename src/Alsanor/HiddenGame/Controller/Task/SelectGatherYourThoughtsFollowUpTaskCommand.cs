/*
 * After one task is chosen from a set of options, completes the other options that stand on their
 * own.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Alsanor.HiddenGame.Controller.GameFlow;
using Alsanor.HiddenGame.Model.Player.Setting;
using Alsanor.HiddenGame.Model.UI;

namespace Alsanor.HiddenGame.Controller.Task
{

    public class SelectGatherYourThoughtsFollowUpTaskCommand : strange.extensions.command.impl.Command
    {
        [Inject]
        public IEnumerable<ITask> PossibleTasks { get; set; }

        [Inject]
        public ITask SelectedTask { get; set; }

        public override void Execute()
        {
            foreach (ITask task in PossibleTasks)
            {
                // Tasks that require another option are skipped. If B requires A and neither is
                // selected, A is completed but B is not, because B's requirements intersect the
                // set.
                if (task != SelectedTask && task.RequiredTasks.Intersect(PossibleTasks).Count() == 0)
                {
                    task.Progress.Complete(true);
                }
            }
        }
    }
}
