/*
 * Decides how a chosen scene is entered. If the scene's episode has an open find-clue task whose
 * item is this scene, the task is processed instead and the normal play path is stopped. Otherwise
 * the base command's play path runs.
 */
using Alsanor.HiddenGame.Controller.GameFlow;
using Alsanor.HiddenGame.Model.Player;
using Alsanor.HiddenGame.Model.Player.Progress;
using Alsanor.HiddenGame.Model.Player.Setting;
using System.Linq;

namespace Alsanor.HiddenGame.Controller.HO
{

public class TryPlayHOSceneCommand : BaseTryPlayHOSceneCommand
{

	public TryPlayHOSceneCommand ()
	{
	}


	[Inject]
	public Scene Scene { get; set; }

	[Inject]
	public ProcessTaskSignal ProcessTaskSignal { get; set; }

	protected override Scene SceneToPlay {
		get {
			return Scene;
		}
	}

	public override void Execute ()
	{

		// Cleared first so no earlier task carries over; with no current task, HOPlayGameCommand
		// always charges the scene's energy cost.
		Player.CurrentTask = null;

		if (!TryDoPlaySceneWithFindClueInSceneTask ())
			base.Execute ();

	}

	bool TryDoPlaySceneWithFindClueInSceneTask ()
	{
		// Takes the first open FindClueInSceneTask whose Item is this scene; none gives null and
		// so false.
		var task = Scene.Episode
			.FindOpenTasks<FindClueInSceneTask> ()
			.Where (t => t.Item == Scene)
			.FirstOrDefault ();

		if (task != null) {
			// Fail stops the rest of the command sequence before the task takes over, and
			// returning true skips base.Execute.
			Fail ();
			ProcessTaskSignal.Dispatch (task);
			return true;
		}

		return false;
	}

}
}// namespace Alsanor.HiddenGame.Controller.HO
