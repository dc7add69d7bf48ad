/*
 * Holds game-wide tuning numbers, fixed ids, and the regular expressions for episode, task and
 * scene ids, with small checks built on them. The regex strings are composed from each other
 * through named groups. The _SINGLE forms anchor a pattern to the whole string, while the plain
 * forms also find ids inside longer text.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;

namespace Alsanor.HiddenGame.Constants
{
	public static class GameConstants
	{
		#region in-game currency

		/// <summary>
		/// One energy unit every 120 seconds, which is 30 per hour.
		/// </summary>
		public const int RECHARGE_ENERGY_TIME_IN_SECONDS = 120;
		public const int RECHARGE_ENERGY_AMOUNT = 1;

		public const int DEFAULT_REGULAR_HINT_CHARGES = 10;
		public const int DEFAULT_SUPER_HINT_CHARGES = 3;

		public const int DEFAULT_PLAYER_ENERGY = 75;
		public const int DEFAULT_PLAYER_CASH = 15;

		#endregion

		public const int BLOCK_NOTIFICATIONS_REQUEST_TIME_IN_DAYS = 7;
		public const int MIN_TIMER_LENGTH_FOR_NOTIFACTIONS_REQUEST_IN_MINUTES = 60;
		public const int MAX_NOTIFICATIONS_REQUESTS = 3;

		public const int GAME_FINALE_TEASER_EPISODES_COUNT = 3;

		public const string EPISODE_TASK_ID_NEEDED_FOR_FIRST_NOTIFICATIONS_REQUEST = "oberon_part2.find_vines";

		public const string DEBUG_PASSWORD = "25423";

		public const int PRERELEASE_TIME_ON_STAGING_IN_DAYS = 14;

		public const int MINIMUM_SESSIONS_TO_DAILY_REWARD = 3;
		public const int DAILY_REWARDS_CYCLE = 7;

		public const int DEFAULT_TASK_POINTS = 1;
		public const int DEFAULT_BADGES_COST = 1;
		public const float DEFAULT_TIME_COST = 2f;
		public const int DAILY_REWARDS_MIN_NUM_SESSIONS = 3;

		public const int UNLOCK_EPISODE_COST = 300;
		/// <summary>
		/// 72 hours, i.e. three days.
		/// </summary>
		public static readonly TimeSpan UNLOCK_EPISODE_TIME = new TimeSpan(72, 0, 0); // hours - minutes - seconds

		public const int EPISODE_TOTAL_CHALLENGES = 3;

		public const char SEPARATOR = '.';
		public static readonly string[] BUNDLED_EPISODES = {"oberon_part1"};
		/// <summary>
		/// BUNDLED_EPISODES is declared above, so it is already filled here; this holds
		/// "oberon_part1".
		/// </summary>
		public static readonly string FIRST_EPISODE = BUNDLED_EPISODES[0];
		public const int SCENES_PER_EPISODE = 5;

		#region RegexString

		/// <summary>
		/// Matches e.g. "oberon_part1.scene3", giving episodeId oberon_part1 and sceneId scene3.
		/// </summary>
		public const string REGEX_EPISODE_SCENE_ID =
			"(?<" + REGEX_EPISODE_ID_GROUP_NAME + ">[a-z0-9_]*)\\." + REGEX_SCENE_ID;

		public const string REGEX_EPISODE_TASK_ID =
			"(?<" + REGEX_EPISODE_ID_GROUP_NAME + ">[a-z0-9_]*)\\." + REGEX_TASK_ID;

		/// <summary>
		/// The * allows zero characters, so IsEpisodeId("") is true. Only lower-case letters,
		/// digits and underscores match.
		/// </summary>
		public const string REGEX_EPISODE_ID = "(?<" + REGEX_EPISODE_ID_GROUP_NAME + ">[a-z0-9_]*)";
		public const string REGEX_EPISODE_ID_SINGLE = "^" + REGEX_EPISODE_ID + "$";
		public const string REGEX_EPISODE_ID_GROUP_NAME = "episodeId";

		public const string REGEX_TASK_ID = "(?<" + REGEX_TASK_ID_GROUP_NAME + ">[a-z0-9_]*)";
		public const string REGEX_TASK_ID_SINGLE = "^" + REGEX_TASK_ID + "$";
		public const string REGEX_TASK_ID_GROUP_NAME = "taskId";

		/// <summary>
		/// Accepts scene1 to scene5. The digit range is written here separately from
		/// SCENES_PER_EPISODE, so changing one does not change the other.
		/// </summary>
		public const string REGEX_SCENE_ID = "(?<" + REGEX_SCENE_ID_GROUP_NAME + ">scene[1-5]{1})";
		public const string REGEX_SCENE_ID_GROUP_NAME = "sceneId";
		public const string REGEX_SCENE_ID_SINGLE = "^" + REGEX_SCENE_ID + "$";
		public const string REGEX_SCENE_ID_EXPLANATION = "e.g: scene1";

		#endregion

		public const int MIN_LOCK_PINS = 4;
		public const int MAX_LOCK_PINS = 6;

		#region Tutorial

		public const string TUTORIAL_HOITEM_ID_FIRST = "koala";

		public const string TUTORIAL_HOITEM_ID_SECOND = "redrose";

		public const int TUTORIAL_FREE_GATE_EPISODE_INDEX = 1;

		public const int TUTORIAL_FREE_GATE_MINIMUM_COST = 0;

		#endregion

		public const int DEFAULT_SORTING_LAYER = 0;
		public const int BACKGROUND_SORTING_LAYER = 1;
		public const int DIALOGUE_SORTING_LAYER = 2;


		private static readonly string[] MAIN_CHARACTERS = {"alice", "ben", "pete", "vincent"};

		/// <summary>
		/// An exact, case-sensitive comparison against the four ids; a null id matches none of
		/// them.
		/// </summary>
		public static bool IsMainCharacter(string speakerId)
		{
			return Array.Exists(MAIN_CHARACTERS, element => element == speakerId);
		}

		public static bool IsFirstEpisode(string episodeId)
		{
			return FIRST_EPISODE == episodeId;
		}

		public static bool IsBundledEpisode(string potentialEpisodeId)
		{
			return Array.Exists(BUNDLED_EPISODES, element => element == potentialEpisodeId);
		}

		public static bool IsEpisodeId(string potentialEpisodeId)
		{
			return Regex.IsMatch(potentialEpisodeId, REGEX_EPISODE_ID_SINGLE);
		}

		/// <summary>
		/// The pattern is unanchored, so it returns the first match from the earliest position:
		/// "oberon_part1.scene1" gives "oberon_part1". Text starting with an upper-case letter
		/// gives an empty string, because the empty match at position 0 wins.
		/// </summary>
		public static string GetEpisodeId(string longName)
		{
			var match = Regex.Match(longName, REGEX_EPISODE_ID);
			return match.Groups[REGEX_EPISODE_ID_GROUP_NAME].Value;
		}

		public static bool IsSceneId(string potentialSceneId)
		{
			return Regex.IsMatch(potentialSceneId, REGEX_SCENE_ID_SINGLE);
		}

		/// <summary>
		/// Builds a new list on every read, 1 to 9 followed by 0, so callers can change their copy
		/// without affecting others.
		/// </summary>
		public static List<int> AVAILABLE_SEQUENCE_INPUTS
		{
			get { return new List<int> {1, 2, 3, 4, 5, 6, 7, 8, 9, 0}; }
		}
	}
}
