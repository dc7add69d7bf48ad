/*
 * Dispatches MainMenuMediatorResetSignal without arguments and finishes. The reset itself happens
 * in whatever listens to that signal.
 */
using Alsanor.HiddenGame.Constants;
using Alsanor.HiddenGame.Model.Player;

namespace Alsanor.HiddenGame.Controller.MainMenu
{
	public class TriggerMainMenuMediatorResetCommand : strange.extensions.command.impl.Command
	{
		[Inject]
		public MainMenuMediatorResetSignal MainMenuMediatorResetSignal { get; set; }

		public override void Execute()
		{
			this.MainMenuMediatorResetSignal.Dispatch();
		}
	}
}
