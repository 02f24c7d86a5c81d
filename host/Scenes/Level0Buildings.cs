using System.Linq;
using GartaLin.Classes;
using GartaLin.Services;
using UnityEngine;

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
			UpgradeBars(kernel, null);
			var radio = SceneKit.Child<UIRadioService>(kernel, "UIRadioService");
			var ui = SceneKit.Rect(radio.gameObject, "ui-radio");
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

			SceneKit.Point(path, "point-tower", 3f, -3.8f, "point2");
			SceneKit.Point(path, "point-well", 6.2f, -3.5f, "point-tower");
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

		// The upgrade bars' service and the bar it copies (under the service, or under the given parent).
		public static void UpgradeBars(GameObject kernel, GameObject parent)
		{
			var bars = SceneKit.Child<UpgradeBarService>(kernel, "UpgradeBarService");
			bars.original = SceneKit.Bar<UpgradeBarEntity>(parent ?? bars.gameObject, "upgradebar");
		}
	}
}
