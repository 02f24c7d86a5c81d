/*
 * Resolves a Resources path to a Sprite and caches the result per path. It prefers the first
 * sprite asset at the path, and otherwise wraps a Texture2D in a new full-size sprite pivoted at
 * its centre.
 */
using System.Collections.Generic;
using UnityEngine;

namespace GartaLin.Utils
{
	public static class SpriteDatabase
	{
		static Dictionary<string, Sprite> cache = new Dictionary<string, Sprite>();

		public static Sprite GetSprite(string path)
		{
			if (cache.ContainsKey (path))
				return cache [path];

			var sprites = Resources.LoadAll<Sprite> (path);
			if (sprites.Length > 0) 
			{
				cache.Add (path, sprites [0]);
				return sprites [0];
			}

			var texture = Resources.Load (path) as Texture2D;

			Sprite result = null;

			if (texture != null)
				result = Sprite.Create (texture, new Rect (0, 0, texture.width, texture.height), Vector2.one * 0.5f);

			// Null is cached too, so a missing path is not searched again.
			cache.Add (path, result);
			return result;
		}
	}
}
