// Host API of the engine stand-in: runs Unity's frame loop, scenes and object lifecycle (Unity engine is not available here).
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public static class EngineLoop
	{
		internal static readonly List<GameObject> gameObjects = new List<GameObject>();
		internal static readonly List<Behaviour> behaviours = new List<Behaviour>();
		internal static readonly Dictionary<string, Action> sceneBuilders = new Dictionary<string, Action>();
		internal static readonly List<string> sceneOrder = new List<string>();
		internal static readonly Dictionary<string, Func<Object>> resourceMakers = new Dictionary<string, Func<Object>>(StringComparer.OrdinalIgnoreCase);
		internal static readonly List<string> openedUrls = new List<string>();
		static readonly List<KeyValuePair<Object, float>> pendingDestroys = new List<KeyValuePair<Object, float>>();
		static readonly List<Behaviour> pendingAwake = new List<Behaviour>();
		static string pendingScene;
		static int suspendDepth;
		internal static int assetDepth;
		internal static bool inFrame;

		public static void RegisterScene(string name, Action build)
		{
			if (!sceneOrder.Contains(name)) sceneOrder.Add(name);
			sceneBuilders[name] = build;
		}
		public static void RegisterResource(string path, Func<Object> make) { resourceMakers[path] = make; }
		public static bool QuitRequested { get; internal set; }
		// The game runs as in the editor's play mode (Application.isEditor): its editor-only tools work. Reset clears it.
		public static bool InEditor { get; set; }
		public static IList<string> OpenedUrls { get { return openedUrls; } }
		public static IEnumerable<GameObject> RootObjects
		{
			get { return gameObjects.Where(g => !g.destroyed && g.tf.parentTf == null).ToArray(); }
		}

		// Builds an asset (a prefab) outside the scene: no lifecycle runs on it and Find does not see it; Instantiate copies it into the scene.
		public static T CreateAsset<T>(Func<T> make) where T : Object
		{
			assetDepth++;
			try { return make(); }
			finally { assetDepth--; }
		}

		public static void Frame(float deltaTime = 1f / 30f)
		{
			inFrame = true;
			try
			{
				// Unlike Unity's player loop, a frame here has no FixedUpdate, physics or
				// rendering step. It runs Start, Update, coroutines, LateUpdate, OnGUI,
				// end-of-frame coroutines, then due destroys and a requested scene load.
				Time.Advance(deltaTime);
				foreach (var b in behaviours.ToArray())
				{
					if (b.destroyed || b.started || !b.enableCalled) continue;
					b.started = true;
					var r = Reflect.Call(b, "Start");
					var routine = r as System.Collections.IEnumerator;
					var mb = b as MonoBehaviour;
					if (routine != null && mb != null && !mb.destroyed && mb.gameObject.activeInHierarchy) Coroutines.Start(mb, routine, "Start");
				}
				foreach (var b in behaviours.ToArray())
					if (b.started && b.enableCalled && !b.destroyed) Reflect.Call(b, "Update");
				Coroutines.Run(false);
				foreach (var b in behaviours.ToArray())
					if (b.started && b.enableCalled && !b.destroyed) Reflect.Call(b, "LateUpdate");
				OnGUI();
				Coroutines.Run(true);
				RunDestroys();
				if (pendingScene != null)
				{
					var s = pendingScene;
					pendingScene = null;
					LoadSceneNow(s);
				}
			}
			finally
			{
				inFrame = false;
				Input.EndFrame();
			}
		}

		// A KeyDown event for each key pressed and each character typed this frame, then a Repaint, each to every OnGUI.
		static void OnGUI()
		{
			// Unity also sends a Layout event before each event, and it sends mouse events. Here
			// OnGUI gets only these KeyDown events and one Repaint.
			var events = Input.KeysDown.Select(k => new Event { type = EventType.KeyDown, keyCode = k })
				.Concat(Input.inputString.Select(c => new Event { type = EventType.KeyDown, character = c }))
				.Concat(new[] { new Event { type = EventType.Repaint } });
			var guis = behaviours.Where(b => b.started && b.enableCalled && Reflect.FindMethod(b.GetType(), "OnGUI", 0) != null).ToArray();
			GUI.drawn.Clear();
			foreach (var e in events)
				foreach (var b in guis)
					if (!b.destroyed)
					{
						Event.current = e;
						Reflect.Call(b, "OnGUI");
					}
		}

		// What the GUI drew in the last frame (OnGUI's boxes, labels and text fields), for the host to print.
		public static IList<string> GuiDrawn { get { return GUI.drawn; } }

		public static void Run(float seconds, float deltaTime = 1f / 30f)
		{
			for (float t = 0f; t < seconds - 1e-4f; t += deltaTime)
				Frame(deltaTime);
		}

		public static void Reset()
		{
			foreach (var g in RootObjects) DestroyNow(g);
			pendingDestroys.Clear();
			pendingAwake.Clear();
			pendingScene = null;
			suspendDepth = 0;
			Coroutines.Clear();
			Resources.ClearCache();
			Time.Reset();
			Input.Clear();
			Application.loadedLevelName = "";
			QuitRequested = false;
			InEditor = false;
			openedUrls.Clear();
		}

		// ---- scenes ----
		internal static void RequestScene(string name)
		{
			if (inFrame) pendingScene = name;
			else LoadSceneNow(name);
		}

		static void LoadSceneNow(string name)
		{
			foreach (var g in RootObjects)
				if (!g.keepOnLoad) DestroyNow(g);
			for (int i = pendingDestroys.Count - 1; i >= 0; i--)
				if (pendingDestroys[i].Key.destroyed) pendingDestroys.RemoveAt(i);
			Application.loadedLevelName = name;
			Action build;
			// An unregistered name still clears the current scene and leaves it empty. Unity
			// instead logs an error and keeps the loaded scene.
			if (!sceneBuilders.TryGetValue(name, out build))
			{
				Debug.Log("Scene '" + name + "' has no builder: loaded an empty scene.");
				return;
			}
			Suspend();
			try { build(); }
			finally { Resume(); }
		}

		// ---- lifecycle ----
		internal static void Register(GameObject go) { if (!go.isAsset) gameObjects.Add(go); }

		internal static void Suspend() { suspendDepth++; }
		internal static void Resume()
		{
			if (--suspendDepth > 0) return;
			var list = pendingAwake.ToArray();
			pendingAwake.Clear();
			foreach (var b in list)
				if (!b.destroyed && b.go.activeInHierarchy) Activate(b);
		}

		internal static void BehaviourAdded(Behaviour b)
		{
			behaviours.Add(b);
			if (!b.go.activeInHierarchy) return;
			if (suspendDepth > 0) pendingAwake.Add(b);
			else Activate(b);
		}

		static void Activate(Behaviour b)
		{
			if (!b.awoken)
			{
				b.awoken = true;
				Reflect.Call(b, "Awake");
			}
			if (b.enabledFlag && !b.enableCalled && !b.destroyed && b.go.activeInHierarchy)
			{
				b.enableCalled = true;
				Reflect.Call(b, "OnEnable");
			}
		}

		static void Deactivate(Behaviour b, bool stopCoroutines)
		{
			if (b.enableCalled)
			{
				b.enableCalled = false;
				Reflect.Call(b, "OnDisable");
			}
			var mb = b as MonoBehaviour;
			if (stopCoroutines && mb != null) Coroutines.Stop(mb, c => true);
		}

		internal static void EnabledChanged(Behaviour b)
		{
			if (b.destroyed || b.go == null || b.go.isAsset || !b.awoken) return;
			if (b.enabledFlag) Activate(b);
			else Deactivate(b, false);
		}

		internal static void ActiveChanged(GameObject go, bool wasActive)
		{
			if (go.isAsset || go.destroyed) return;
			bool now = go.activeInHierarchy;
			if (now != wasActive) Propagate(go, now, true);
		}

		static void Propagate(GameObject g, bool now, bool first)
		{
			if (!first && !g.activeFlag) return;
			foreach (var c in g.components.ToArray())
			{
				var b = c as Behaviour;
				if (b == null || b.destroyed) continue;
				if (!now) Deactivate(b, true);
				else if (suspendDepth > 0) pendingAwake.Add(b);
				else Activate(b);
			}
			foreach (var ch in g.tf.children.ToArray()) Propagate(ch.go, now, false);
		}

		// ---- destruction ----
		internal static void ScheduleDestroy(Object obj, float delay)
		{
			pendingDestroys.Add(new KeyValuePair<Object, float>(obj, Time.time + delay));
		}

		static void RunDestroys()
		{
			var due = pendingDestroys.Where(p => p.Value <= Time.time + 1e-5f).ToList();
			pendingDestroys.RemoveAll(p => due.Contains(p));
			foreach (var p in due) DestroyNow(p.Key);
		}

		internal static void DestroyNow(Object obj)
		{
			if (obj == null) return;
			var go = obj as GameObject;
			if (go != null)
			{
				var all = go.SelfAndDescendants().ToList();
				bool active = go.activeInHierarchy;
				foreach (var g in all)
					foreach (var c in g.components.ToArray())
					{
						var b = c as Behaviour;
						if (b != null && !b.destroyed && active) Deactivate(b, true);
					}
				foreach (var g in all)
					foreach (var c in g.components.ToArray())
						DestroyComponent(c);
				if (go.tf.parentTf != null) go.tf.parentTf.children.Remove(go.tf);
				foreach (var g in all)
				{
					g.MarkDestroyed();
					gameObjects.Remove(g);
				}
				return;
			}
			var comp = obj as Component;
			if (comp != null)
			{
				if (comp is Transform) { Debug.LogError("Destroying the transform component is not permitted. Destroy the GameObject instead."); return; }
				var b = comp as Behaviour;
				if (b != null && !b.destroyed) Deactivate(b, true);
				DestroyComponent(comp);
				comp.go.components.Remove(comp);
				return;
			}
			Reflect.Call(obj, "OnDestroy");
			obj.MarkDestroyed();
		}

		static void DestroyComponent(Component c)
		{
			if (c.destroyed) return;
			var b = c as Behaviour;
			if (b != null)
			{
				if (b.awoken) Reflect.Call(b, "OnDestroy");
				var mb = b as MonoBehaviour;
				if (mb != null) Coroutines.Stop(mb, x => true);
				behaviours.Remove(b);
			}
			c.MarkDestroyed();
		}
	}
}
