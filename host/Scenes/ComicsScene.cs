using GartaLin.Components;
using UnityEngine;
using UnityEngine.UI;

namespace GartaLin.Host.Scenes
{
	// The story comics. comics1 and comics6 come before levels 0 and 44 and are ComicsSwitchers (animated slides, a fader,
	// then that level if unseen, else the map); the comics after a chapter (2-5, 7) are ComicsPlayers (picture slides, then the map).
	// The slides' texts are the translation keys "<comics>_text_<i>".
	public static class ComicsScene
	{
		const int Slides = 2;

		public static void Register()
		{
			EngineLoop.RegisterScene("comics1", () => Switcher("comics1", "level0"));
			EngineLoop.RegisterScene("comics6", () => Switcher("comics6", "level44"));
			foreach (var name in new[] { "comics2", "comics3", "comics4", "comics5", "comics7" })
			{
				var scene = name;
				EngineLoop.RegisterScene(scene, () => Player(scene));
			}
		}

		static void Switcher(string name, string nextScene)
		{
			var canvas = SceneKit.Canvas();
			var comics = SceneKit.Child(canvas, "comics");
			var texts = new string[Slides];
			// Each slide is an animation; ComicsSwitcher finds the Animators below it. Half-way, its clip's event
			// (ComicsAnimation) puts up the slide's second text "<comics>_text_<i>_1".
			for (int i = 0; i < Slides; i++)
			{
				var slide = SceneKit.Child<Animator>(comics, "slide" + (i + 1));
				slide.gameObject.AddComponent<Image>();
				slide.gameObject.AddComponent<ComicsAnimation>();
				slide.AddClipEvent("", 0.5f, "UpdateText", name + "_text_" + i + "_1");
				texts[i] = name + "_text_" + i;
			}
			var switcher = comics.AddComponent<ComicsSwitcher>();
			switcher.nextScene = nextScene;
			switcher.texts = texts;
			switcher.text = SceneKit.Child<Text>(canvas, "text");
			switcher.fader = SceneKit.Child<Image>(canvas, "fader");
		}

		static void Player(string name)
		{
			var canvas = SceneKit.Canvas();
			var player = SceneKit.Child(canvas, "comics").AddComponent<ComicsPlayer>();
			player.nextScene = UIGlobalMapWindow.GetMapScene();
			player.sprites = new Sprite[Slides];
			player.delays = new float[Slides];
			player.texts = new string[Slides];
			player.useScaleAnimation = new bool[Slides];
			for (int i = 0; i < Slides; i++)
			{
				player.sprites[i] = SceneKit.Sprite(name + "_" + i);
				player.delays[i] = 3f;
				player.texts[i] = name + "_text_" + i;
				player.useScaleAnimation[i] = true;
			}
			player.container = SceneKit.Child<Image>(canvas, "picture");
			player.text = SceneKit.Child<Text>(canvas, "text");
		}
	}
}
