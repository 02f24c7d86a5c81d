using GartaLin.Components;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace GartaLin.Host.Scenes
{
	// Helpers for the scene builders. A builder runs inside a scene load, where the engine wakes the new objects
	// (Awake, OnEnable) only once the builder returns: so objects are made and wired first, as the editor's scene file has them.
	public static class SceneKit
	{
		public static void RegisterAll()
		{
			EngineLoop.RegisterScene("splash", SplashScene.Build);
			EngineLoop.RegisterScene("init", InitScene.Build);
			EngineLoop.RegisterScene("mainmenu", MainMenuScene.Build);
			EngineLoop.RegisterScene("map", MapScene.Build); ComicsScene.Register(); EngineLoop.RegisterScene("castle", CastleScene.Build); EngineLoop.RegisterScene("leaderboards", LeaderboardsScene.Build); EngineLoop.RegisterScene("puzzle_0", PuzzleScene.Build);
			EngineLoop.RegisterScene("level0", Level0Scene.Build);
			EngineLoop.RegisterScene("level1", Level1Scene.Build);
			EngineLoop.RegisterScene("titles", TitlesScene.Build);
			Level0Buildings.Register();
			// The custom cursor's textures (CustomCursorComponent, OptionsManager.SystemCursor).
			EngineLoop.RegisterResource("Cursor/mouse_cursor", () => new Texture2D(32, 32));
			EngineLoop.RegisterResource("Cursor/mouse_cursor_small", () => new Texture2D(32, 32));
			EngineLoop.RegisterResource("FontDatabaseSettings", MainMenuScene.Fonts);
		}

		// The "Main Camera" (Camera.main), made after the EventSystem (the UI's pointer events) in the scenes that have one.
		public static GameObject MainCamera(bool eventSystem)
		{
			if (eventSystem)
				new GameObject("EventSystem").AddComponent<EventSystem>();
			var camera = new GameObject("Main Camera");
			camera.tag = "MainCamera";
			camera.AddComponent<Camera>();
			return camera;
		}

		public static GameObject Canvas()
		{
			var canvas = new GameObject("Canvas");
			canvas.AddComponent<Canvas>();
			return canvas;
		}

		public static GameObject Child(GameObject parent, string name)
		{
			var go = new GameObject(name);
			go.transform.SetParent(parent.transform, false);
			return go;
		}

		public static T Child<T>(GameObject parent, string name) where T : Component
		{
			return Child(parent, name).AddComponent<T>();
		}

		public static GameObject Rect(GameObject parent, string name)
		{
			return Child<RectTransform>(parent, name).gameObject;
		}

		// A bar: its "fill" image, and the entity that fills it.
		public static T Bar<T>(GameObject parent, string name) where T : Component
		{
			var go = Rect(parent, name);
			Child<Image>(go, "fill");
			return go.AddComponent<T>();
		}

		// A Text holding a translation key, translated by TextTranslated on Start.
		public static Text Label(GameObject parent, string name, string key)
		{
			var text = Child<Text>(parent, name);
			text.text = key;
			text.gameObject.AddComponent<TextTranslated>();
			return text;
		}

		// A button as the editor makes it (Image, Button, a "Text" label), its onClick wired to the call.
		public static Button Button(GameObject parent, string name, UnityAction call, string key = null)
		{
			var go = Child(parent, name);
			go.AddComponent<Image>();
			var button = go.AddComponent<Button>();
			if (call != null)
				button.onClick.AddListener(call);
			if (key != null)
				Label(go, "Text", key);
			return button;
		}

		// A window: CanvasGroup and the BaseWindow on the root, its contents under "window", led by a "header" when it has a key.
		public static GameObject Window(GameObject parent, string name, string headerKey, out GameObject window)
		{
			var go = Child(parent, name);
			go.AddComponent<CanvasGroup>();
			window = Child(go, "window");
			if (headerKey != null)
				Label(window, "header", headerKey);
			return go;
		}

		// A window with its BaseWindow, added right after the header (before the rest of its contents).
		public static T Window<T>(GameObject parent, string name, string headerKey, out GameObject window) where T : BaseWindow
		{
			return Window(parent, name, headerKey, out window).AddComponent<T>();
		}

		// The header, text and picture of a window that shows one thing.
		public static (Text header, Text description, Image image) Picture(GameObject window)
		{
			return (Child<Text>(window, "header"), Child<Text>(window, "description"), Child<Image>(window, "image"));
		}

		// The "window/list/Text" that UIPromptWindow and UIMessageWindow fill.
		public static Text ListText(GameObject window)
		{
			return Child<Text>(Child(window, "list"), "Text");
		}

		public static Toggle Toggle(GameObject parent, string name, string key)
		{
			var toggle = Child<Toggle>(parent, name);
			Label(toggle.gameObject, "Label", key);
			return toggle;
		}

		// A blank sprite named after the art it stands for.
		public static Sprite Sprite(string name)
		{
			var sprite = UnityEngine.Sprite.Create(new Texture2D(1, 1), new Rect(0, 0, 1, 1), Vector2.zero);
			sprite.name = name;
			return sprite;
		}

		// Types that the game keeps internal are bound by name, as the editor's scene file does.
		public static Component AddByName(GameObject go, string typeName)
		{
			return go.AddComponent(typeof(BaseWindow).Assembly.GetType(typeName, true));
		}

		// A map object: a collider on it, a sprite child for each of its states (or a sprite on it). Objects made in a
		// running level are made under an inactive holder and woken together once wired, as a scene's objects are.
		public static T Place<T>(GameObject root, string id, float x, float y, params string[] states) where T : MapEntity
		{
			var go = root != null ? Child(root, id) : new GameObject(id);
			go.transform.position = new Vector3(x, y, 0f);
			go.AddComponent<BoxCollider2D>();
			foreach (var state in states)
				Child<SpriteRenderer>(go, state).sprite = Sprite(id + "_" + state);
			if (states.Length == 0)
				go.AddComponent<SpriteRenderer>().sprite = Sprite(id);
			var entity = go.AddComponent<T>();
			entity.id = id;
			return entity;
		}

		// A path point joined to the named points of the level's path (links go both ways; none: a path of its own).
		public static PathPoint Point(PathData path, string name, float x, float y, params string[] links)
		{
			var point = Child<PathPoint>(path.gameObject, name);
			point.transform.position = new Vector3(x, y, 0f);
			foreach (var link in links)
				point.links.Add(path.transform.Find(link).GetComponent<PathPoint>());
			return point;
		}
	}
}
