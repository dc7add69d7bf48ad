/*
 * Main-menu step that animates status changes for the scenes queued in
 * GameState.ShowStatusUpdateForScenes. It dispatches them as a single batch and clears the queue
 * once the step completes.
 */
using Alsanor.HiddenGame.Model.Player;

namespace Alsanor.HiddenGame.Controller.MainMenu
{
public class ShowSceneStatusChangeCommand : BaseMainMenuAnimationCommand
{
	public ShowSceneStatusChangeCommand ()
	{
	}

	#region Signals

	[Inject]
	public ShowSceneStatusChangeAtSceneButtonsSignal ShowSceneStatusChangeAtSceneButtonsSignal { set; get;}

	#endregion

	protected override bool ShouldPlayAnimation ()
	{
		return !GameState.ShowStatusUpdateForScenes.IsNullOrEmptyCollection();
	}

	protected override void PerformAnimation ()
	{
        // The whole collection goes in one dispatch rather than one dispatch per scene.
        ShowSceneStatusChangeAtSceneButtonsSignal.Dispatch (GameState.ShowStatusUpdateForScenes);
	}

	protected override void OnAnimationCompleted ()
	{
		GameState.ShowStatusUpdateForScenes.Clear ();
	}
}
}
