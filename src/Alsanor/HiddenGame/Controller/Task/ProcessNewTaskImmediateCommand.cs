/*
 * Command that looks for the first open task flagged StartImmediately. If one exists, it fails the
 * current command sequence, logs the task id and dispatches ProcessTaskSignal for it. If none
 * exists, the sequence goes on.
 */
using System.Linq;

using Alsanor.HiddenGame.Model.Player.Progress;
using Alsanor.HiddenGame.Model.Player.Setting;

using strange.extensions.command.impl;

namespace Alsanor.HiddenGame.Controller.Task
{
	public class ProcessNewTaskImmediateCommand : Command
	{
		public ProcessNewTaskImmediateCommand()
		{
		}

		[Inject]
		public Player Player {
			get;
			set;
		}

		[Inject]
		public ProcessTaskSignal ProcessTaskSignal {
			get;
			set;
		}

		public override void Execute()
		{
			var newTask = Player.CurrentEpisode.OpenTasks.FirstOrDefault(t => t.StartImmediately);

			if (newTask != null) {
				Fail();
				AlsanorDebug.Trace("Will start Task immediately: " + newTask.Id);
				ProcessTaskSignal.Dispatch(newTask);
			}
		}
	}
}
