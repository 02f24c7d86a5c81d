// Stand-in for UnityEngine's Resources: what the host registered, otherwise a blank asset named after the path (Unity engine is not available here).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;

namespace UnityEngine
{
	public class Resources
	{
		static readonly Dictionary<string, Object> cache = new Dictionary<string, Object>(StringComparer.OrdinalIgnoreCase);
		static readonly HashSet<string> reported = new HashSet<string>();

		public static Object Load(string path) { return Load(path, typeof(Object)); }
		public static T Load<T>(string path) where T : Object { return (T)Load(path, typeof(T)); }
		public static Object Load(string path, Type type)
		{
			var o = Registered(path);
			if (o != null)
			{
				if (o is GameObject && typeof(Component).IsAssignableFrom(type)) return ((GameObject)o).GetComponent(type);
				return type.IsInstanceOfType(o) ? o : null;
			}
			// An untyped load with nothing registered logs a warning here; Unity returns null
			// without one.
			if (type == typeof(Object))
			{
				if (reported.Add(path)) Debug.LogWarning("Resources.Load: nothing registered at '" + path + "'");
				return null;
			}
			// A typed load with nothing registered makes and caches a blank asset named after the
			// path, unlike Unity, which returns null.
			var key = path + "|" + type.FullName;
			if (!cache.TryGetValue(key, out o) || o == null) cache[key] = o = Blank(type, path);
			return o;
		}

		public static T[] LoadAll<T>(string path) where T : Object
		{
			var prefix = path.TrimEnd('/') + "/";
			var found = EngineLoop.resourceMakers.Keys
				.Where(k => string.Equals(k, path, StringComparison.OrdinalIgnoreCase) || k.StartsWith(prefix, StringComparison.OrdinalIgnoreCase))
				.OrderBy(k => k, StringComparer.Ordinal)
				.Select(Registered).OfType<T>().ToArray();
			if (found.Length > 0) return found;
			// Unity gives an empty array when nothing matches; this stub falls back to the one
			// blank asset from Load.
			var blank = Load<T>(path);
			return blank != null ? new[] { blank } : new T[0];
		}

		static Object Registered(string path)
		{
			Func<Object> make;
			if (!EngineLoop.resourceMakers.TryGetValue(path, out make)) return null;
			Object o;
			if (!cache.TryGetValue(path, out o) || o == null)
			{
				cache[path] = o = EngineLoop.CreateAsset(make);
				if (o != null) o.name = LastPart(path);
			}
			return o;
		}

		static string LastPart(string path) { return path.Substring(path.LastIndexOf('/') + 1); }

		static Object Blank(Type type, string path)
		{
			var name = LastPart(path);
			Object o;
			if (type == typeof(GameObject)) o = EngineLoop.CreateAsset(() => new GameObject(name));
			else if (typeof(Component).IsAssignableFrom(type)) o = EngineLoop.CreateAsset(() => new GameObject(name).AddComponent(type));
			else if (typeof(ScriptableObject).IsAssignableFrom(type)) o = ScriptableObject.CreateInstance(type);
			else if (type.IsAbstract) return null;
			else if (type.GetConstructor(System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null) o = (Object)Activator.CreateInstance(type, true);
			else o = (Object)FormatterServices.GetUninitializedObject(type);
			o.name = name;
			return o;
		}

		internal static void ClearCache() { cache.Clear(); reported.Clear(); }
	}
}
