/*
 * Main-menu step that animates mastery progress on a scene button after a round that raised
 * mastery. Completion drops the stored round model.
 */
using Alsanor.HiddenGame.Model.Player;

namespace Alsanor.HiddenGame.Controller.MainMenu
{
public class ShowSceneProgressCommand : BaseMainMenuAnimationCommand
{
	public ShowSceneProgressCommand ()
	{
	}

	#region Signals

	[Inject]
	public ShowSceneProgressAtSceneButtonSignal ShowSceneProgressAtSceneButtonSignal { set; get;}

	#endregion

	protected override bool ShouldPlayAnimation ()
	{
        // False after a quit, because HOPlayGameCommand sets GameState.HOGameModel to null when
        // the player quits.
        return GameState.HOGameModel != null && GameState.HOGameModel.MasteryProgressIncreased;
	}

	protected override void PerformAnimation ()
	{
        ShowSceneProgressAtSceneButtonSignal.Dispatch (GameState.HOGameModel);
	}

	protected override void OnAnimationCompleted ()
	{
        // Clearing the model also means this step does not repeat for the same round.
        GameState.HOGameModel = null;
	}
}
}
