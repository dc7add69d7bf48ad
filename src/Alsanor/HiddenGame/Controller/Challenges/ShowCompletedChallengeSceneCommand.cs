/*
 * Loads the challenge-completed scene additively through the base load command, but only when
 * ShowScene is true. Here ShowScene is always true, so subclasses override it to make the load
 * conditional.
 */
using Alsanor.HiddenGame.Controller.GameFlow;
using Alsanor.HiddenGame.Model.UI;

namespace Alsanor.HiddenGame.Controller.Challenges
{
	public class ShowCompletedChallengeSceneCommand : LoadAndRetainUntilContextExitedCommand
	{
		protected override MainView MainView { get { return MainView.ChallengeCompletedScene; } }
		protected override bool LoadAdditively { get { return true; } }
		protected virtual bool ShowScene { get { return true; } }

		public override void Execute()
		{
			if (ShowScene) {
				base.Execute();
			}
		}
	}
}
