using System.Linq;
using GartaLin.Classes;
using GartaLin.Services;
using UnityEngine;
using UnityEngine.UI;

namespace GartaLin.Host.Scenes
{
	// level0's buildings area, as the editor placed it: the radio tower to build (it drops resources by parachute on its
	// foundation) and the broken well to repair, joined to the level's path along the bottom edge. The upgrade bar
	// and the radio buttons go to the kernel; the resource piles are prefabs under Resources/SimpleResources.
	public static class Level0Buildings
	{
		public static void Build(GameObject root, PathData path)
		{
			var kernel = GameObject.Find("Kernel");
			var bars = SceneKit.Child<UpgradeBarService>(kernel, "UpgradeBarService");
			var bar = SceneKit.Child(bars.gameObject, "upgradebar");
			bar.AddComponent<RectTransform>();
			SceneKit.Child<Image>(bar, "fill");
			bars.original = bar.AddComponent<UpgradeBarEntity>();
			var radio = SceneKit.Child<UIRadioService>(kernel, "UIRadioService");
			var ui = SceneKit.Child(radio.gameObject, "ui-radio");
			ui.AddComponent<RectTransform>();
			ui.SetActive(false); // a prefab: its pooled copies wake when fetched
			radio.original = ui.AddComponent<UIRadioEntity>();
			radio.original.foodButton = SceneKit.Button(ui, "radio-food", null, "ui.radio.food");
			radio.original.woodButton = SceneKit.Button(ui, "radio-wood", null, "ui.radio.wood");
			radio.original.goldButton = SceneKit.Button(ui, "radio-gold", null, "ui.radio.gold");

			// The foundation is not clicked (no collider): the drop lands on it.
			var pad = SceneKit.Child(root, "foundation");
			pad.transform.position = new Vector3(4.4f, -4.3f, 0f);
			pad.tag = "Foundation";
			var foundation = pad.AddComponent<RadioTowerFoundation>();
			foundation.states = new[] { "stage0", "stage1", "stage2" }.Select(n => SceneKit.Child<SpriteRenderer>(pad, n).transform).ToArray();
			foundation.parachute = SceneKit.Child(foundation.gameObject, "parachute");
			foundation.parachute.AddComponent<SpriteRenderer>();
			foundation.parachute.AddComponent<Animator>();
			SceneKit.Place<RadioTower>(root, "tower", 2.8f, -4.3f, "level0", "level1", "level2", "block-icon",
				"build-marker-enabled", "build-marker-disabled", "upgrade-marker-enabled", "upgrade-marker-disabled");
			var well = SceneKit.Place<ResourceRepairable>(root, "well", 6.2f, -4.3f, "broken", "fixed");
			well.tag = "Well";
			well.guid = "well";

			Point(path, "point-tower", new Vector3(3f, -3.8f, 0f), "point2");
			Point(path, "point-well", new Vector3(6.2f, -3.5f, 0f), "point-tower");
		}

		// The resource piles that buildings drop (MineProducingBuilding, Foundation): "SimpleResources/<type>[_middle|_big|_very_big]".
		public static void Register()
		{
			foreach (var type in new[] { "food", "materials", "gold", "upgrade" })
				foreach (var size in new[] { "", "_middle", "_big", "_very_big" })
				{
					var id = type + size;
					EngineLoop.RegisterResource("SimpleResources/" + id, () => EngineLoop.CreateAsset(() => SceneKit.Place<ResourceMapEntity>(null, id, 0f, 0f).gameObject));
				}
		}

		// A path point joined to a point of the level's path by name.
		public static PathPoint Point(PathData path, string name, Vector3 position, string link)
		{
			var point = SceneKit.Child<PathPoint>(path.gameObject, name);
			point.transform.position = position;
			point.links.Add(path.transform.Find(link).GetComponent<PathPoint>());
			return point;
		}
	}
}
