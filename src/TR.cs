/*
 * Wrappers over TranslationsDataBase.GetString, where _ falls back to the key itself and
 * emptydefault falls back to an empty string.
 */
using UnityEngine;

public class TR
{
	public TR ()
	{

	}

	public static string _ (string key)
	{
		return TranslationsDataBase.GetString (key);
	}

	public static string emptydefault (string key)
	{
		return TranslationsDataBase.GetString (key, string.Empty);
	}
}
