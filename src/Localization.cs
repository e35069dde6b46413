using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Texts by language code; a key the language lacks falls back to English, an unknown key to itself.
/// </summary>
public static class Localization
{
	private static string language = "EN";
	private static Dictionary<string, Dictionary<string, string>> table;

	/// <summary>Resources/Localization.json: per language its code and its texts as "KEY=text" lines.</summary>
	[System.Serializable]
	private class Table
	{
		public Language[] languages;
	}

	[System.Serializable]
	private class Language
	{
		public string code;
		public string[] texts;
	}

	public static void SetLanguage(string code)
	{
		language = code;
	}

	public static string GetText(string key)
	{
		if (table == null)
		{
			table = new Dictionary<string, Dictionary<string, string>>();
			foreach (Language entry in JsonUtility.FromJson<Table>(Resources.Load<TextAsset>("Localization").text).languages)
			{
				table[entry.code] = new Dictionary<string, string>();
				foreach (string line in entry.texts)
				{
					int split = line.IndexOf('=');
					table[entry.code][line.Substring(0, split)] = line.Substring(split + 1);
				}
			}
		}

		Dictionary<string, string> texts;
		string text;
		if (table.TryGetValue(language, out texts) && texts.TryGetValue(key, out text))
			return text;
		if (table["EN"].TryGetValue(key, out text))
			return text;
		return key;
	}
}
