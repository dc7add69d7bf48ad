/*
 * Runs the shared puzzle task flow from DoBasePuzzleTaskCommand, with FingerprintsPuzzleScene as
 * the view to load.
 */
using strange.extensions.command.impl;

using Alsanor.HiddenGame.Service.Configuration;

using Alsanor.HiddenGame.Model.UI;

namespace Alsanor.HiddenGame.Controller.Task
{
	public class DoFingerprintsPuzzleTaskCommand : DoBasePuzzleTaskCommand
	{
		public DoFingerprintsPuzzleTaskCommand()
		{
		}

		protected override MainView MainView {
			get {
				return MainView.FingerprintsPuzzleScene;
			}
		}
	}
}
