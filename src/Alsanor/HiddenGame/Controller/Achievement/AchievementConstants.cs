namespace Alsanor.HiddenGame.Controller.Achievement
{
	/// <summary>
	/// Ids of the Google Play Games achievements and leaderboards; the ids come from the game's
	/// Play Console entry and are not part of the sources.
	/// </summary>
	public static class AchievementConstants
	{
		public const string leaderboard_scenes_played = "LEADERBOARD_SCENES_PLAYED_PLACEHOLDER";
		public const string achievement_puzzle_solved = "ACHIEVEMENT_PUZZLE_SOLVED_PLACEHOLDER";
	}
}
