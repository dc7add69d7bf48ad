/*
 * Runs the shared puzzle task flow from DoBasePuzzleTaskCommand, with LockPickPuzzleScene as the
 * view to load.
 */
using strange.extensions.command.impl;

using Alsanor.HiddenGame.Service.Configuration;

using Alsanor.HiddenGame.Model.UI;

namespace Alsanor.HiddenGame.Controller.Task
{
	public class DoLockPickPuzzleTaskCommand : DoBasePuzzleTaskCommand
	{
		public DoLockPickPuzzleTaskCommand()
		{
		}

		protected override MainView MainView {
			get {
				return MainView.LockPickPuzzleScene;
			}
		}
	}
}
