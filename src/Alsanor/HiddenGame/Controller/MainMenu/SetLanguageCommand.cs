/*
 * Switches the game's language. It sets the language on the localization and in the saved
 * settings, tracks the change by ISO code, reloads the current episode, and saves the settings.
 */
using strange.extensions.command.impl;
using Alsanor.HiddenGame.Model.Player;
using Alsanor.HiddenGame.Model.Player.Progress;
using Alsanor.HiddenGame.Model.Localization;
using Alsanor.HiddenGame.Service;

namespace Alsanor.HiddenGame.Controller.MainMenu
{
    public class SetLanguageCommand : Command
    {
        public SetLanguageCommand ()
        {

        }

        [Inject]
        public AlsanorSystemLanguage AlsanorSystemLanguage { get; set; }

        [Inject]
        public LoadEpisodeSignal LoadEpisodeSignal { get; set; }

        [Inject]
        public Model.Player.Progress.Player Player { get; set; }

        [Inject]
        public GameSettings GameSettings { set; get; }

        [Inject]
        public SaveSettingsSignal SaveSettingsSignal { set; get; }

        [Inject]
        public ITrackingService TrackingService { get; set; }

        public override void Execute ()
        {
        	// Both language values are set before LoadEpisodeSignal is dispatched, so handlers of
        	// the reload see the new language.
        	Localization.Language = AlsanorSystemLanguage;
            GameSettings.Language = AlsanorSystemLanguage;
            TrackingService.TrackEvent("language_change", AlsanorSystemLanguage.ToIsoCode ());
            LoadEpisodeSignal.Dispatch (Player.CurrentEpisodeId);
            // The settings are saved last, once GameSettings holds the new language.
            SaveSettingsSignal.Dispatch ();
        }
    }
}
