using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The game's shown texts in the player's language, read from Resources/Locale/&lt;code&gt;.txt:
/// one "key=value" a line (blank lines and lines starting with # are skipped). The language is
/// read once, so a change takes effect after a restart.
/// </summary>
public class Locale
{
	/// <summary>
	/// The game's languages, in the order of SupportedLocales (stored as a byte in the global save).
	/// </summary>
	public enum Languages
	{
		ENGLISH,
		RUSSIAN,
		GERMAN,
		FRENCH
	}

	/// <summary>
	/// The language codes, one for each Languages entry.
	/// </summary>
	public static readonly string[] SupportedLocales = { "en", "ru", "de", "fr" };

	private const string LOCALE_FOLDER = "Locale/";

	private static Locale instance;

	private readonly Dictionary<string, string> texts = new Dictionary<string, string>();

	public static Locale Instance
	{
		get
		{
			if (instance == null)
			{
				instance = new Locale(GlobalPlayerData.S.GameLanguage);
			}
			return instance;
		}
	}

	private Locale(Languages language)
	{
		TextAsset asset = Resources.Load<TextAsset>(LOCALE_FOLDER + SupportedLocales[(int)language]);
		if (asset == null)
		{
			Debug.LogError("No texts for language " + language);
			return;
		}

		foreach (string rawLine in asset.text.Split('\n'))
		{
			string line = rawLine.TrimEnd('\r');
			int separator = line.IndexOf('=');
			if (line.Length == 0 || line[0] == '#' || separator <= 0)
			{
				continue;
			}
			texts[line.Substring(0, separator).Trim()] = line.Substring(separator + 1);
		}
	}

	/// <summary>
	/// The device's language when the game has it, else English.
	/// </summary>
	public static Languages GetDeviceLanguage()
	{
		switch (Application.systemLanguage)
		{
			case SystemLanguage.Russian: return Languages.RUSSIAN;
			case SystemLanguage.German: return Languages.GERMAN;
			case SystemLanguage.French: return Languages.FRENCH;
			default: return Languages.ENGLISH;
		}
	}

	public bool ContainsKey(string key)
	{
		return key != null && texts.ContainsKey(key);
	}

	/// <summary>
	/// The text of key; for a key with no text, missingText when given, else the key itself.
	/// </summary>
	public string Get(string key, string missingText = null)
	{
		string text;
		if (key != null && texts.TryGetValue(key, out text))
		{
			return text;
		}
		return missingText ?? key;
	}
}
