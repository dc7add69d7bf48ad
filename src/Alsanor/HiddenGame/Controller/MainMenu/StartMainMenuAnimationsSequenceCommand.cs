/*
 * Marks the main-menu animations as not yet shown in GameState, then dispatches DisableInputSignal
 * with true.
 */
using Alsanor.HiddenGame.Model.Player;
using strange.extensions.command.impl;

namespace Alsanor.HiddenGame.Controller.MainMenu 
{
	public class StartMainMenuAnimationsSequenceCommand : Command 
	{
		[Inject]
		public DisableInputSignal DisableInputSignal { get; set; }

		[Inject]
		public GameState GameState { get; set; }

		public override void Execute ()
		{
			GameState.MainMenuAnimationsShown = false;
			DisableInputSignal.Dispatch (true);
		}
	}
}
