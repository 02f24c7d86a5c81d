using GartaLin.Components;
using uFrame.Kernel;
using UnityEngine;
using UnityEngine.UI;

namespace GartaLin.Host.Scenes
{
	// "castle": the castle's pictures (an item's sprites, a "_" name for the ruin it replaces), CastleController with the
	// stars left, the welcome panel, the FX and the map button; a UICastleItemController button for each item, placed
	// over its picture; the shop prompt and the hint box. A kernel with the InputService that the prompt pushes to.
	public static class CastleScene
	{
		// Item names (castle.<name> is its title) and prices in stars.
		static readonly string[] Items = { "flag", "tower", "gate" };
		static readonly int[] Prices = { 1, 3, 6 };

		public static void Build()
		{
			SceneKit.MainCamera(eventSystem: true).AddComponent<CastleCamera>();
			new GameObject("UI Camera").AddComponent<Camera>();
			var kernel = new GameObject("Kernel");
			SceneKit.Child<InputService>(kernel, "InputService");
			kernel.AddComponent<uFrameKernel>();

			var world = new GameObject("castle-world");
			var canvas = SceneKit.Canvas();
			var root = SceneKit.Child(canvas, "castle");
			var items = SceneKit.Child(root, "items").AddComponent<RectTransform>();
			for (int i = 0; i < Items.Length; i++)
			{
				var picture = SceneKit.Child(world, Items[i] + "-picture");
				picture.transform.position = new Vector3(-3 + 3 * i, 0, 0);
				SceneKit.Child<SpriteRenderer>(picture, Items[i] + "-built");
				SceneKit.Child<SpriteRenderer>(picture, "_" + Items[i] + "-ruin");

				var button = SceneKit.Button(items.gameObject, Items[i], null);
				var item = button.gameObject.AddComponent<UICastleItemController>();
				item.targetObjects = new[] { picture };
				item.price = Prices[i];
				item.button = button;
				item.text = SceneKit.Child<Text>(button.gameObject, "price");
			}

			var castle = root.AddComponent<CastleController>();
			castle.restPanel = SceneKit.Child<Text>(SceneKit.Child(root, "stars"), "Text");
			castle.fxObject = SceneKit.Child(root, "fx");
			castle.fxObject.SetActive(false);
			castle.welcome = SceneKit.Child(root, "welcome");
			SceneKit.Label(castle.welcome, "Text", "ui.castle.welcome");
			SceneKit.Button(castle.welcome, "welcome-close", castle.HideWelcome, "ui.common.ok");
			SceneKit.Button(root, "map", castle.Map, "ui.castle.map");

			var prompt = SceneKit.Window(canvas, "prompt-window", null, out var window);
			SceneKit.ListText(window);
			SceneKit.Child<Text>(SceneKit.Child(window, "StarsRest"), "Text");
			var promptWindow = prompt.AddComponent<UIPromptWindow>();
			SceneKit.Button(window, "prompt-ok", promptWindow.Ok, "ui.common.yes");
			SceneKit.Button(window, "prompt-cancel", promptWindow.Cancel, "ui.common.no");

			MapScene.Hint(canvas);
		}
	}
}
