/*
 * Connects the language selector view to the game: it fills the view with the supported languages
 * and the current setting and dispatches SetLanguageSignal when the view reports a choice.
 */
using UnityEngine;
using Alsanor.HiddenGame.Controller;
using Alsanor.HiddenGame.Model.Player;
using strange.extensions.mediation.impl;
using Alsanor.HiddenGame.Util;

namespace Alsanor.HiddenGame.Views.MainMenu
{
	public class LanguageSelectorMediator : Mediator
	{
		[Inject]
		public LanguageSelectorView View { get; set; }

		[Inject]
		public SetLanguageSignal SetLanguageSignal { get; set; }

		[Inject]
		public GameSettings GameSettings { get; set; }

		public override void OnRegister()
		{
			// Assignment replaces any callback already on the view. The view reads the language
			// list and current language only when its drop list is first built.
			View.LanguageSelected = HandleLanguageSelected;
			View.allLanguages = SupportedLanguages.Languages;
			View.currentLanguage = GameSettings.Language;
		}

		public override void OnRemove()
		{
			View.LanguageSelected -= HandleLanguageSelected;
		}

		void HandleLanguageSelected (AlsanorSystemLanguage language)
		{
			SetLanguageSignal.Dispatch(language);
		}
	}
}
