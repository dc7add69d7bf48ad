/*
 * Command that moves the injected GameState's TaskState to the next value by incrementing it.
 */
using Alsanor.HiddenGame.Model.Player;

using strange.extensions.command.impl;

namespace Alsanor.HiddenGame.Controller.Task
{
	public class AdvanceTaskStateCommand : Command
	{
		public AdvanceTaskStateCommand()
		{
		}

		[Inject]
		public GameState GameState {
			get;
			set;
		}

		public override void Execute()
		{
			// This relies on the declaration order of TaskState values.
			GameState.TaskState++;
		}
	}
}
