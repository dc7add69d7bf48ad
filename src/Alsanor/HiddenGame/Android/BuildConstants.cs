/*
 * Android build settings: three bundle identifiers and folder paths. The resource, icon and splash
 * folders are built by joining text onto ASSETS_FOLDER, so a change to it moves all three.
 */
using Alsanor.HiddenContent;

namespace Alsanor.HiddenGame.Android
{
    public static class BuildConstants
    {
        public const string NORVALIN_BUNDLE_IDENTIFIER = "net.norvalin.agentalice";
        public const string ALSANOR_BUNDLE_IDENTIFIER = "com.alsanor.agentalice";
        public const string HOCKEYAPP_BUNDLE_IDENTIFIER = "com.alsanor.hiddengameinhouse";

        public const string CONFIG_FOLDER = "../../AgentAliceAndroidConfig/";
        public const string ASSETS_FOLDER = "Assets/";
        public const string RESOURCE_FOLDER = ASSETS_FOLDER + "Resources/";

        public const string APP_ICON_FOLDER = ASSETS_FOLDER + "Art/Textures/AppIcons/";
        public const string SPLASH_SCREEN_FOLDER = ASSETS_FOLDER + "Art/Textures/SplashScreen/";
    }
}
