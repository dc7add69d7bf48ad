/*
 * Holds the names, folder layouts and format strings used to locate game data, plus static helpers
 * that fill them in. Most bundle paths start from PLATFORM_DIR_RELATVE, where {0} is the episode
 * id and {1} is the asset format that AssetFormats.GetAssetFormatForEpisode returns for that
 * episode. Later segments reuse {0} and add an item id as {2}. The shared aa_general and
 * aa_bundled folders have their own templates, filled with AssetFormats.LaterFormat or
 * BundledFormat. Each template expects its arguments in a particular order, and the helpers pass
 * them that way.
 */
using System.IO;

namespace Alsanor.HiddenGame.Constants
{
	public static class DataConstants
	{
		#region bucket names

		public const string OLD_PLAYER_FILE_NAME = "player";
		public const string PLAYER_BUCKET_NAME = "playerstate";
		public const string SETTINGS_BUCKET_NAME = "settings";

		#endregion

		#region audio groups

		public const string AUDIO_GROUP_MUSIC = "Music";
		public const string AUDIO_GROUP_SFX = "SFX";
		public const string AUDIO_GROUP_JINGLE = "Jingle";

		public const string RELATIVE_PATH_RESOURCES_AUDIO_MUSIC = "Audio/Music";
		public const string RELATIVE_PATH_RESOURCES_AUDIO_SFX = "Audio/SFX";
		public const string RELATIVE_PATH_RESOURCES_AUDIO_JINGLE = "Audio/Jingle";

		#endregion

		public const string RELATIVE_PATH_BUNDLED_MUSIC = "music";

		public const string JSON_EXTENSION = ".json";
		public const string MP4_EXTENSION = ".mp4";
		public const string MUSIC_EXTENSION = ".mp3";

		public const string ASSETBUNDLE_FILE_EXTENSION = ".unity3d";

		#region Localization

		public const string GOOGLEDRIVE_LOCALIZATION_DIR = "HiddenGame/Story+ArtContent/Localization";

		private const string DIALOGUE_LOCALIZATION_SPREADSHEET_SUFFIX = ".dialogue";
		private const string OBJECTS_LOCALIZATION_SPREADSHEET_SUFFIX = ".objects";
		private const string GENERAL_LOCALIZATION_SPREADSHEET_SUSFFIX = ".general";

		#endregion

		#region General urls

		public const string GOOGLEDRIVE_BALANCING_DIR = "HiddenGame/Balancing+Metrics";

		private const string RESOURCES_DIR = "Assets/Resources/";

		public const string EPISODE_DIR = "Episodes";

		public const string EPISODE_DIR_RELATIVE = "Episodes/{0}/";
		/// <summary>
		/// {0} is the episode id and {1} is the asset format. Every per-episode path below begins
		/// with this prefix, so changing it moves all of them.
		/// </summary>
		public const string PLATFORM_DIR_RELATVE = "Episodes/{0}/{1}/";

		#endregion

		#region EpisodeGeneral

		public const string EPISODE_GENERAL = "aa_general";

		/// <summary>
		/// Only the asset format fills {0}; no episode id goes into this folder.
		/// </summary>
		public const string EPISODE_GENERAL_DIR = "Episodes/" + EPISODE_GENERAL + "/{0}/";

		public const string EPISODE_GENERAL_GLOBALMAP_DIR_NAME = "global_map";
		/// <summary>
		/// Keeps the {0} slot of EPISODE_GENERAL_DIR open, so GLOBALMAPICON_PATH_FORMAT fills it
		/// with the format and adds its own {1}.
		/// </summary>
		public const string EPISODE_GENERAL_GLOBALMAP_DIR = EPISODE_GENERAL_DIR + EPISODE_GENERAL_GLOBALMAP_DIR_NAME;

		#endregion

		#region Episode Bundle

		public const string EPISODE_BUNDLED = "aa_bundled";

		public const string EPISODE_BUNDLED_DIR = "Episodes/" + EPISODE_BUNDLED + "/{0}/";

		#endregion

		public const string EPISODESETTING_FILENAME = "{0}.episode_setting" + JSON_EXTENSION;

		/// <summary>
		/// Expands to "Episodes/{0}/{1}/{0}.episode_setting.json", so the episode id appears twice:
		/// once as a folder and once as the file name.
		/// </summary>
		public const string EPISODESETTING_PATH_FORMAT = PLATFORM_DIR_RELATVE + "{0}" +
		                                                 ".episode_setting" +
		                                                 JSON_EXTENSION;

		/// <summary>
		/// The language id goes in {2}, e.g.
		/// "Episodes/oberon_part1/&lt;format&gt;/localization/localization.en.json".
		/// </summary>
		public const string LOCALIZATION_EPISODE_FORMAT = PLATFORM_DIR_RELATVE +
		                                                  "localization/localization.{2}" + JSON_EXTENSION;

		#region Cutscene

		public const string CUTSCENE_DIR_NAME = "cutscenes";

		/// <summary>
		/// Expands to "Episodes/{0}/{1}/cutscenes/{2}.mp4", with the cutscene id in {2}.
		/// </summary>
		public const string CUTSCENE_PATH_FORMAT = PLATFORM_DIR_RELATVE + CUTSCENE_DIR_NAME
		                                           + "/{2}" + MP4_EXTENSION;

		/// <summary>
		/// Same slots as the cutscene path, but under the music folder with the .mp3 extension.
		/// </summary>
		public const string AUDIO_PATH_FORMAT = PLATFORM_DIR_RELATVE + RELATIVE_PATH_BUNDLED_MUSIC +
		                                        "/{2}" + MUSIC_EXTENSION;

		/// <summary>
		/// GetTrailerId fills this, e.g. "oberon_part1.trailer"; the result fits the {2} slot of
		/// CUTSCENE_PATH_FORMAT.
		/// </summary>
		public const string TRAILER_CUTSCENE_ID = "{0}" + ".trailer";

		#endregion

		#region Episode data

		/// <summary>
		/// Has no {1}, so string.Format ignores the asset format that GetEpisodeDataIdentifier
		/// passes.
		/// </summary>
		public const string EPISODEDATA_FILENAME = "{0}.episode_data";

		/// <summary>
		/// The same name as EPISODEDATA_FILENAME plus the bundle extension, placed inside the
		/// episode's format folder.
		/// </summary>
		public const string EPISODEDATA_PATH_FORMAT = PLATFORM_DIR_RELATVE + "{0}" + ".episode_data" +
		                                              ASSETBUNDLE_FILE_EXTENSION;

		#endregion

		#region global map icon

		/// <summary>
		/// Here {0} is the asset format and {1} is the episode id, the reverse of the per-episode
		/// templates. It expands to
		/// "Episodes/aa_general/{0}/global_map/{1}.global_map_icon.unity3d".
		/// </summary>
		public const string GLOBALMAPICON_PATH_FORMAT = EPISODE_GENERAL_GLOBALMAP_DIR + "/{1}" +
		                                                ".global_map_icon" + ASSETBUNDLE_FILE_EXTENSION;

		#endregion

		#region Scenes

		/// <summary>
		/// {0} is the bundled asset format and {1} is the character id. The file name always starts
		/// with aa_bundled, whatever the character.
		/// </summary>
		public const string MAIN_CHARACTERS_PATH = EPISODE_BUNDLED_DIR + "characters/" + "aa_bundled" +
		                                           ".character.{1}" + ASSETBUNDLE_FILE_EXTENSION;

		public const string SCENE_DIR_NAME = "scenes";

		/// <summary>
		/// Expands to "Episodes/{0}/{1}/scenes/{0}.{2}.scene_object.unity3d", with the scene id in
		/// {2}. SCENEBACKGROUND_PATH_FORMAT differs only in its suffix.
		/// </summary>
		public const string SCENEDATA_PATH_FORMAT = PLATFORM_DIR_RELATVE + SCENE_DIR_NAME + "/{0}" + ".{2}" +
		                                            ".scene_object" + ASSETBUNDLE_FILE_EXTENSION;

		public const string SCENEBACKGROUND_PATH_FORMAT = PLATFORM_DIR_RELATVE + SCENE_DIR_NAME + "/{0}" + ".{2}" +
		                                                  ".scene_background" + ASSETBUNDLE_FILE_EXTENSION;

		#endregion

		#region Puzzle data

		public const string PUZZLE_DIR_NAME = "puzzles";

		/// <summary>
		/// IsBonusPuzzle builds its prefix from this, so it must stay equal to the ".puzzle_data."
		/// segment written out in PUZZLEDATA_PATH_FORMAT.
		/// </summary>
		private const string PUZZLE_DATA = "puzzle_data";

		/// <summary>
		/// Expands to "Episodes/{0}/{1}/puzzles/{0}.puzzle_data.{2}.unity3d", with the puzzle id in
		/// {2}.
		/// </summary>
		public const string PUZZLEDATA_PATH_FORMAT = PLATFORM_DIR_RELATVE + PUZZLE_DIR_NAME + "/{0}" +
		                                             ".puzzle_data." + "{2}" + ASSETBUNDLE_FILE_EXTENSION;

		#endregion

		#region Characters

		public const string CHARACTER_DIR_NAME = "characters";

		/// <summary>
		/// Expands to "Episodes/{0}/{1}/characters/{0}.character.{2}.unity3d", with the speaker id
		/// in {2}. Unlike MAIN_CHARACTERS_PATH, this lives in the episode's own folder.
		/// </summary>
		public const string CHARACTER_PATH_FORMAT = PLATFORM_DIR_RELATVE + CHARACTER_DIR_NAME + "/{0}" +
		                                            ".character.{2}" + ASSETBUNDLE_FILE_EXTENSION;

		#endregion

		#region Localization

		/// <summary>
		/// Unlike the per-episode localization path, this has no Episodes prefix and no extension.
		/// </summary>
		private const string LOCALIZATION_GENERAL_FORMAT = "Localization/Localization_{0}";

		#endregion


		#region Dialogues

		/// <summary>
		/// {0} is the sprite name. The path is relative to Resources, while
		/// GetDialogueBackgroundFolder adds the Assets/Resources/ prefix.
		/// </summary>
		private const string DIALOGUE_BACKGROUND_PATH = "Art/Backgrounds/Dialogues/{0}";

		#endregion

		private const string EPISODEPROGRESS_FORMAT = "EpisodeProgress_{0}";

		private const string DEFAULT_TASK_ICONS_PATH_FORMAT = "Icons/icon_{0}";

		#region configs

		public const string RELATIVE_PATH_RESOURCES_CONFIGURATION = "Configuration/";

		public const string CONFIG_CONFIG_OVERRIDES = "config_overrides";

		public const string CONFIG_EPISODE_RELEASE_LIST = "episode_release_list";

		public const string CONFIG_FORCE_UPDATE = "force_update";

		public const string CONFIG_TIMER_PRICE = "timer_price_configuration";

		public const string CONFIG_SHOP_ITEMS = "shop_items";

		public const string CONFIG_HO_BONUS_SETTINGS = "ho_bonus_settings";

		public const string CONFIG_EPISODE_GATE = "episode_gate";

		public const string CONFIG_GENERIC_CONFIGURATION = "generic_configuration";

		public const string CONFIG_FUNNEL_STEPS = "funnel_steps";

		public const string CONFIG_EPISODE_MASTERY_SCORES = "episode_mastery_scores";

		public const string CONFIG_TASK_OVERRIDES = "task_overrides";

		public const string CONFIG_DAILY_REWARDS = "daily_rewards";

		public const string CONFIG_BONUS_TASKS = "bonus_tasks";

		public const string CONFIG_FEATURE_AB_TESTS = "feature_ab_tests";

		#endregion

		public const string BONUS_PREFIX = "bonus_";

		#region public util methods

		/// <summary>
		/// Each spreadsheet name is the episode id plus a fixed suffix, e.g.
		/// "oberon_part1.dialogue". The objects and general variants below use ".objects" and
		/// ".general".
		/// </summary>
		public static string GetEpisodeDialogueLocalizationSpreadSheet(string episodeId)
		{
			return episodeId + DIALOGUE_LOCALIZATION_SPREADSHEET_SUFFIX;
		}

		public static string GetEpisodeObjectsLocalizationSpreadSheet(string episodeId)
		{
			return episodeId + OBJECTS_LOCALIZATION_SPREADSHEET_SUFFIX;
		}

		public static string GetEpisodeGeneralLocalizationSpreadSheet(string episodeId)
		{
			return episodeId + GENERAL_LOCALIZATION_SPREADSHEET_SUSFFIX;
		}

		/// <summary>
		/// Looks up the episode's asset format on every call and fills {0} and {1} of
		/// EPISODESETTING_PATH_FORMAT.
		/// </summary>
		public static string GetEpisodeSettingUrl(string episodeId)
		{
			return string.Format(EPISODESETTING_PATH_FORMAT, episodeId,
				AssetFormats.GetAssetFormatForEpisode(episodeId));
		}

		public static string GetEpisodeDataBundleUrl(string episodeId)
		{
			return string.Format(EPISODEDATA_PATH_FORMAT, episodeId,
				AssetFormats.GetAssetFormatForEpisode(episodeId));
		}

		/// <summary>
		/// The result is just the id plus ".episode_data", e.g. "oberon_part1.episode_data". The
		/// format lookup still runs, but its value does not appear in the text.
		/// </summary>
		public static string GetEpisodeDataIdentifier(string episodeId)
		{
			return string.Format(EPISODEDATA_FILENAME, episodeId,
				AssetFormats.GetAssetFormatForEpisode(episodeId));
		}

		/// <summary>
		/// Passes the format first and the episode second, to match the swapped slots of
		/// GLOBALMAPICON_PATH_FORMAT.
		/// </summary>
		public static string GetEpisodeGlobalMapIconBundleUrl(string episodeId)
		{
			return string.Format(GLOBALMAPICON_PATH_FORMAT,
				AssetFormats.LaterFormat,
				episodeId);
		}

		/// <summary>
		/// Evaluated on every read, giving "Episodes/aa_bundled/&lt;format&gt;/" with the bundled
		/// format.
		/// </summary>
		public static string EpisodeBundledDirectory
		{
			get { return string.Format(EPISODE_BUNDLED_DIR, AssetFormats.BundledFormat); }
		}

		public static string EpisodeGeneralDirectory
		{
			get { return string.Format(EPISODE_GENERAL_DIR, AssetFormats.LaterFormat); }
		}

		/// <summary>
		/// For example, episode oberon_part1 and scene scene1 give
		/// "Episodes/oberon_part1/&lt;format&gt;/scenes/oberon_part1.scene1.scene_object.unity3d".
		/// </summary>
		public static string GetSceneDataBundleUrl(string episodeId, string sceneId)
		{
			return string.Format(SCENEDATA_PATH_FORMAT,
				episodeId, AssetFormats.GetAssetFormatForEpisode(episodeId), sceneId);
		}

		public static string GetSceneBackgroundBundleUrl(string episodeId, string sceneId)
		{
			return string.Format(SCENEBACKGROUND_PATH_FORMAT,
				episodeId, AssetFormats.GetAssetFormatForEpisode(episodeId), sceneId);
		}

		/// <summary>
		/// An extension method on the episode id string, so it can be called as
		/// episodeId.GetPuzzleDataBundleUrl(puzzleId).
		/// </summary>
		public static string GetPuzzleDataBundleUrl(this string episodeId, string puzzleId)
		{
			return string.Format(PUZZLEDATA_PATH_FORMAT,
				episodeId, AssetFormats.GetAssetFormatForEpisode(episodeId), puzzleId);
		}

		public static string GetCharacterBundleUrl(string episodeId, string speakerId)
		{
			return string.Format(CHARACTER_PATH_FORMAT,
				episodeId, AssetFormats.GetAssetFormatForEpisode(episodeId), speakerId);
		}

		public static string GetEpisodeLocalizationUrl(string episodeId, string languageId)
		{
			return string.Format(LOCALIZATION_EPISODE_FORMAT, episodeId,
				AssetFormats.GetAssetFormatForEpisode(episodeId), languageId);
		}

		public static string GetGeneralLocalizationResourceUrl(string languageId)
		{
			return string.Format(LOCALIZATION_GENERAL_FORMAT, languageId);
		}

		/// <summary>
		/// Fills {0} with BundledFormat rather than a per-episode format, matching the aa_bundled
		/// folder in the template.
		/// </summary>
		public static string GetMainCharacterDataPath(string charId)
		{
			return string.Format(MAIN_CHARACTERS_PATH, AssetFormats.BundledFormat, charId);
		}

		/// <summary>
		/// Path.Combine joins "Assets/Resources/" with the sprite template. GetDirectoryName then
		/// drops the trailing {0} segment, leaving the Dialogues folder under Assets/Resources,
		/// with separators as Path returns them.
		/// </summary>
		public static string GetDialogueBackgroundFolder()
		{
			return Path.GetDirectoryName(Path.Combine(RESOURCES_DIR, DIALOGUE_BACKGROUND_PATH));
		}

		public static string GetDialogueBackgroundSpritePath(string spriteName)
		{
			return string.Format(DIALOGUE_BACKGROUND_PATH, spriteName);
		}

		/// <summary>
		/// Lower-cases the id, so "Koala" gives "Icons/icon_koala". A null id throws on ToLower.
		/// </summary>
		public static string GetDefaultTaskIconsPath(string id)
		{
			return string.Format(DEFAULT_TASK_ICONS_PATH_FORMAT, (id).ToLower());
		}

		public static string GetEpisodeProgressName(string episodeId)
		{
			return string.Format(EPISODEPROGRESS_FORMAT, episodeId);
		}

		/// <summary>
		/// An extension on the episode id that fills CUTSCENE_PATH_FORMAT with that episode's
		/// format.
		/// </summary>
		public static string GetCutsceneFile(this string episodeId, string cutsceneId)
		{
			return string.Format(CUTSCENE_PATH_FORMAT,
				episodeId, AssetFormats.GetAssetFormatForEpisode(episodeId), cutsceneId);
		}

		public static string GetTrailerId(this string episodeId)
		{
			return string.Format(TRAILER_CUTSCENE_ID, episodeId);
		}

		/// <summary>
		/// Compares only the file name and ignores folders. For episode x it checks the prefix
		/// "x.puzzle_data.bonus_". So "x.puzzle_data.bonus_lock.unity3d", as built by
		/// PUZZLEDATA_PATH_FORMAT, counts as a bonus puzzle, while "x.puzzle_data.lock.unity3d"
		/// does not.
		/// </summary>
		public static bool IsBonusPuzzle(this string episodeId, string file)
		{
			var puzzleFile = Path.GetFileName(file);
			var bonusPuzzleFile = string.Format("{0}.{1}.{2}", episodeId, PUZZLE_DATA, BONUS_PREFIX);

			return puzzleFile.StartsWith(bonusPuzzleFile);
		}

		#endregion
	}
}
