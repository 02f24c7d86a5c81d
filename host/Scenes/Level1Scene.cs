using System.Linq;
using GartaLin.Classes;
using GartaLin.Services;
using UnityEngine;

namespace GartaLin.Host.Scenes
{
	// "level1", the level after level0 on the map: level0's kernel, HUD, windows, services and town, and the map objects
	// and characters that level0 does not hold (Level1Buildings, Level1Characters). The town's road (y = -1) runs on to
	// x = 6, a south road (y = -2.2) runs under it from x = -4 to 8. Also the light blink's support on the camera, the
	// leaving star effect the frozen chest names, and a round bar in the HUD.
	public static class Level1Scene
	{
		public static void Build()
		{
			Level0Scene.BuildLevel(1, Map);
		}

		static void Map(GameObject root)
		{
			var kernel = GameObject.Find("Kernel");
			var canvas = GameObject.Find("Canvas");
			var path = Level0Scene.Road(root);
			Level0Map.Town(root, path);
			Level0Characters.Cutscenes();
			Level0Feedback.Services(kernel, canvas);
			Level0Spells.Services();
			Level0Tools.Build();

			SceneKit.Point(path, "point3", 4f, -1f, "point2");
			SceneKit.Point(path, "point4", 6f, -1f, "point3");
			SceneKit.Point(path, "south0", -4f, -2.2f, "point-main");
			SceneKit.Point(path, "south1", -2f, -2.2f, "south0", "point0");
			SceneKit.Point(path, "south2", 0f, -2.2f, "south1");
			SceneKit.Point(path, "south3", 2f, -2.2f, "south2");
			SceneKit.Point(path, "south4", 4f, -2.2f, "south3", "point3");
			SceneKit.Point(path, "south5", 6f, -2.2f, "south4");
			SceneKit.Point(path, "south6", 8f, -2.2f, "south5");
			Level1Buildings.Build(root, path);
			Level1Characters.Build(root, path);

			SceneKit.Child<LightBlinkSupport>(root, "lightblink");
			var fx = kernel.GetComponentInChildren<FXService>();
			fx.originals = fx.originals.Concat(new[] { Level0Feedback.Effect<FXLeavingStarEntity>("fx-leaving-star") }).ToArray();
			SceneKit.Bar<RoundbarEntity>(canvas, "roundbar");
		}
	}
}
