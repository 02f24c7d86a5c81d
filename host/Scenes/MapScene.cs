using Assets.Game.Components;
using GartaLin.Components;
using GartaLin.Services;
using UnityEngine;
using UnityEngine.UI;

namespace GartaLin.Host.Scenes
{
	// "map": UIGlobalMapWindow over a scrolled strip of level buttons (level0…level9, then the comics1 and puzzle_0
	// buttons, as the window sorts them), the score, the scroll arrows and roll buttons, the castle, leaderboard, main
	// menu and play buttons, the achievements, and the hint box that the buttons and achievements show on hover.
	public static class MapScene
	{
		// One image a UILevelMapAdvancedButton.eLevelState, in its order.
		static readonly string[] States = { "stars0", "stars1", "stars2", "stars3", "bonus", "locked", "open" };

		static readonly string[] Achievements =
			{ "achievement_level_0", "achievement_gold", "achievement_puzzle", "achievement_fast_orders", "achievement_no_cancel" };

		public static void Build()
		{
			SceneKit.MainCamera(eventSystem: false);
			// The marker that follows the selected button.
			new GameObject("fx-icon-loop");

			var canvas = SceneKit.Canvas();
			var root = SceneKit.Child(canvas, "global-map");

			var scroll = SceneKit.Child<RectTransform>(root, "scroll").gameObject.AddComponent<ScrollRect>();
			scroll.GetComponent<RectTransform>().sizeDelta = new Vector2(1920, 1080);
			scroll.gameObject.AddComponent<UIScrollCenter>();
			scroll.content = SceneKit.Child(scroll.gameObject, "content").AddComponent<RectTransform>();
			scroll.content.sizeDelta = new Vector2(5000, 1080);
			for (int i = 0; i < 10; i++)
				LevelButton(scroll.content, "level" + i, i);
			LevelButton(scroll.content, "comics1", 10).isComics = true;
			var puzzle = LevelButton(scroll.content, "puzzle_0", 11);
			puzzle.isPuzzle = true;
			puzzle.puzzleName = "puzzle_name_0";

			var map = root.AddComponent<UIGlobalMapWindow>();
			map.scrollRect = scroll;
			map.scoreText = SceneKit.Child<Text>(root, "score");
			map.arrowLeft = SceneKit.Child<Image>(root, "arrow-left");
			map.arrowRight = SceneKit.Child<Image>(root, "arrow-right");
			map.rollLeftButton = SceneKit.Child<UIRollButton>(root, "roll-left");
			map.rollRightButton = SceneKit.Child<UIRollButton>(root, "roll-right");
			SceneKit.Button(root, "play", map.Play, "ui.map.play");
			SceneKit.Button(root, "castle", map.Castle, "ui.map.castle");
			SceneKit.Button(root, "leaderboard", map.Leaderboard, "ui.map.leaderboard");
			SceneKit.Button(root, "mainmenu", map.MainMenu, "ui.map.mainmenu");

			var achievements = SceneKit.Child(root, "achievements");
			foreach (var id in Achievements)
				SceneKit.Child<Image>(achievements, id).gameObject.AddComponent<UIGlobalMapAchievement>().achievementId = id;

			Hint(canvas);
		}

		static UILevelMapAdvancedButton LevelButton(RectTransform content, string name, int slot)
		{
			var go = SceneKit.Button(content.gameObject, name, null).gameObject;
			go.GetComponent<RectTransform>().anchoredPosition = new Vector2(-2300 + slot * 400, 0);
			var button = go.AddComponent<UILevelMapAdvancedButton>();
			button.images = new Image[States.Length];
			for (int i = 0; i < States.Length; i++)
				button.images[i] = SceneKit.Child<Image>(go, States[i]);
			button.puzzlePiece = SceneKit.Child<Image>(go, "piece");
			button.puzzleFull = SceneKit.Child<Image>(go, "puzzle-full");
			button.puzzleEmpty = SceneKit.Child<Image>(go, "puzzle-empty");
			button.puzzleFull.gameObject.SetActive(false);
			button.puzzleEmpty.gameObject.SetActive(false);
			SceneKit.Child<Text>(SceneKit.Child(go, "levelnum"), "Text");
			return button;
		}

		// UIMapHint: the hover box of the map and the castle.
		public static void Hint(GameObject canvas)
		{
			var hint = SceneKit.Child<UIMapHint>(canvas, "hint");
			hint.group = hint.gameObject.AddComponent<CanvasGroup>();
			hint.header = SceneKit.Child<Text>(hint.gameObject, "header");
			hint.description = SceneKit.Child<Text>(hint.gameObject, "description");
		}
	}
}
