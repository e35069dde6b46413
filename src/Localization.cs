using System.Collections.Generic;
using System.Text.Json;
using UnityEngine;

/// <summary>
/// Texts by language code; a key the language lacks falls back to English, an unknown key to itself.
/// </summary>
public static class Localization
{
	private static string language = "EN";
	private static Dictionary<string, Dictionary<string, string>> table;

	public static void SetLanguage(string code)
	{
		language = code;
	}

	public static string GetText(string key)
	{
		if (table == null)
			table = JsonSerializer.Deserialize<Dictionary<string, Dictionary<string, string>>>(Resources.Load<TextAsset>("Localization").text);

		Dictionary<string, string> texts;
		string text;
		if (table.TryGetValue(language, out texts) && texts.TryGetValue(key, out text))
			return text;
		if (table["EN"].TryGetValue(key, out text))
			return text;
		return key;
	}
}
