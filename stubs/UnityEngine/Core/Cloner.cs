// Part of the engine stand-in: Object.Instantiate as Unity's serializer does it, a deep copy with references inside the copy re-pointed.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;

namespace UnityEngine
{
	internal static class Cloner
	{
		const BindingFlags Fields = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
		static readonly Assembly engine = typeof(Object).Assembly;

		// The engine's own (native) types keep all their state in a copy; script types (the game, uFrame, iTween...) only what Unity serializes.
		static bool Native(Type t) { return t.Assembly == engine && t.Namespace != null && t.Namespace.StartsWith("UnityEngine"); }
		static readonly HashSet<Type> coreTypes = new HashSet<Type> { typeof(Object), typeof(Component), typeof(Behaviour), typeof(MonoBehaviour), typeof(Transform), typeof(RectTransform), typeof(GameObject), typeof(ScriptableObject) };

		internal static Object Clone(Object original, Transform parent, bool worldStays, Tuple<Vector3, Quaternion> placement)
		{
			if (original == null) throw new ArgumentException("The Object you want to instantiate is null.");
			var srcGo = original as GameObject ?? (original as Component)?.gameObject;
			if (srcGo == null) return CloneAsset(original);

			var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
			EngineLoop.Suspend();
			GameObject copy;
			try
			{
				copy = CopyTree(srcGo, map);
				foreach (var pair in map.ToArray())
				{
					var c = pair.Key as Component;
					if (c != null && !(c is Transform)) CopyFields(c, (Component)pair.Value, map);
				}
				copy.name = srcGo.name + "(Clone)";
				var t = copy.tf;
				if (parent != null) t.SetParent(parent, worldStays);
				if (placement != null) { t.position = placement.Item1; t.rotation = placement.Item2; }
			}
			finally { EngineLoop.Resume(); }
			return original is GameObject ? copy : (Object)map[original];
		}

		static GameObject CopyTree(GameObject src, Dictionary<object, object> map)
		{
			var g = new GameObject(src.name);
			map[src] = g;
			g.tag = src.tag;
			g.layer = src.layer;
			g.activeFlag = src.activeFlag;
			if (src.tf is RectTransform) g.ReplaceTransform(new RectTransform());
			g.tf.CopyLocal(src.tf);
			map[src.tf] = g.tf;
			foreach (var c in src.components)
			{
				if (c is Transform || c.destroyed) continue;
				var n = (Component)Activator.CreateInstance(c.GetType(), true);
				n.go = g;
				g.components.Add(n);
				map[c] = n;
				var b = n as Behaviour;
				if (b != null)
				{
					b.enabledFlag = ((Behaviour)c).enabledFlag;
					if (!g.isAsset) EngineLoop.BehaviourAdded(b);
				}
			}
			foreach (var ch in src.tf.children)
			{
				var cg = CopyTree(ch.go, map);
				cg.tf.parentTf = g.tf;
				g.tf.children.Add(cg.tf);
			}
			return g;
		}

		// A component gets the fields Unity would serialize (native types: all their fields).
		static void CopyFields(object src, object dst, Dictionary<object, object> map)
		{
			for (var t = src.GetType(); t != null && !coreTypes.Contains(t) && t != typeof(object); t = t.BaseType)
				foreach (var f in t.GetFields(Fields))
				{
					if (f.IsInitOnly && !Native(t)) continue;
					if (!Serialized(f)) continue;
					f.SetValue(dst, CopyValue(f.GetValue(src), f.FieldType, map, Native(t)));
				}
		}

		static bool Serialized(FieldInfo f)
		{
			if (f.IsNotSerialized) return false;
			if (Native(f.DeclaringType)) return true;
			if (!f.IsPublic && !f.IsDefined(typeof(SerializeField), true)) return false;
			return SerializableType(f.FieldType);
		}

		static bool SerializableType(Type t)
		{
			if (t.IsPrimitive || t.IsEnum || t == typeof(string) || t == typeof(decimal)) return true;
			if (typeof(Object).IsAssignableFrom(t)) return true;
			if (t.IsArray) return t.GetArrayRank() == 1 && SerializableType(t.GetElementType());
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return SerializableType(t.GetGenericArguments()[0]);
			if (t.IsGenericType || t.IsInterface || t.IsAbstract || typeof(Delegate).IsAssignableFrom(t)) return false;
			return Native(t) || t.IsSerializable;
		}

		static object CopyValue(object v, Type declared, Dictionary<object, object> map, bool everything)
		{
			// Here a null field stays null, and a plain object keeps its runtime type and its
			// sharing through map. Unity's serializer instead makes a fresh instance of the
			// declared type for a null serializable field, and it copies a shared object
			// separately for each field.
			if (v == null) return null;
			var t = v.GetType();
			if (t.IsValueType || v is string) return v;
			object m;
			if (map.TryGetValue(v, out m)) return m;
			if (v is Object) return v;
			var d = v as Delegate;
			if (d != null) return Repoint(d, map);
			var arr = v as Array;
			if (arr != null)
			{
				var na = Array.CreateInstance(t.GetElementType(), arr.Length);
				map[v] = na;
				for (int i = 0; i < arr.Length; i++) na.SetValue(CopyValue(arr.GetValue(i), t.GetElementType(), map, everything), i);
				return na;
			}
			if (t.IsGenericType && (t.GetGenericTypeDefinition() == typeof(List<>) || t.GetGenericTypeDefinition() == typeof(Dictionary<,>)))
			{
				var n = Activator.CreateInstance(t);
				map[v] = n;
				if (v is IDictionary)
					foreach (DictionaryEntry e in (IDictionary)v) ((IDictionary)n)[CopyValue(e.Key, null, map, everything)] = CopyValue(e.Value, null, map, everything);
				else
					foreach (var e in (IList)v) ((IList)n).Add(CopyValue(e, null, map, everything));
				return n;
			}
			if (!everything && !SerializableType(t)) return null;
			if (t.IsDefined(typeof(System.Runtime.CompilerServices.CompilerGeneratedAttribute), false)) return v;
			bool engineType = Native(t);
			if (!engineType && (!t.IsSerializable || t.Assembly == typeof(object).Assembly || t.Assembly == typeof(Uri).Assembly)) return everything ? v : null;
			object copy;
			try { copy = Activator.CreateInstance(t, true); }
			catch (MissingMethodException) { copy = FormatterServices.GetUninitializedObject(t); }
			map[v] = copy;
			for (var bt = t; bt != null && bt != typeof(object); bt = bt.BaseType)
				foreach (var f in bt.GetFields(Fields))
					if (engineType || Serialized(f))
						f.SetValue(copy, CopyValue(f.GetValue(v), f.FieldType, map, engineType));
			return copy;
		}

		static Delegate Repoint(Delegate d, Dictionary<object, object> map)
		{
			var parts = d.GetInvocationList();
			var result = new List<Delegate>();
			foreach (var p in parts)
			{
				object nt;
				if (p.Target != null && map.TryGetValue(p.Target, out nt) && !p.Method.IsStatic)
					result.Add(Delegate.CreateDelegate(p.GetType(), nt, p.Method));
				else result.Add(p);
			}
			return Delegate.Combine(result.ToArray());
		}

		// Non-scene objects (a Material, a ScriptableObject...): a copy of all fields.
		static Object CloneAsset(Object original)
		{
			// Unity calls Awake and OnEnable on a ScriptableObject copy and copies only its
			// serialized fields. This copy gets no lifecycle calls, and every field declared below
			// Object is copied.
			var t = original.GetType();
			var n = (Object)FormatterServices.GetUninitializedObject(t);
			var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
			for (var bt = t; bt != null && bt != typeof(object); bt = bt.BaseType)
				foreach (var f in bt.GetFields(Fields))
					if (f.DeclaringType != typeof(Object))
						f.SetValue(n, CopyValue(f.GetValue(original), f.FieldType, map, true));
			n.name = original.name + "(Clone)";
			return n;
		}

		sealed class ReferenceEqualityComparer : IEqualityComparer<object>
		{
			internal static readonly ReferenceEqualityComparer Instance = new ReferenceEqualityComparer();
			public new bool Equals(object a, object b) { return ReferenceEquals(a, b); }
			public int GetHashCode(object o) { return System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(o); }
		}
	}
}
