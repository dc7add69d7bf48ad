/*
 * Runs the shared puzzle task flow from DoBasePuzzleTaskCommand, with AssemblePuzzleScene as the
 * view to load.
 */
using strange.extensions.command.impl;

using Alsanor.HiddenGame.Service.Configuration;

using Alsanor.HiddenGame.Model.UI;

namespace Alsanor.HiddenGame.Controller.Task
{
	public class DoAssemblePuzzleTaskCommand : DoBasePuzzleTaskCommand
	{
		public DoAssemblePuzzleTaskCommand()
		{
		}

		protected override MainView MainView {
			get {
				return MainView.AssemblePuzzleScene;
			}
		}
	}
}
