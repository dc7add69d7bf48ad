/*
 * Sound names split into three static classes: short jingles, effects, and music loops or tracks.
 * In every constant across all three classes, the value is the constant's own name in lower case,
 * so a new entry should follow that rule. Because they are const, the strings are copied into
 * calling code at compile time.
 */
namespace Alsanor.HiddenGame.Constants {
    /// <summary>
    /// Jingle names are all prefixed "jingle_", and each JINGLE_ constant keeps that word in its
    /// name as well.
    /// </summary>
    public static class Jingle {
		public const string JINGLE_COMPLETE_TASK = "jingle_complete_task";
		public const string JINGLE_GENERIC_PUZZLE_VICTORY = "jingle_generic_puzzle_victory";
		public const string JINGLE_INVESTIGATE = "jingle_investigate";
		public const string JINGLE_ITEM_FOUND = "jingle_item_found";
		public const string JINGLE_SCORE_SCREEN_HIGHSCORE = "jingle_score_screen_highscore";
		public const string JINGLE_SCORE_SCREEN_REGULAR = "jingle_score_screen_regular";
		public const string JINGLE_START_TASK = "jingle_start_task";
		public const string JINGLE_SUCCESSFULLY_PURCHASE_PREMIUM_CURRENCY = "jingle_successfully_purchase_premium_currency";
		public const string JINGLE_TASK_SUCCESSFULLY_FINISHED_POPUP = "jingle_task_successfully_finished_popup";
    }

    /// <summary>
    /// Effect names include numbered sets, ROTATE_1 to ROTATE_3 and TAP_CRESC_1 to TAP_CRESC_4,
    /// whose values differ only in the final digit. Code can therefore pick one by building the
    /// string from a number.
    /// </summary>
    public static class SFX {
		public const string BOOST = "boost";
		public const string CAMERA = "camera";
		public const string CASH  = "cash";
		public const string CHAR_ENTER  = "char_enter";
		public const string CHAR_LEAVE  = "char_leave";
		public const string CLUE_REMOVE  = "clue_remove";
		public const string CLUE_SHOW  = "clue_show";
		public const string CONTINUE  = "continue";
		public const string JOURNAL_IN  = "journal_in";
		public const string JOURNAL_OUT  = "journal_out";
		public const string REG_HINT  = "reg_hint";
		public const string ROTATE_1  = "rotate_1";
		public const string ROTATE_2  = "rotate_2";
		public const string ROTATE_3  = "rotate_3";
		public const string SCORE_UP  = "score_up";
		public const string START_SCENE  = "start_scene";
		public const string SUPER_HINT  = "super_hint";
		public const string SWAP_CORR  = "swap_corr";
		public const string SWAP_INCORR  = "swap_incorr";
		public const string SWAP_SEL  = "swap_sel";
		public const string TAP_BASIC  = "tap_basic";
		public const string TAP_CLOSE  = "tap_close";
		public const string TAP_CRESC_1  = "tap_cresc_1";
		public const string TAP_CRESC_2  = "tap_cresc_2";
		public const string TAP_CRESC_3  = "tap_cresc_3";
		public const string TAP_CRESC_4  = "tap_cresc_4";
		public const string TAP_INCORR  = "tap_incorr";
		public const string TAP_OPEN  = "tap_open";
    }
    /// <summary>
    /// Music names cover loops, level tracks, map tracks and puzzle tracks. The level entries keep
    /// their digits and letters in the value, for example LEVEL_0_A_THEATRE is "level_0_a_theatre".
    /// </summary>
    public static class HiddenMusic {
		public const string DARK_LOOP = "dark_loop";
		public const string DAY_CRIME_SCENE_LOOP ="day_crime_scene_loop";
		public const string DRAMATICAL_LOOP = "dramatical_loop";
		public const string INVESTIGATING = "investigating";
		public const string LEVEL_0_A_THEATRE = "level_0_a_theatre";
		public const string LEVEL_0_B_DROWNING = "level_0_b_drowning";
		public const string LEVEL_1_8_STREETS = "level_1_8_streets";
		public const string MAP_A = "map_a";
		public const string MAP_B = "map_b";
		public const string MELODIC_LOOP = "melodic_loop";
		public const string NIGHT_CRIME_SCENE_LOOP = "night_crime_scene_loop";
		public const string PUZZLE_ACTION = "puzzle_action";
		public const string PUZZLE_CALM = "puzzle_calm";
		public const string PUZZLE_STANDARD = "puzzle_standard";
		public const string SINISTER_LOOP = "sinister_loop";
	}

}
