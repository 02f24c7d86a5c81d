/*
 * Maps translation codes to fonts in a ScriptableObject asset, which GetSettings loads once from
 * Resources as "FontDatabaseSettings" and caches in Instance. Lookups return the font of the first
 * pair whose code matches, or defaultFont.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class FontTranslationPair
{
	public Font Font;
	public string Translation;
}

public class FontDatabase : ScriptableObject {

	public static FontDatabase Instance;

	public Font defaultFont;

	public List<FontTranslationPair> Fonts = new List<FontTranslationPair>();

	public Font GetFont(string translation)
	{
		foreach (var fontTranslation in Fonts)
		{
			if (fontTranslation.Translation == translation)
				return fontTranslation.Font;
		}

		return defaultFont;
	}
	
	public Font GetFont()
	{
		// Uses the language last chosen by TranslationsDataBase.SelectLanguage.
		string translation = TranslationsDataBase.lang;
		foreach (var fontTranslation in Fonts)
		{
			if(fontTranslation.Translation == translation)
				return fontTranslation.Font;
		}

		return defaultFont;
	}

	public static FontDatabase GetSettings()
	{
		if (Instance != null)
			return Instance;

		var settings = Resources.Load<FontDatabase> ("FontDatabaseSettings");
		Instance = settings;
		return settings;
	}

}
