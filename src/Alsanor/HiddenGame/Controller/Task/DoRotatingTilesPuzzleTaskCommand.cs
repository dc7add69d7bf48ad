/*
 * Runs the DoBasePuzzleTaskCommand flow, loading RotatingTilesPuzzleScene as its view.
 */
using Alsanor.HiddenGame.Model.UI;

namespace Alsanor.HiddenGame.Controller.Task
{
	public class DoRotatingTilesPuzzleTaskCommand : DoBasePuzzleTaskCommand
	{
		public DoRotatingTilesPuzzleTaskCommand()
		{
		}

		protected override MainView MainView {
			get {
				return MainView.RotatingTilesPuzzleScene;
			}
		}
	}
}
