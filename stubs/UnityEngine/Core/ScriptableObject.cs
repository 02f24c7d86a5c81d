// Stand-in for UnityEngine's ScriptableObject (Unity engine is not available here).
using System;

namespace UnityEngine
{
	public class ScriptableObject : Object
	{
		public static T CreateInstance<T>() where T : ScriptableObject { return (T)CreateInstance(typeof(T)); }
		public static ScriptableObject CreateInstance(Type type)
		{
			var so = (ScriptableObject)Activator.CreateInstance(type, true);
			Reflect.Call(so, "Awake");
			Reflect.Call(so, "OnEnable");
			return so;
		}
	}
}
