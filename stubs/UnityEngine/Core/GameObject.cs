// Stand-in for UnityEngine's GameObject (Unity engine is not available here).
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public sealed class GameObject : Object
	{
		internal readonly List<Component> components = new List<Component>();
		internal Transform tf;
		internal bool activeFlag = true;
		internal bool isAsset;
		internal bool keepOnLoad;
		string tagName = "Untagged";

		public GameObject(string name) : this(name, null) { }
		public GameObject(string name, params Type[] components)
		{
			this.name = name;
			isAsset = EngineLoop.assetDepth > 0;
			bool rect = components != null && components.Any(t => typeof(RectTransform).IsAssignableFrom(t));
			tf = rect ? new RectTransform() : new Transform();
			tf.go = this;
			this.components.Add(tf);
			EngineLoop.Register(this);
			if (components != null)
				foreach (var t in components)
					if (!typeof(Transform).IsAssignableFrom(t)) AddComponent(t);
		}

		public Transform transform { get { return tf; } }
		public GameObject gameObject { get { return this; } }
		/// <summary>
		/// Any string is kept as the tag, and null becomes "Untagged"; Unity throws for a tag not
		/// defined in the tag manager.
		/// </summary>
		public string tag { get { return tagName; } set { tagName = value ?? "Untagged"; } }
		/// <summary>
		/// Any int is stored here, while Unity accepts only layers 0 to 31.
		/// </summary>
		public int layer { get; set; }
		public bool CompareTag(string tag) { return tagName == tag; }

		public bool activeSelf { get { return activeFlag; } }
		public bool activeInHierarchy
		{
			get
			{
				for (var t = tf; t != null; t = t.parentTf)
					if (!t.go.activeFlag) return false;
				return !destroyed;
			}
		}

		public void SetActive(bool value)
		{
			if (activeFlag == value) return;
			bool was = activeInHierarchy;
			activeFlag = value;
			EngineLoop.ActiveChanged(this, was);
		}

		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
		public Component AddComponent(Type type)
		{
			if (type.IsAbstract || type.IsInterface || !typeof(Component).IsAssignableFrom(type))
				throw new ArgumentException("AddComponent: cannot add " + type);
			if (typeof(Transform).IsAssignableFrom(type))
			{
				if (type == typeof(RectTransform) && !(tf is RectTransform)) ReplaceTransform(new RectTransform());
				return tf;
			}
			foreach (RequireComponent req in type.GetCustomAttributes(typeof(RequireComponent), true))
				foreach (var rt in new[] { req.m_Type0, req.m_Type1, req.m_Type2 })
					if (rt != null && GetComponent(rt) == null) AddComponent(rt);
			var c = (Component)Activator.CreateInstance(type, true);
			c.go = this;
			components.Add(c);
			var b = c as Behaviour;
			if (b != null && !isAsset) EngineLoop.BehaviourAdded(b);
			return c;
		}

		internal void ReplaceTransform(Transform nt)
		{
			var old = tf;
			nt.go = this;
			nt.CopyLocal(old);
			nt.parentTf = old.parentTf;
			if (old.parentTf != null) old.parentTf.children[old.parentTf.children.IndexOf(old)] = nt;
			nt.children.AddRange(old.children);
			foreach (var ch in nt.children) ch.parentTf = nt;
			old.children.Clear();
			components[components.IndexOf(old)] = nt;
			old.MarkDestroyed();
			tf = nt;
		}

		public T GetComponent<T>()
		{
			foreach (var c in components)
				if (c is T && !c.destroyed) return (T)(object)c;
			return default(T);
		}
		public Component GetComponent(Type type)
		{
			foreach (var c in components)
				if (type.IsInstanceOfType(c) && !c.destroyed) return c;
			return null;
		}
		public T[] GetComponents<T>() { return components.Where(c => c is T && !c.destroyed).Cast<T>().ToArray(); }

		internal IEnumerable<GameObject> SelfAndDescendants()
		{
			yield return this;
			foreach (var ch in tf.children.ToArray())
				foreach (var g in ch.go.SelfAndDescendants()) yield return g;
		}

		public T GetComponentInChildren<T>() { return GetComponentInChildren<T>(false); }
		public T GetComponentInChildren<T>(bool includeInactive)
		{
			foreach (var g in SelfAndDescendants())
			{
				if (!includeInactive && !g.activeInHierarchy) continue;
				var c = g.GetComponent<T>();
				if (c != null) return c;
			}
			return default(T);
		}
		public T[] GetComponentsInChildren<T>() { return GetComponentsInChildren<T>(false); }
		public T[] GetComponentsInChildren<T>(bool includeInactive)
		{
			return SelfAndDescendants().Where(g => includeInactive || g.activeInHierarchy).SelectMany(g => g.GetComponents<T>()).ToArray();
		}
		public T GetComponentInParent<T>()
		{
			for (var t = tf; t != null; t = t.parentTf)
			{
				if (!t.go.activeInHierarchy) continue;
				var c = t.go.GetComponent<T>();
				if (c != null) return c;
			}
			return default(T);
		}

		public void SendMessage(string methodName) { Messages.Send(this, methodName, null, SendMessageOptions.RequireReceiver); }
		public void SendMessage(string methodName, object value) { Messages.Send(this, methodName, value, SendMessageOptions.RequireReceiver); }
		public void SendMessage(string methodName, SendMessageOptions options) { Messages.Send(this, methodName, null, options); }
		public void SendMessage(string methodName, object value, SendMessageOptions options) { Messages.Send(this, methodName, value, options); }

		public static GameObject Find(string name)
		{
			if (string.IsNullOrEmpty(name)) return null;
			bool rooted = name.StartsWith("/");
			var parts = name.Trim('/').Split('/');
			foreach (var go in EngineLoop.gameObjects)
			{
				if (go.destroyed || !go.activeInHierarchy || go.name != parts[parts.Length - 1]) continue;
				var t = go.tf;
				int i = parts.Length - 1;
				for (; i > 0; i--)
				{
					t = t.parentTf;
					if (t == null || t.go.name != parts[i - 1]) break;
				}
				if (i == 0 && (!rooted || t.parentTf == null)) return go;
			}
			return null;
		}
		public static GameObject FindGameObjectWithTag(string tag) { return FindGameObjectsWithTag(tag).FirstOrDefault(); }
		/// <summary>
		/// An undefined tag gives an empty array here, whereas Unity throws for a tag that is not
		/// defined.
		/// </summary>
		public static GameObject[] FindGameObjectsWithTag(string tag)
		{
			return EngineLoop.gameObjects.Where(g => !g.destroyed && g.tagName == tag && g.activeInHierarchy).ToArray();
		}
	}
}
