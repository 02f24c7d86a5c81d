/*
 * Builds a level scene from code. BuildLevel makes the camera and a Kernel object that holds each
 * service as a named child, then the canvas with its HUD and windows. It hands a new empty "root"
 * object to the map callback, and ends with MetaParts and the GameScene. Some services get their
 * UI through direct fields: LevelRuleController gets its panels, SpellService its tutorial window
 * and PauseService its buttons. Other UI only gets the names that services look up. The map
 * builders find "Kernel" and "Canvas" by name, so both must exist before map runs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GartaLin.Classes;
using GartaLin.Components;
using GartaLin.Services;
using uFrame.Kernel;
using UnityEngine;
using UnityEngine.UI;
using UnityStandardAssets.ImageEffects;

namespace GartaLin.Host.Scenes
{
	// "level0", the map's first level: the kernel with the level's services in the editor's order (PoolService first,
	// GoalService before LevelRuleController: the briefing reads the goals), the HUD and windows they find by name or
	// are wired to, the camera, the map, and the GameScene root (made last: it announces the scene once all is set up).
	public static class Level0Scene
	{
		public static void Build()
		{
			// For level 0 the scene object is named "level0" and gets levelNumber 0, and Map fills
			// the root.
			BuildLevel(0, Map);
		}

		/// <summary>
		/// The level number sets only the GameScene's name and settings. The map callback must put
		/// all map content under the root it is given.
		/// </summary>
		public static void BuildLevel(int level, Action<GameObject> map)
		{
			// The Blur effect is added but disabled, so the level draws unblurred until something
			// enables it.
			SceneKit.MainCamera(eventSystem: true).AddComponent<Blur>().enabled = false;

			var kernel = new GameObject("Kernel");
			kernel.AddComponent<uFrameKernel>();
			SceneKit.Child<PoolService>(kernel, "PoolService").createdGameObjects = new List<GameObject>();
			SceneKit.Child<InputService>(kernel, "InputService");
			SceneKit.Child<LevelSettingsService>(kernel, "LevelSettingsService");
			SceneKit.Child<ResourceManager>(kernel, "ResourceManager");
			SceneKit.Child<WorkerManager>(kernel, "WorkerManager");
			var equipment = SceneKit.Child<EquipmentService>(kernel, "EquipmentService");
			// There is one sprite per eEquipmentType name, in enum order, each looked up by its
			// lowercased name. For example, a CLOCK value reads the sprite "clock" at CLOCK's
			// index.
			equipment.sprites = Enum.GetNames(typeof(EquipmentService.eEquipmentType)).Select(n => SceneKit.Sprite(n.ToLower())).ToArray();
			var spells = SceneKit.Child<SpellService>(kernel, "SpellService");
			var attention = SceneKit.Child<AttentionService>(kernel, "AttentionService");
			// The AttentionEntity child under the service is stored as its original.
			attention.original = SceneKit.Child<AttentionEntity>(attention.gameObject, "attention");
			SceneKit.Child<HintService>(kernel, "HintService");
			SceneKit.Child<GoalService>(kernel, "GoalService");
			var rules = SceneKit.Child<LevelRuleController>(kernel, "LevelRuleController");
			SceneKit.Child<LevelTimeService>(kernel, "LevelTimeService");
			SceneKit.Child<ScoreService>(kernel, "ScoreService");
			var pause = SceneKit.Child<PauseService>(kernel, "PauseService");
			// This loader's child is named "SystemLoader", not after its type.
			SceneKit.Child<PathServiceLoader>(kernel, "SystemLoader");

			var canvas = SceneKit.Canvas();
			Hud(canvas);
			// The briefing, start, win and lose panels are all wired into LevelRuleController by
			// field rather than found by name.
			rules.uiBriefingPanel = Briefing(canvas);
			spells.spellTutorialWindow = SpellTutorial(canvas);
			rules.uiStartPanel = Panel<UIStartPanel>(canvas, "ui-start-panel", "ui.startpanel.text");
			rules.uiWinPanel = WinPanel(canvas);
			rules.uiLosePanel = Panel<UILosePanel>(canvas, "ui-lose-panel", "ui.losepanel.text");
			// The pause buttons are made without click actions; PauseService only receives
			// references to them.
			PausePanel(canvas, pause);
			// The options window and the prompt come from the main menu scene's builders.
			MainMenuScene.BuildOptions(canvas);
			MainMenuScene.BuildPrompt(canvas);

			// The whole UI must exist before this call, because the map builders look up the
			// canvas and the kernel's services.
			map(new GameObject("root"));

			MetaParts.Level(kernel, canvas);
			var scene = new GameObject("level" + level).AddComponent<GameScene>();
			scene.Settings = new GameSceneSettings { levelNumber = level };
		}

		// The HUD the services find by name in their Setup, and the resource and spell panels.
		static void Hud(GameObject canvas)
		{
			SceneKit.Button(canvas, "ui-menu-button", null);
			// The score text starts at "0".
			SceneKit.Child<Text>(canvas, "ui-score-text").text = "0";

			var goals = SceneKit.Rect(canvas, "goals-panel");
			// The goals panel carries the "HideOnPause" tag.
			goals.tag = "HideOnPause";
			// A single goal row. Its Text holds the mark-image, and its Image holds the normal and
			// checked pictures.
			var goal = SceneKit.Rect(goals, "goal");
			goal.AddComponent<CanvasGroup>();
			goal.AddComponent<LayoutElement>();
			goal.AddComponent<Animator>();
			SceneKit.Child<Image>(SceneKit.Child<Text>(goal, "Text").gameObject, "mark-image");
			var goalImage = SceneKit.Rect(goal, "Image");
			SceneKit.Child<Image>(goalImage, "normal");
			SceneKit.Child<Image>(goalImage, "checked");
			goal.AddComponent<UIGoalEntity>();

			var time = SceneKit.Rect(canvas, "level-time-panel");
			time.AddComponent<CanvasGroup>();
			SceneKit.Child<Image>(time, "fill");
			// Each medal, gold and silver, has an off image and an on image.
			foreach (var medal in new[] { "gold", "silver" })
			{
				var m = SceneKit.Rect(time, medal);
				SceneKit.Child<Image>(m, "off");
				SceneKit.Child<Image>(m, "on");
			}
			var freeze = SceneKit.Child<Image>(time, "freeze").gameObject;
			freeze.AddComponent<Animator>();
			SceneKit.Child<ParticleSystem>(freeze, "appear_particles");
			SceneKit.Child<ParticleSystem>(freeze, "disappear_particles");
			SceneKit.Child<UIImageFlash>(SceneKit.Rect(canvas, "ui-daytime"), "fill");

			// UIResourceManager makes a slot of each child, typed by its index (FOOD, MATERIALS, GOLD); the last two
			// are the level's additional resources. Its backgrounds are outside it.
			var panel = SceneKit.Rect(canvas, "resource-panel");
			var resources = SceneKit.Rect(panel, "resources");
			// Five slots are made. Slot 1 casts to (Resource.eType)1 and loads that name in
			// lowercase. Slots 3 and 4 load "none".
			for (int i = 0; i < 5; i++)
			{
				var slot = SceneKit.Rect(resources, "slot" + i);
				SceneKit.Child<Image>(slot, "Image").sprite = SceneKit.Sprite(i < 3 ? ((Resource.eType)i).ToString().ToLower() : "none");
				SceneKit.Child<Text>(slot, "Text").text = "0";
				SceneKit.Child<ParticleSystem>(SceneKit.Child(slot, "fx-stars-bonus"), "stars");
			}
			// The manager sits on the "resources" child. Its three backgrounds are siblings on the
			// panel.
			var manager = resources.AddComponent<UIResourceManager>();
			manager.normal = SceneKit.Child<Image>(panel, "normal").gameObject;
			manager.plus1 = SceneKit.Child<Image>(panel, "plus1").gameObject;
			manager.plus2 = SceneKit.Child<Image>(panel, "plus2").gameObject;

			var hint = SceneKit.Rect(canvas, "ui-hint");
			hint.AddComponent<CanvasGroup>();
			SceneKit.Child<Text>(hint, "header");
			SceneKit.Child<Text>(hint, "description");
			var container = SceneKit.Child(hint, "container");
			foreach (var row in new[] { "require", "produce", "willproduce", "stack" })
			{
				var r = SceneKit.Child(container, row);
				// The "willproduce" row gets "will-produce-text"; every other row gets its own
				// name plus "-text", such as "require-text".
				SceneKit.Child<Text>(r, row == "willproduce" ? "will-produce-text" : row + "-text");
				r.AddComponent<UIHintResources>();
			}

			// The spell panel on the kernel's UICanvas, as in the editor's scene: GoldFishEntity finds its bar by that path.
			var uiCanvas = SceneKit.Rect(GameObject.Find("Kernel"), "UICanvas");
			uiCanvas.AddComponent<Canvas>();
			var spells = SceneKit.Rect(uiCanvas, "ui-spell-panel");
			var spellPanel = spells.AddComponent<UISpellPanel>();
			spellPanel.fillImage = SceneKit.Child<Image>(SceneKit.Rect(spells, "spell-bar"), "fill-bar");
			var slots = SceneKit.Rect(spells, "slots");
			// There are exactly three slots, each given its index in slotIdx (0 to 2) and its own
			// active and inactive images.
			spellPanel.slots = new UISpellSlot[3];
			for (int i = 0; i < 3; i++)
			{
				var slot = SceneKit.Rect(slots, "slot" + i);
				var inactive = SceneKit.Child<Image>(slot, "inactive");
				var active = SceneKit.Child<Image>(slot, "active");
				var hintGo = SceneKit.Child(slot, "hint");
				hintGo.AddComponent<CanvasGroup>();
				SceneKit.Child<Text>(hintGo, "Text");
				spellPanel.slots[i] = slot.AddComponent<UISpellSlot>();
				spellPanel.slots[i].slotIdx = i;
				spellPanel.slots[i].active = active;
				spellPanel.slots[i].inactive = inactive;
			}
			// OnSprites and OffSprites share eSpellType's order. Each spell loads its lowercased
			// name plus "_on" or "_off".
			var names = Enum.GetNames(typeof(eSpellType)).Select(n => n.ToLower()).ToArray();
			spellPanel.OnSprites = names.Select(n => SceneKit.Sprite(n + "_on")).ToArray();
			spellPanel.OffSprites = names.Select(n => SceneKit.Sprite(n + "_off")).ToArray();
		}

		// A window that is its own CanvasGroup, with a full-screen image (a click anywhere) and a text.
		static T Panel<T>(GameObject canvas, string name, string key) where T : BaseWindow
		{
			var image = SceneKit.Child<Image>(canvas, name);
			// The size and position come from the screen at build time. On a 1920×1080 screen the
			// image is 1920×1080 and anchored at (960, 540).
			image.rectTransform.sizeDelta = new Vector2(Screen.width, Screen.height);
			image.rectTransform.anchoredPosition = new Vector2(Screen.width / 2f, Screen.height / 2f);
			image.gameObject.AddComponent<CanvasGroup>();
			SceneKit.Label(image.gameObject, "Text", key);
			// The window component is added last, after its CanvasGroup and text.
			return image.gameObject.AddComponent<T>();
		}

		// Header, then a row for each goal (rows past the level's goals are hidden); a button closes it.
		static UIBriefingPanel Briefing(GameObject canvas)
		{
			var root = SceneKit.Child(canvas, "ui-briefing");
			root.AddComponent<CanvasGroup>();
			var main = SceneKit.Child(root, "main_container");
			SceneKit.Child<Text>(main, "header_text");
			var goals = SceneKit.Child(SceneKit.Child(main, "container"), "goals");
			// Four goal rows are always made, each with a Text.
			for (int i = 0; i < 4; i++)
				SceneKit.Child<Text>(SceneKit.Child(goals, "goal" + i), "Text");
			// The panel component must exist before the button, since its Close method is the
			// button's action.
			var briefing = root.AddComponent<UIBriefingPanel>();
			SceneKit.Button(main, "briefing-start", briefing.Close, "ui.briefing.start");
			return briefing;
		}

		static UISpellTutorialWindow SpellTutorial(GameObject canvas)
		{
			// Window returns the window component and puts the inner window object in an out
			// parameter. Picture fills the header, description and image.
			var tutorial = SceneKit.Window<UISpellTutorialWindow>(canvas, "ui-spell-tutorial", null, out var window);
			(tutorial.header, tutorial.description, tutorial.image) = SceneKit.Picture(window);
			SceneKit.Button(window, "spell-tutorial-close", tutorial.Close, "ui.common.ok");
			return tutorial;
		}

		static UIWinPanel WinPanel(GameObject canvas)
		{
			var root = SceneKit.Window(canvas, "ui-win-panel", null, out var window);
			// The black backdrop hangs under the root, beside the inner window.
			SceneKit.Child(root, "black-panel").AddComponent<CanvasGroup>();
			SceneKit.Label(window, "header", "ui.winpanel.header");
			var stars = SceneKit.Child(window, "stars");
			var win = root.AddComponent<UIWinPanel>();
			// star1 to star3 fill stars[0] to stars[2], in that order.
			win.stars = Enumerable.Range(1, 3).Select(i => SceneKit.Child<Image>(stars, "star" + i)).ToArray();
			win.currentTimeText = SceneKit.Child<Text>(window, "time");
			win.bestTimeText = SceneKit.Child<Text>(window, "time-points");
			win.bestResourcesText = SceneKit.Child<Text>(window, "resource-points");
			win.allPointsText = SceneKit.Child<Text>(window, "all-points");
			// The win panel has a single puzzle piece.
			win.puzzleObjects = new[] { SceneKit.Child<Image>(window, "puzzle-piece").gameObject };
			SceneKit.Button(window, "win-map", win.ExitMap, "ui.winpanel.map");
			SceneKit.Button(window, "win-restart", win.Restart, "ui.winpanel.restart");
			return win;
		}

		static void PausePanel(GameObject canvas, PauseService pause)
		{
			var root = SceneKit.Child(canvas, "ui-pause-panel");
			SceneKit.Label(root, "header", "ui.pause.header");
			pause.btnContinue = SceneKit.Button(root, "pause-continue", null, "ui.pause.continue");
			pause.btnOptions = SceneKit.Button(root, "pause-options", null, "ui.mainmenu.options");
			pause.btnRestart = SceneKit.Button(root, "pause-restart", null, "ui.pause.restart");
			pause.btnMap = SceneKit.Button(root, "pause-map", null, "ui.pause.map");
			pause.btnMenu = SceneKit.Button(root, "pause-menu", null, "ui.pause.menu");
			pause.btnSkip = SceneKit.Button(root, "pause-skip", null, "ui.pause.skip");
		}

		// The walk graph: three points in a row (a link goes both ways).
		public static PathData Road(GameObject root)
		{
			// Each point's last argument names a point it links to. point1 links to point0, and
			// point2 links to point1.
			var path = SceneKit.Child<PathData>(root, "PathData");
			SceneKit.Point(path, "point0", -2f, -1f);
			SceneKit.Point(path, "point1", 0f, -1f, "point0");
			SceneKit.Point(path, "point2", 2f, -1f, "point1");
			return path;
		}

		static void Map(GameObject root)
		{
			// The road comes first because the map's points link to point0 and point2.
			// Level0Map.Build comes before Level0Spells, whose shrine and chest link to point-main
			// and point-exit. Level0Script comes after the builders, since it looks up the tree,
			// the storage and the scenery under root.
			var path = Road(root);
			Level0Map.Build(root, path);
			Level0Characters.Build(root, path);
			Level0Buildings.Build(root, path);
			Level0Feedback.Build(root, path);
			Level0Spells.Build(root, path);
			Level0Tools.Build();
			Level0Script.Build(root);
			// The guid the level's goals name it by (levelbalance [level_0_house]).
			root.transform.Find("hut").GetComponent<Entity>().guid = "hut";
		}
	}
}
