/*
 * Stops the post-gameplay animation sequence once its animations have been shown, by failing.
 * EnableMainMenuInputCommand sets that flag.
 */
using Alsanor.HiddenGame.Model.Player;
using strange.extensions.command.impl;

namespace Alsanor.HiddenGame.Controller.MainMenu
{
public class CheckAndResumePostGameplayAnimationSequenceCommand : Command
{
	public CheckAndResumePostGameplayAnimationSequenceCommand ()
	{
	}

	#region Properties

	[Inject]
	public GameState GameState { get; set; }

	#endregion

	public override void Execute ()
	{
		// When the flag is false the command simply completes and the following commands run.
		if (GameState.MainMenuAnimationsShown) {
			Fail ();
		}
	}
}
}
