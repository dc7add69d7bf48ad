/*
 * Layer names, name prefixes, pixel sizes and regular expressions for layered art files, all held
 * as compile-time constants. Exact names such as CLUE_NAME match whole layer names, the _PREFIX
 * values start names that carry an id, and the three patterns parse or test names. Because they
 * are const, each value is copied into the code that uses it.
 */
namespace Alsanor.HiddenContent {
    public static class LayerConstants {
        public const string BACKGROUND_NAME = "background";
        public const string BLOCKER_NAME = "blocker";
        public const string CLUE_NAME = "clue";
        public const string SWIPE_NAME = "swipe";
        public const string ITEM_NAME = "item";
        public const string FINGERPRINT_NAME = "fingerprint";
        public const string GLOBAL_MAP_ICON = "global_map_icon";
        public const string SCENE_NAME = "scene";
        public const string HUD_NAME = "hud";
        public const string CHARACTER_FRONT = "front";
        public const string CHARACTER_BACK = "back";

        /// <summary>
        /// CLUE_PREFIX is CLUE_NAME plus an underscore, and the same text is the optional first
        /// group of REGEX_CLUE_LAYER.
        /// </summary>
        public const string CLUE_PREFIX = "clue_";
        public const string ITEM_PREFIX = "item_";
        public const string HIT_PREFIX = "hit_";
        public const string COVER_PREFIX = "cover_";
        public const string CAST_PREFIX = "cast_";
        public const string ICON_PREFIX = "icon_";
        //Scenes
        public const string SCENES_CONTAINER = "scenes";
        public const string SCENES_CLUE_CONTAINER_PREFIX = "scene_";
        public const string DIALOGUES_CONTAINER = "dialogues";

        //SIZES
        public const string BOX_ART_ICON = "icon_box_art";
        public const int BOX_ART_WIDTH = 601;
        public const int BOX_ART_HEIGHT = 680;
        public const int MIN_ICON_WIDTH = 400;
        public const int MIN_ICON_HEIGHT = 400;

        public const int MAX_SPRITE_SIZE = 2048;

        /// <summary>
        /// 3360 by 2520 is a 4:3 ratio, and so is the episode map's 2560 by 1920.
        /// </summary>
        public const int HOSCENE_PSD_WIDTH = 3360;
        public const int HOSCENE_PSD_HEIGHT = 2520;
        public const int GLOBAL_MAP_ICON_SIZE = 512;
        public const int EPISODE_MAP_PSD_WIDTH = 2560;
        public const int EPISODE_MAP_PSD_HEIGHT = 1920;
        public const int SWIPE_TILE_SIZE = 512;

        public const float MASK_TEXTURE_SCALE = 0.1f;
        public const int BACKGROUND_SPRITE_SPLIT_SIZE = 512;
        public const int CHARACTER_CROP_HEIGHT_4_3 = 1920;
        public const int PIXELS_PER_METER = 1;

        //regex
        public const string REGEX_CLUE_LAYER = @"(clue_){0,1}(?<id>\w*)(?:(-animation:(?<animation>\w*))|(-covered[bB]y:(?<coveredBy>\w*))){0,2}";
        /// <summary>
        /// The whole name must be one digit followed by h, f or b, as in "3h".
        /// </summary>
        public const string REGEX_SPOT_LAYER = @"^[0-9][hfb]$";
        /// <summary>
        /// This matches "background" and "background_2", but not "background_12".
        /// </summary>
        public const string REGEX_BACKGROUND = @"^background(_\d)?$";
    }
}
