/*
 * Lists the languages the game offers. Production builds get the twelve fixed languages. Other
 * builds get those twelve with three development-only languages appended after them.
 */
using System.Linq;
using Alsanor.HiddenGame.Constants;

namespace Alsanor.HiddenGame.Util {
	public static class SupportedLanguages {

		private static readonly AlsanorSystemLanguage[] languages = new AlsanorSystemLanguage[] {
			AlsanorSystemLanguage.English,
			AlsanorSystemLanguage.German,
			AlsanorSystemLanguage.French,
			AlsanorSystemLanguage.Italian,
			AlsanorSystemLanguage.Spanish,
			AlsanorSystemLanguage.Portuguese,
			AlsanorSystemLanguage.Turkish,
			AlsanorSystemLanguage.Dutch,
			AlsanorSystemLanguage.Polish,
			AlsanorSystemLanguage.Norwegian,
			AlsanorSystemLanguage.Swedish,
			AlsanorSystemLanguage.Danish
		};

		// ReSharper disable once InconsistentNaming
		private static readonly AlsanorSystemLanguage[] devLanguages =
			new[] { AlsanorSystemLanguage.Chinese, AlsanorSystemLanguage.SimplifiedChinese, AlsanorSystemLanguage.Russian };

		public static AlsanorSystemLanguage[] Languages {
			get {
				// Production hands out the shared array itself, so writes into it by a caller
				// persist. Other builds get a fresh concatenated array on each read.
				if (SbsConstants.PRODUCTION_BUILD) return languages;

				return new[] {
					languages,
					devLanguages
				}.SelectMany(x => x).ToArray();
			}
		}

		public static string[] ValidIsoCodesForProduction {
			// Always built from the twelve production languages, whatever the build.
			get { return languages.Select(l => l.ToIsoCode()).ToArray(); }
		}
	}
}
