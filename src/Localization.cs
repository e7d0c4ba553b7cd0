using System.Collections.Generic;

public static class Localization
{
	private static readonly Dictionary<string, Dictionary<string, string>> Texts = new Dictionary<string, Dictionary<string, string>>
	{
		{ "en", new Dictionary<string, string>
			{
				{ "day_before_begin", "Days before start:" },
				{ "soon", "Soon" },
				{ "user_id", "Your ID:" }
			}
		},
		{ "ru", new Dictionary<string, string>
			{
				{ "day_before_begin", "Дней до начала:" },
				{ "soon", "Скоро" },
				{ "user_id", "Ваш ID:" }
			}
		}
	};

	/// <summary>
	/// Text for the current language, English where the language has none, the key where the key is unknown.
	/// </summary>
	public static string GetText(string key)
	{
		Dictionary<string, string> texts;
		string text;
		if (Texts.TryGetValue(CountryUtils.GetCurrentLanguageCode(), out texts) && texts.TryGetValue(key, out text))
		{
			return text;
		}
		return Texts["en"].TryGetValue(key, out text) ? text : key;
	}
}
