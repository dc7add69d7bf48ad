/*
 * Loads the game settings, or creates them, at startup and binds them across contexts so other
 * commands can inject the same GameSettings. The active localization language is then set from
 * them. Any load exception is swallowed and treated like missing settings. A stored language that
 * is no longer supported is replaced by one chosen from the system language.
 */
using strange.extensions.command.impl;
using System;
using Alsanor.HiddenGame.Model.Localization;
using Alsanor.HiddenGame.Model.Player;
using Alsanor.HiddenGame.Service;
using Alsanor.HiddenGame.Util;

namespace Alsanor.HiddenGame.Controller.Common
{
    public class InitGameSettingsCommand : Command
    {
        [Inject]
        public IStorageService StorageService { get; set; }

        public override void Execute()
        {
            var settings = LoadOrCreateSettings();
            // The binding must exist before other commands inject GameSettings, such as IAPWarning
            // and SaveSettingsCommand.
            injectionBinder.Bind<GameSettings>().ToValue(settings).CrossContext();
            Model.Localization.Localization.Language = settings.Language;
       }

        private GameSettings LoadOrCreateSettings()
        {
            GameSettings settings = null;

            try
            {
                settings = StorageService.LoadSettings();
            }
            catch { }
            
            if (settings == null)
            {
                // Create settings
                settings = new GameSettings();
                // New settings mute music only when running in the editor.
                settings.MuteMusic = UnityEngine.Application.isEditor;
                settings.Language = DetermineLanguage();
            }
            else if (!Array.Exists(SupportedLanguages.Languages, l => l == settings.Language))
            {
                // Existing settings but language not present
                settings.Language = DetermineLanguage();
            }

            return settings;
        }

        private AlsanorSystemLanguage DetermineLanguage()
        {
            // The application's language is used if it is in SupportedLanguages; otherwise English
            // is the fallback.
            var appLanguage = AlsanorSystemLanguageExtensions.ApplicationLanguage();
            if (Array.Exists(SupportedLanguages.Languages, l => l == appLanguage)) {
                return appLanguage;
            }
            return AlsanorSystemLanguage.English;
        }
    }
}
