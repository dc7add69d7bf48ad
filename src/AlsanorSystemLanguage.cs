using System;

/// <summary>
/// Languages the game knows. Saved in the settings by value, so new languages go at the end.
/// Chinese is the traditional script.
/// </summary>
public enum AlsanorSystemLanguage
{
	Afrikaans,
	Arabic,
	Basque,
	Belarusian,
	Bulgarian,
	Catalan,
	Chinese,
	Czech,
	Danish,
	Dutch,
	English,
	Estonian,
	Faroese,
	Finnish,
	French,
	German,
	Greek,
	Hebrew,
	Hungarian,
	Icelandic,
	Indonesian,
	Italian,
	Japanese,
	Korean,
	Latvian,
	Lithuanian,
	Norwegian,
	Polish,
	Portuguese,
	Romanian,
	Russian,
	SerboCroatian,
	Slovak,
	Slovenian,
	Spanish,
	Swedish,
	Thai,
	Turkish,
	Ukrainian,
	Vietnamese,
	Unknown,
	SimplifiedChinese
}

public static class AlsanorSystemLanguageExtensions
{
	/// <summary>
	/// The language's column in the localization sheets: two letters for most, "jpn", "zhcn" and
	/// "zhtw" for Japanese and the two Chinese scripts; English for Unknown.
	/// </summary>
	public static string ToIsoCode(this AlsanorSystemLanguage language)
	{
		switch (language)
		{
			case AlsanorSystemLanguage.Japanese:
				return "jpn";
			case AlsanorSystemLanguage.Chinese:
				return "zhtw";
			case AlsanorSystemLanguage.SimplifiedChinese:
				return "zhcn";
			default:
				UnityEngine.SystemLanguage unityLanguage;
				return Enum.TryParse(language.ToString(), out unityLanguage) ? unityLanguage.ToIsoCode() : "en";
		}
	}

	/// <summary>
	/// The device's language.
	/// </summary>
	public static AlsanorSystemLanguage ApplicationLanguage()
	{
		var systemLanguage = UnityEngine.Application.systemLanguage;
		switch (systemLanguage)
		{
			case UnityEngine.SystemLanguage.ChineseSimplified:
				return AlsanorSystemLanguage.SimplifiedChinese;
			case UnityEngine.SystemLanguage.ChineseTraditional:
				return AlsanorSystemLanguage.Chinese;
			case UnityEngine.SystemLanguage.Hungarian:
				return AlsanorSystemLanguage.Hungarian;
		}
		AlsanorSystemLanguage language;
		return Enum.TryParse(systemLanguage.ToString(), out language) ? language : AlsanorSystemLanguage.Unknown;
	}
}
