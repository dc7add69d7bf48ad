using strange.extensions.command.impl;

namespace Alsanor.HiddenGame.Controller.Achievement
{
	/// <summary>
	/// Unlocks the puzzle achievement when a puzzle is finished.
	/// </summary>
	public class FinishPuzzleAchievementCommand : Command
	{
		public override void Execute()
		{
			SocialHelper.ReportProgress(AchievementConstants.achievement_puzzle_solved, 100.0);
		}
	}
}
