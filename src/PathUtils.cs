/*
 * Builds paths under StreamingAssets, so GetPath("config") is streamingAssetsPath combined with
 * "config".
 */
using UnityEngine;
using System.IO;

public class PathUtils
{
	public PathUtils ()
	{
		
	}


	public static string GetPath(string path)
	{
		return Path.Combine (Application.streamingAssetsPath, path);
	}
}
