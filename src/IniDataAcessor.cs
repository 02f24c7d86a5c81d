/*
 * Reads a parsed INI file by section and key. The constructor merges included sections into the
 * sections that name them, so later lookups see the merged keys. Values come back trimmed, with
 * the given default for a missing section or key.
 */
using System.Collections.Generic;
using System.Globalization;
using IniParser.Model;

public class IniDataAcessor
{
	// A section may list others in `include = first, second`: the keys it lacks are taken from them.
	public const string IncludeKey = "include";

	private IniData _data;

	public IniDataAcessor (IniData data)
	{
		_data = data;
		ProcessIncludes ();
	}

	public IniData GetData ()
	{
		return _data;
	}

	/// <summary>
	/// Repeats full passes until one adds no key, so chains resolve in any order: if A includes B
	/// and B includes C, A gets C's keys once B has them. Existing keys are never overwritten, and
	/// the first listed source wins a conflict. Unknown names and the section itself are skipped,
	/// and cycles end because keys are only added.
	/// </summary>
	public void ProcessIncludes ()
	{
		bool changed = true;
		while (changed)
		{
			changed = false;
			foreach (var section in _data.Sections)
			{
				var include = section.Keys [IncludeKey];
				if (string.IsNullOrEmpty (include))
					continue;

				foreach (var name in include.Split (','))
				{
					var source = _data.Sections.GetSectionData (name.Trim ());
					if (source == null || source == section)
						continue;

					foreach (var key in source.Keys)
					{
						if (key.KeyName != IncludeKey && !section.Keys.ContainsKey (key.KeyName))
						{
							section.Keys.AddKey (key.KeyName, key.Value);
							changed = true;
						}
					}
				}
			}
		}
	}

	public IEnumerable<string> GetSectionNames ()
	{
		foreach (var section in _data.Sections)
		{
			yield return section.SectionName;
		}
	}

	public string GetString (string section, string key, string def)
	{
		var sectionData = _data.Sections.GetSectionData (section);
		if (sectionData == null || !sectionData.Keys.ContainsKey (key))
			return def;

		return sectionData.Keys [key].Trim ();
	}

	public int GetInt (string section, string key, int def)
	{
		var value = GetString (section, key, null);
		int result;
		if (int.TryParse (value, NumberStyles.Integer, CultureInfo.InvariantCulture, out result))
			return result;

		// "90.0" still reads as 90
		float real;
		// Fractions are cut toward zero, so "-2.7" gives -2; a missing key fails both parses and
		// returns def.
		if (float.TryParse (value, NumberStyles.Float, CultureInfo.InvariantCulture, out real))
			return (int)real;

		return def;
	}
}
