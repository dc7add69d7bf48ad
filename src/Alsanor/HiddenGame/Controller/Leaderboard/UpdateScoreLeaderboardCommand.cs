/*
 * Reports the player's total scenes played as the score of the scenes-played leaderboard through
 * SocialHelper.
 */
using Alsanor.HiddenGame.Controller.Achievement;
using Alsanor.HiddenGame.Model.Player.Progress;
using strange.extensions.command.impl;

namespace Alsanor.HiddenGame.Controller.Leaderboard
{
public class UpdateScoreLeaderboardCommand : Command
{
	public UpdateScoreLeaderboardCommand ()
	{
	}

	[Inject]
	public Player Player { get; set; }
	
	public override void Execute ()
	{
        // Read into a long, the type this ReportScore call takes.
        long scenesPlayed = Player.TotalScenesPlayed;

        SocialHelper.ReportScore (AchievementConstants.leaderboard_scenes_played, scenesPlayed);
    }
}
}//namespace Alsanor.HiddenGame.Controller.Leaderboard
