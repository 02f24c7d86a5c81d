using GartaLin.Classes;
using GartaLin.Services;
using UnityEngine;
using UnityEngine.UI;

namespace GartaLin.Host.Scenes
{
	// level0's characters, as the editor placed them: a thief at the bottom who comes for the tree beside him, a trader
	// with his flag above the hut, and the shell game (Cutscene03) right of the storage: two cups that two
	// workers throw over to show the gold. The letterbox bars of cutscenes (CutsceneService) go to the kernel and canvas.
	public static class Level0Characters
	{
		// The cutscenes' letterbox bars: every level holds them.
		public static void Cutscenes()
		{
			var kernel = GameObject.Find("Kernel");
			var cutscenes = SceneKit.Child<CutsceneService>(kernel, "CutsceneService");
			var canvas = GameObject.Find("Canvas");
			cutscenes.top = Bar(canvas, "cutscene-top", 100f);
			cutscenes.bottom = Bar(canvas, "cutscene-bottom", -100f);
		}

		public static void Build(GameObject root, PathData path)
		{
			Cutscenes();
			var tree = SceneKit.Place<ResourceRestoreable>(root, "tree3", -2.2f, -4.4f, "stump", "sapling", "tree");
			tree.id = "tree";
			var thief = Character<Thief>(root, "thief", -3.5f, -4.4f);
			thief.targets = new ResourceMapEntity[] { tree };
			// Later than the first minutes of play: he comes when the player has something to lose.
			thief.minCheckTimeout = 40f;
			thief.maxCheckTimeout = 60f;
			SceneKit.Point(path, "point-thief", -2.8f, -3.9f, "point0");

			var trader = SceneKit.Place<TraderEntity>(root, "trader", -2f, 2.8f);
			trader.gameObject.AddComponent<Animator>();
			trader.FadeOut = false;
			trader.interactAnimationName = "trade";
			var flags = SceneKit.Child(trader.gameObject, "flags");
			trader.flagComponent = flags.AddComponent<TraderFlagComponent>();
			trader.flagComponent.resourceSprites = new[] { SceneKit.Sprite("flag_food"), SceneKit.Sprite("flag_materials"), SceneKit.Sprite("flag_gold") };
			trader.flagComponent.smallFlag = Flag(flags, "small-flag", "requare_0", "produce_0");
			trader.flagComponent.bigFlag = Flag(flags, "big-flag", "requare_0", "requare_1", "produce_0");
			SceneKit.Point(path, "point-trader", -2.6f, 2.6f, "point-hut");

			var game = SceneKit.Place<Cutscene03>(root, "shellgame", 4f, 2.8f);
			game.gameObject.AddComponent<Animator>();
			game.FadeOut = false;
			game.guid = "shellgame";
			game.leftCup = Cup(root, "cup-left", 3f);
			game.rightCup = Cup(root, "cup-right", 5f);
			game.leftCupThrow = Hidden(root, "cup-left-thrown", game.leftCup);
			game.rightCupThrow = Hidden(root, "cup-right-thrown", game.rightCup);
			game.gold = Hidden(root, "shellgame-gold", game.gameObject);
			SceneKit.Point(path, "point-shellgame", 4f, 2f, "point-storage");
		}

		static GameObject Bar(GameObject canvas, string name, float y)
		{
			var bar = SceneKit.Child<Image>(canvas, name);
			bar.rectTransform.anchoredPosition = new Vector2(0f, y);
			return bar.gameObject;
		}

		static T Character<T>(GameObject root, string id, float x, float y) where T : CharacterEntity
		{
			var go = SceneKit.Child(root, id);
			go.transform.position = new Vector3(x, y, 0f);
			go.AddComponent<SpriteRenderer>().sprite = SceneKit.Sprite(id);
			go.AddComponent<Animator>();
			go.AddComponent<BoxCollider2D>();
			go.AddComponent<Mover>();
			return go.AddComponent<T>();
		}

		// A cup of the shell game: the workers' target (ITaskTarget), not clickable itself.
		static GameObject Cup(GameObject root, string name, float x)
		{
			var go = SceneKit.Child(root, name);
			go.transform.position = new Vector3(x, 2.8f, 0f);
			go.AddComponent<SpriteRenderer>().sprite = SceneKit.Sprite(name);
			go.AddComponent<ResourceMapEntity>().isEnabled = false;
			return go;
		}

		// A sprite that the scene shows later, in the place of another.
		static GameObject Hidden(GameObject root, string name, GameObject place)
		{
			var go = SceneKit.Child(root, name);
			go.transform.position = place.transform.position;
			go.AddComponent<SpriteRenderer>().sprite = SceneKit.Sprite(name);
			go.SetActive(false);
			return go;
		}

		static GameObject Flag(GameObject parent, string name, params string[] icons)
		{
			var flag = SceneKit.Child(parent, name);
			flag.AddComponent<SpriteRenderer>().sprite = SceneKit.Sprite(name);
			foreach (var icon in icons)
				SceneKit.Child<SpriteRenderer>(flag, icon);
			return flag;
		}
	}
}
