/*
 * Maps a Unity SystemLanguage to a short lowercase language code with a single switch. It returns
 * "en" both for English and for every language not listed, such as Unknown.
 */
using System;

public static class SystemLanguageExtensions
{
	/// <summary>
	/// Never returns null: the default branch catches every enum value without its own case.
	/// </summary>
	public static String ToIsoCode(this UnityEngine.SystemLanguage lang){
		switch(lang){
		case UnityEngine.SystemLanguage.Afrikaans:
			return "af";
		case UnityEngine.SystemLanguage.Arabic:
			return "ar";
		case UnityEngine.SystemLanguage.Basque:
			return "eu";
		case UnityEngine.SystemLanguage.Belarusian:
			return "be";
		case UnityEngine.SystemLanguage.Bulgarian:
			return "bg";
		case UnityEngine.SystemLanguage.Catalan:
			return "ca";
		// Chinese maps to the single code "zh", with no script or region variant.
		case UnityEngine.SystemLanguage.Chinese:
			return "zh";
		case UnityEngine.SystemLanguage.Czech:
			return "cs";
		case UnityEngine.SystemLanguage.Danish:
			return "da";		
		case UnityEngine.SystemLanguage.Dutch:
			return "nl";
		case UnityEngine.SystemLanguage.English:
			return "en";		
		case UnityEngine.SystemLanguage.Estonian:
			return "et";
		case UnityEngine.SystemLanguage.Faroese:
			return "fo";
		case UnityEngine.SystemLanguage.Finnish:
			return "fi";
		case UnityEngine.SystemLanguage.French:
			return "fr";
		case UnityEngine.SystemLanguage.German:
			return "de";
		case UnityEngine.SystemLanguage.Greek:
			return "el";
		case UnityEngine.SystemLanguage.Hebrew:
			return "he";		
		case UnityEngine.SystemLanguage.Hungarian:
			return "hu";
		case UnityEngine.SystemLanguage.Icelandic:
			return "is";		
		case UnityEngine.SystemLanguage.Indonesian:
			return "id";
		case UnityEngine.SystemLanguage.Italian:
			return "it";
		case UnityEngine.SystemLanguage.Japanese:
			return "jp";
		case UnityEngine.SystemLanguage.Korean:
			return "kr";
		case UnityEngine.SystemLanguage.Latvian:
			return "lv";
		case UnityEngine.SystemLanguage.Lithuanian:
			return "lt";
		case UnityEngine.SystemLanguage.Norwegian:
			return "no";
		case UnityEngine.SystemLanguage.Polish:
			return "pl";
		case UnityEngine.SystemLanguage.Portuguese:
			return "pt";
		case UnityEngine.SystemLanguage.Romanian:
			return "ro";		
		case UnityEngine.SystemLanguage.Russian:
			return "ru";
		case UnityEngine.SystemLanguage.SerboCroatian:
			return "sr";
		case UnityEngine.SystemLanguage.Slovak:
			return "sk";
		case UnityEngine.SystemLanguage.Slovenian:
			return "sl";
		case UnityEngine.SystemLanguage.Spanish:
			return "es";
		case UnityEngine.SystemLanguage.Swedish:
			return "sv";
		case UnityEngine.SystemLanguage.Thai:
			return "th";		
		case UnityEngine.SystemLanguage.Turkish:
			return "tr";
		case UnityEngine.SystemLanguage.Ukrainian:
			return "uk";
		case UnityEngine.SystemLanguage.Vietnamese:
			return "vi";
		// Because of this fallback, the lookup never fails, and any unmatched language is treated
		// as English.
		default:
			return "en";
		}
	}
}
