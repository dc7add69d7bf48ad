/*
 * Starts a file-part search through the find-clue base command without playing its jingle. When
 * the current task has no item, the command fails instead and dispatches ShowAllScenesSignal.
 */
using Alsanor.HiddenGame.Model.Player.Setting;
using Alsanor.HiddenGame.Model.Player.Progress;

namespace Alsanor.HiddenGame.Controller.Task
{
	public class TryDoFindFilePartInSceneTaskCommand : TryDoFindClueInSceneTaskCommand
	{
		[Inject]
		public ShowAllScenesSignal ShowAllScenesSignal{ get; set; } 

		protected override bool ShouldPlayJingle { get { return false; } }

		public override void Execute()
		{
			if (Player.CurrentTask.Item == null) {
				Fail(); 
				ShowAllScenesSignal.Dispatch();
			} else {
				base.Execute();
			}
		}
	}
}
