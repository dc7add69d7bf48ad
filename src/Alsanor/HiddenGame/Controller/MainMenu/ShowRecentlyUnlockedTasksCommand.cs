/*
 * Main-menu step that shows newly unlocked tasks in the journal when GameState has any queued, and
 * clears that queue once the step completes.
 */
using Alsanor.HiddenGame.Model.Player;
using Alsanor.HiddenGame.Model.Player.Setting;

namespace Alsanor.HiddenGame.Controller.MainMenu
{
public class ShowRecentlyUnlockedTasksCommand : BaseMainMenuAnimationCommand
{
	public ShowRecentlyUnlockedTasksCommand ()
	{
	}

	#region Signals

	[Inject]
	public ShowNewTasksInJournalSignal ShowNewTasksInJournalSignal { set; get;}

	#endregion

	protected override bool ShouldPlayAnimation ()
	{
		return !GameState.UnlockedTasksToShow.IsNullOrEmptyEnumerable ();
	}

	protected override void PerformAnimation ()
	{
		ShowNewTasksInJournalSignal.Dispatch ();
	}

	protected override void OnAnimationCompleted ()
	{
		// Cleared only on completion; a pause leaves the tasks queued for a later run.
		GameState.ClearUnlockedTasksToShow ();
	}

}
}
