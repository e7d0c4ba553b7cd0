using System.Globalization;
using UnityEngine;

public static class CountryUtils
{
	/// <summary>
	/// Two-letter code of the device language, "en" when it is not one of ours.
	/// </summary>
	public static string GetCurrentLanguageCode()
	{
		switch (Application.systemLanguage)
		{
			case SystemLanguage.Russian: return "ru";
			case SystemLanguage.Ukrainian: return "uk";
			case SystemLanguage.German: return "de";
			case SystemLanguage.French: return "fr";
			case SystemLanguage.Spanish: return "es";
			default: return "en";
		}
	}

	public static DateTimeFormatInfo GetDateTimeFormat()
	{
		return CultureInfo.GetCultureInfo(GetCurrentLanguageCode()).DateTimeFormat;
	}

	public static Sprite GetFlagSpriteByCode(string code)
	{
		// Resources.Load gives null when there is no sprite at Flags/<code> under a Resources
		// folder.
		return Resources.Load<Sprite>("Flags/" + code);
	}

	public static string GetCountryCodeByCurrentLanguage()
	{
		// The country follows the language code, so any other language, English included, gives
		// US.
		switch (GetCurrentLanguageCode())
		{
			case "ru": return "RU";
			case "uk": return "UA";
			case "de": return "DE";
			case "fr": return "FR";
			case "es": return "ES";
			default: return "US";
		}
	}
}
