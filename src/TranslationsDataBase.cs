/*
 * Holds the strings of one language, merged from every .ini file in StreamingAssets
 * translations/<lang>/, and looks them up by key in the INI global section. Keys are upper-cased,
 * and every '%' in a key becomes one random digit 0–9 and every '^' one digit 0–4, the same digit
 * for all occurrences. A value starting with '@' names another key and is followed one hop. Found
 * values turn "%n" and "/n" into newlines, and missing keys yield the default.
 */
using IniParser;
using IniParser.Model;
using System.IO;
using UnityEngine;

public static class TranslationsDataBase
{
	private static IniData data;

	public static string lang;

	public static void SelectLanguage()
	{
		SelectLanguage(ConfigDatabase.GetProjectInstance().GetTable("gamesettings").GetString("global", "lang", "en"));
	}

	public static void SelectLanguage(string lang)
	{
		// Selecting the current language again returns early without rereading files.
		if (TranslationsDataBase.lang == lang)
			return;

		// lang and data change only after the file listing succeeds.
		var files = Directory.GetFiles(PathUtils.GetPath("translations/" + lang + "/"), "*.ini");

		TranslationsDataBase.lang = lang;

		data = new IniDataCaseInsensitive();

		foreach(var file in files)
			data.Merge(GetIniData(file));
	}

	public static string GetTitlePath()
	{
		return PathUtils.GetPath("translations/" + lang + "/titles.txt");
	}

	public static string ProcessResult(string result)
	{
		return result.Replace("%n", "\n").Replace("/n", "\n");
	}

	public static IniData GetIniData(string path)
	{
		if (File.Exists(path))
		{
			var parser = new FileIniDataParser();
			parser.Parser.Configuration.CaseInsensitive = true;
			// Duplicate keys are permitted so that a file repeating a key still loads.
			parser.Parser.Configuration.AllowDuplicateKeys = true;
			return parser.ReadFile(path);
		}

		// A missing file contributes empty data instead of failing.
		return new IniData();
	}

	public static string GetString(string key, string def, bool expand = true)
	{
		if (data != null)
		{
			if (key == null)
			{
				return def;
			}

			key = key.ToUpper();
			key = key.Replace("%", Random.Range(0, 10).ToString());
			key = key.Replace("^", Random.Range(0, 5).ToString());

			if (data.Global.ContainsKey(key))
			{
				string prev = data.Global[key];

				// The whole value, '@' included, becomes the next key, and expand false stops the
				// chain after one hop; a value "@ALT" looks up key "@ALT".
				if (expand && prev.StartsWith("@"))
				{
					return GetString(prev, def, false);
				}

				return ProcessResult(prev);
			}
		}

		return def;
	}

	public static string GetString(string key, bool expand = true)
	{
		// Keeps the caller's original casing as the fallback result.
		string real = key;

		if (data != null)
		{
			if (key == null)
			{
				return real;
			}

			key = key.ToUpper();
			key = key.Replace("%", Random.Range(0, 10).ToString());
			key = key.Replace("^", Random.Range(0, 5).ToString());
			
			if (data.Global.ContainsKey(key))
			{
				string prev = data.Global[key];

				if (expand && prev.StartsWith("@"))
				{
					return GetString(prev, false);
				}

				return ProcessResult(prev);
			}
		}

		return real;
	}

	public static string GetNummedString(int count, string key, string def, bool expand = true)
	{
		if(data != null)
		{
			key = key.ToUpper();
			key = key.Replace("%", Random.Range(0, 10).ToString());
			key = key.Replace("^", Random.Range(0, 5).ToString());

			string keymany = key + "_MANY";
			
			// Any count but 1 prefers KEY_MANY; in English a missing plural falls back to the
			// singular plus "s", so count 3 and key "apple" give APPLE_MANY or else the APPLE
			// value with "s" added.
			if(count != 1)
			{
				if(data.Global.ContainsKey(keymany))
				{
					string prev = data.Global[keymany];
					
					if(expand && prev.StartsWith("@"))
					{
						return GetNummedString(count, prev, def, false);
					}
					
					return ProcessResult(prev);
				}
				
				if(lang == "en" && data.Global.ContainsKey(key))
				{
					string prev = data.Global[key];
					
					if(expand && prev.StartsWith("@"))
					{
						return GetNummedString(count, prev, def, false);
					}
					
					return ProcessResult(prev) + "s";
				}
			}

			if (data.Global.ContainsKey(key))
			{
				string prev = data.Global[key];
				
				if(expand && prev.StartsWith("@"))
				{
					return GetNummedString(count, prev, def, false);
				}
				
				return ProcessResult(prev);
			}
		}
		
		return def;
	}

	public static string GetNummedString(int count, string key)
	{
		// The key doubles as the default when nothing is found.
		return GetNummedString(count, key, key, true);
	}

	public static string GetLocPath()
	{
		return PathUtils.GetPath("translations/" + lang + "/");
	}
}
