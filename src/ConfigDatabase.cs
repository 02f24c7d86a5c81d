/*
 * Loads INI configuration into named tables and hands out per-section accessors through a cache
 * keyed by table name plus section name. LoadDatabase walks the top level of the StreamingAssets
 * "config" folder and loads each subdirectory, then each loose .ini file, both in sorted path
 * order. A directory's .ini files, searched recursively, merge into one table. Loading into an
 * existing table merges the data and reprocesses includes, while adding a new table empties the
 * section cache.
 */
using IniParser;
using IniParser.Model;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;

public class ConfigDatabase
{

	public delegate void DatabaseReload();

	public event DatabaseReload OnDatabaseReloaded;

	public Dictionary<string, IniSectionAccessor> _sectionCache = new Dictionary<string, IniSectionAccessor>();

	private Dictionary<string, IniDataAcessor> _files = new Dictionary<string, IniDataAcessor>();

	public static ConfigDatabase instance;

	public ConfigDatabase ()
	{
		instance = this;
	}

	public void Load(string path, string table = null)
	{
		// Any path that is not an existing file is handled as a directory.
		if (!File.Exists (path)) 
		{
			LoadDirectory (path, table);
			return;
		}

		if (table == null)
		{
			// The table name is the file name up to its first dot, so "config/items.ini" and
			// "config/items.v2.ini" both give "items".
			var splitname = path.Split(new char[] {'/', '\\'});
			var tablename = splitname[splitname.Length - 1].Split(new char[] {'.'});
			table = tablename[0];
		}

		if (_files.ContainsKey(table))
		{
			_files[table].GetData().Merge(new FileIniDataParser().ReadFile(path));
			_files[table].ProcessIncludes();
		}
		else
		{
			var table_data = new IniDataAcessor(new FileIniDataParser().ReadFile(path));
			_files.Add(table, table_data);
			// GetSection caches null for tables that did not exist yet, so the cache is emptied to
			// let those lookups resolve now.
			_sectionCache.Clear();
		}
	}

	public void LoadDirectory(string path, string table = null)
	{
		if (table == null)
		{
			var splitname = path.Split(new char[] {'/', '\\'});
			// A directory's table is its last path segment, so "config/units" gives "units".
			table = splitname [splitname.Length - 1];
		}

		var files = Directory.GetFiles (path, "*.ini", SearchOption.AllDirectories);
		var mergedData = new IniData ();

		// Sorting fixes the merge order, so the result does not depend on how the file system
		// lists files.
		files = files.OrderBy (x => x).ToArray ();

		foreach (var file in files) 
		{
			mergedData.Merge (new FileIniDataParser().ReadFile(file));
		}

		if (_files.ContainsKey (table)) 
		{
			var table_data = _files [table];
			table_data.GetData ().Merge (mergedData);
			table_data.ProcessIncludes ();
		}
		else 
		{
			var table_data = new IniDataAcessor(mergedData);
			_files.Add(table, table_data);
			_sectionCache.Clear();
		}
	}

	public void LoadDatabase()
	{
		var directories = Directory.GetDirectories (PathUtils.GetPath("config"), "*", SearchOption.TopDirectoryOnly);
		var files = Directory.GetFiles (PathUtils.GetPath("config"), "*.ini", SearchOption.TopDirectoryOnly);

		directories = directories.OrderBy (x => x).ToArray ();
		files = files.OrderBy (x => x).ToArray ();

		var combined = directories.Concat (files).ToArray<string> ();

		foreach (var item in combined) 
		{
			Load (item);
		}
	}

	public void ReloadDatabase(string path)
	{
		_files.Clear ();
		LoadDatabase ();
		// Cleared after loading so accessors built on the discarded tables are not handed out
		// again; listeners are notified only once the new data is in place.
		_sectionCache.Clear ();

		if (OnDatabaseReloaded != null) 
		{
			OnDatabaseReloaded ();
		}
	}

	public bool HaveSection(string table, string section)
	{
		var tableSource = GetTable (table);
		if (tableSource == null)
			return false;
		foreach (var sectionName in tableSource.GetSectionNames()) 
		{
			if (sectionName == section)
				return true;
		}
		return false; 
	}

	public static IniSectionAccessor GetSectionFromFile(string filename, string section)
	{
		var acc = new IniDataAcessor (new FileIniDataParser ().ReadFile (filename));
		return new IniSectionAccessor (acc, section);
	}

	public IniSectionAccessor GetSection (string table, string section = "global")
	{
		string key = table + section;
		if (_sectionCache.ContainsKey (key)) 
		{
			return _sectionCache [key];
		}

		if (_files.ContainsKey(table))
		{
			var section_c = new IniSectionAccessor(_files[table], section);
			_sectionCache.Add (key, section_c);

			return section_c;
		}

		// A missing table is cached as null, so repeated lookups return null until a new table is
		// loaded.
		_sectionCache.Add (key, null);

		return null;
	}

	public IniDataAcessor GetTable(string table)
	{
		if (_files.ContainsKey(table))
			return _files[table];

		return null;
	}

	public static ConfigDatabase GetProjectInstance ()
	{
		if (instance == null) 
		{
			// The constructor assigns instance, so the next line runs on this new object.
			var configDatabase = new ConfigDatabase ();
			instance.LoadDatabase ();
		}

		return instance;
	}
}
