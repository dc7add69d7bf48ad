/*
 * Resets the animation-state variables that GameState keeps for the main-menu animations.
 */
using Alsanor.HiddenGame.Model.Player;
using strange.extensions.command.impl;

namespace Alsanor.HiddenGame.Controller.MainMenu
{
public class ClearGameStateOfAnimationStateCommand : Command
{
	public ClearGameStateOfAnimationStateCommand ()
	{
	}

	#region Variables

	[Inject]
	public GameState GameState { get; set; }

	#endregion

	public override void Execute ()
	{
		GameState.ClearAnimationStateVariables ();
	}
}
}
