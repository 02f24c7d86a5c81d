using GartaLin.Classes;
using GartaLin.Components;
using UnityEngine;
using UnityEngine.UI;

namespace GartaLin.Host.Scenes
{
	// What the meta jobs add to a level scene (Level0Scene.BuildLevel calls Level): AchievementService under the kernel
	// and the popup that shows what a win unlocked; the guide window with its help button; the win panel's leaderboard
	// button and window; the level's puzzle piece on the map. Guide gives PreloaderService a level's guide pages.
	public static class MetaParts
	{
		public static void Level(GameObject kernel, GameObject canvas)
		{
			SceneKit.AddByName(SceneKit.Child(kernel, "AchievementService"), "GartaLin.Services.AchievementService");

			var panel = SceneKit.Window<UIAchievementsPanel>(canvas, "ui-achievements", null, out var window);
			panel.titleText = SceneKit.Child<Text>(window, "title");
			panel.descriptionText = SceneKit.Child<Text>(window, "description");
			SceneKit.Button(window, "achievements-close", panel.Hide, "ui.common.ok");

			SceneKit.Button(SceneKit.Child(canvas, "guide-help"), "Button", null, "ui.guide.help");
			var guide = SceneKit.Window<UIGuideWindow>(canvas, "ui-guide", null, out window);
			(guide.header, guide.description, guide.guideImage) = SceneKit.Picture(window);
			guide.buttons = new[] { SceneKit.Button(window, "page1", null), SceneKit.Button(window, "page2", null), SceneKit.Button(window, "page-last", null) };
			SceneKit.Button(window, "guide-close", guide.Close, "ui.common.close");

			var board = SceneKit.Window<UISimpleLeaderboardWindow>(canvas, "ui-leaderboard", null, out window);
			board.profileColumn = LeaderboardsScene.Column(window, "names");
			board.timeColumn = LeaderboardsScene.Column(window, "times");
			board.scoreColumn = LeaderboardsScene.Column(window, "scores");
			SceneKit.Button(window, "leaderboard-close", board.Hide, "ui.common.close");
			var win = canvas.GetComponentInChildren<UIWinPanel>(true);
			SceneKit.Button(win.transform.Find("window").gameObject, "win-leaderboard", win.Leaderboard, "ui.winpanel.leaderboard");

			var piece = new GameObject("puzzle-part");
			piece.transform.position = new Vector3(4, 2, 0);
			piece.AddComponent<SpriteRenderer>().sprite = SceneKit.Sprite("puzzle-part");
			piece.AddComponent<BoxCollider2D>();
			piece.AddComponent<PuzzlePartEntity>();
		}

		// A level's guide: its pages' pictures (their texts are "guide_<level>_<page>").
		public static GuideAsset Guide(int level, int pages)
		{
			var guide = ScriptableObject.CreateInstance<GuideAsset>();
			guide.sprites = new Sprite[pages];
			for (int i = 0; i < pages; i++)
				guide.sprites[i] = SceneKit.Sprite("guide_" + level + "_" + i);
			return guide;
		}
	}
}
