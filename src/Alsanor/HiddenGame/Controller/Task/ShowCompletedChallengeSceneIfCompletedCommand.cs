/*
 * Loads the challenge-completed scene only when the player's current task is completed. Otherwise
 * Execute does nothing and the command finishes.
 */
using Alsanor.HiddenGame.Controller.Challenges;

namespace Alsanor.HiddenGame.Controller.Task
{
	public class ShowCompletedChallengeSceneIfCompletedCommand : ShowCompletedChallengeSceneCommand
	{
		[Inject]
		public Alsanor.HiddenGame.Model.Player.Progress.Player Player { get; set; }

		protected override bool ShowScene { get { return Player.CurrentTask.Progress.Completed; } }
	}
}
