/*
 * Fails when the main menu animations have already been shown and otherwise finishes normally.
 * Inside a command sequence, the failure stops the commands that follow. The file also declares an
 * empty signal type with a matching name.
 */
using Alsanor.HiddenGame.Model.Player.Setting;
using Alsanor.HiddenGame.Constants;
using Alsanor.HiddenGame.Model.Player.Progress;
using Alsanor.HiddenGame.Controller.Challenges;
using Alsanor.HiddenGame.Model.Player;

namespace Alsanor.HiddenGame.Controller.MainMenu
{
	public class CheckAndResumeConcludingTaskSequenceCommand : strange.extensions.command.impl.Command
	{
		#region Injection

		[Inject]
		public GameState GameState { get; set; }

		#endregion

		public override void Execute()
		{
			if (GameState.MainMenuAnimationsShown) {
				Fail();
			}
		}

	}
}

namespace Alsanor.HiddenGame.Controller
{
	public class CheckAndResumeConcludingTaskSequenceSignal : strange.extensions.signal.impl.Signal
	{
	}
}
