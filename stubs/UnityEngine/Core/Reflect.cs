// Part of the engine stand-in: finds and calls Unity's message methods (Awake, Update, SendMessage targets...) by reflection.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	internal static class Reflect
	{
		const BindingFlags Flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
		static readonly Dictionary<(Type, string, int), MethodInfo> cache = new Dictionary<(Type, string, int), MethodInfo>();

		// The most derived method with that name and number of parameters (private ones of base classes too).
		internal static MethodInfo FindMethod(Type type, string name, int paramCount)
		{
			var key = (type, name, paramCount);
			MethodInfo mi;
			if (cache.TryGetValue(key, out mi)) return mi;
			for (var t = type; t != null && t != typeof(object) && mi == null; t = t.BaseType)
				foreach (var m in t.GetMethods(Flags))
					if (m.Name == name && m.GetParameters().Length == paramCount && !m.IsGenericMethodDefinition) { mi = m; break; }
			cache[key] = mi;
			return mi;
		}

		internal static object Call(object target, string name)
		{
			var mi = FindMethod(target.GetType(), name, 0);
			return mi == null ? null : Invoke(mi, target, null);
		}

		internal static object Invoke(MethodInfo mi, object target, object[] args)
		{
			try { return mi.Invoke(target, args); }
			catch (TargetInvocationException e) { Debug.LogException(e.InnerException ?? e); }
			return null;
		}
	}

	internal static class Messages
	{
		const BindingFlags Flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
		static readonly Dictionary<(Type, string, Type), MethodInfo> cache = new Dictionary<(Type, string, Type), MethodInfo>();

		internal static void Send(GameObject go, string name, object value, SendMessageOptions options)
		{
			bool any = go.activeInHierarchy && Deliver(go, name, value);
			if (!any && options == SendMessageOptions.RequireReceiver) Debug.LogError("SendMessage " + name + " has no receiver!");
		}

		static bool Deliver(GameObject go, string name, object value)
		{
			bool any = false;
			foreach (var c in go.components.ToArray())
			{
				if (c.destroyed) continue;
				var key = (c.GetType(), name, value != null ? value.GetType() : null);
				MethodInfo mi;
				if (!cache.TryGetValue(key, out mi)) cache[key] = mi = Pick(c.GetType(), name, value);
				if (mi == null) continue;
				any = true;
				var ps = mi.GetParameters();
				Reflect.Invoke(mi, c, ps.Length == 0 ? null : new[] { value ?? (ps[0].ParameterType.IsValueType ? Activator.CreateInstance(ps[0].ParameterType) : null) });
			}
			return any;
		}

		static MethodInfo Pick(Type type, string name, object value)
		{
			for (var t = type; t != null && t != typeof(object); t = t.BaseType)
			{
				MethodInfo one = null, zero = null;
				foreach (var m in t.GetMethods(Flags | BindingFlags.DeclaredOnly))
				{
					if (m.Name != name || m.IsGenericMethodDefinition) continue;
					var ps = m.GetParameters();
					if (ps.Length == 1 && one == null && (value == null || ps[0].ParameterType.IsInstanceOfType(value))) one = m;
					if (ps.Length == 0 && zero == null) zero = m;
				}
				var pick = value != null ? one ?? zero : zero ?? one;
				if (pick != null) return pick;
			}
			return null;
		}
	}
}
