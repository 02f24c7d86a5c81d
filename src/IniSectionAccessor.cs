/*
 * Binds one section name to an IniDataAcessor and adds typed readers on top of its string lookup:
 * numbers, flags, comma lists and resource lists.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using GartaLin;

public class IniSectionAccessor
{
	private IniDataAcessor _data;
	private string _section;

	public IniSectionAccessor (IniDataAcessor data, string section)
	{
		_data = data;
		_section = section;
	}

	public string GetString (string key, string def)
	{
		return _data.GetString (_section, key, def);
	}

	public int GetInt (string key, int def)
	{
		return _data.GetInt (_section, key, def);
	}

	public float GetFloat (string key, float def)
	{
		float result;
		if (float.TryParse (GetString (key, null), NumberStyles.Float, CultureInfo.InvariantCulture, out result))
			return result;

		return def;
	}

	/// <summary>
	/// Accepts true or false in any case, then any integer, where zero means false and "2" gives
	/// true; anything else returns def.
	/// </summary>
	public bool GetBool (string key, bool def)
	{
		var value = GetString (key, null);
		bool result;
		if (bool.TryParse (value, out result))
			return result;

		int number;
		if (int.TryParse (value, out number))
			return number != 0;

		return def;
	}

	// A list: `key = a, b, c`, followed by the numbered keys `key_0`, `key_1`, ... as far as they go.
	public string[] GetStringArray (string key)
	{
		var result = new List<string> ();
		AddItems (result, GetString (key, null));

		// Key "a, b" plus key_0 "c" gives a, b, c. Reading stops at the first missing number, so
		// with key_0 and key_2 but no key_1, only key_0 is read.
		for (int i = 0; ; i++)
		{
			var item = GetString (key + "_" + i, null);
			if (item == null)
				break;

			AddItems (result, item);
		}

		return result.ToArray ();
	}

	// Resources as `TYPE:count, TYPE:count` (type names of Resource.eType in any case; a missing count is 1).
	public Resource[] GetResources (string key)
	{
		var result = new List<Resource> ();
		var items = new List<string> ();
		AddItems (items, GetString (key, null));

		foreach (var item in items)
		{
			var parts = item.Split (':');
			// An unknown type name or a count that is not an integer makes Enum.Parse or int.Parse
			// throw.
			var type = (Resource.eType)Enum.Parse (typeof(Resource.eType), parts [0].Trim (), true);
			int count = 1;
			if (parts.Length > 1)
				count = int.Parse (parts [1].Trim (), CultureInfo.InvariantCulture);

			result.Add (new Resource (type, count));
		}

		return result.ToArray ();
	}

	/// <summary>
	/// Pieces are trimmed and empty ones dropped, so "a,,b " yields a and b; null or empty input
	/// adds nothing.
	/// </summary>
	private static void AddItems (List<string> list, string value)
	{
		if (string.IsNullOrEmpty (value))
			return;

		foreach (var item in value.Split (','))
		{
			var trimmed = item.Trim ();
			if (trimmed.Length > 0)
				list.Add (trimmed);
		}
	}
}
