using System;
using System.Linq;
using Assets.Game.Classes;
using GartaLin.Classes;
using GartaLin.Components;
using GartaLin.Services;
using UnityEngine;
using UnityEngine.UI;

namespace GartaLin.Host.Scenes
{
	// level0's spells, stars and equipment as the editor placed them: the star generator (its pooled star) in the kernel;
	// on the map a shrine (repaired, it sends a spell star to the bar and throws stars), the gold fish in its pond and
	// a chest holding the clock; in the HUD the equipment display, its button (wired in the inspector to open the
	// selection window), the selection window and the unlocked window.
	public static class Level0Spells
	{
		public static void Build(GameObject root, PathData path)
		{
			Services();
			var shrine = SceneKit.Place<SpellRestoreEntity>(root, "shrine", -6.5f, -3f, "broken", "repaired");
			shrine.spellStarPrefab = EngineLoop.CreateAsset(SpellStar);
			shrine.fxFinished = "fx-lightblink"; // a flash of light when it is repaired
			var fish = SceneKit.Place<GoldFishEntity>(root, "goldfish", -6.5f, 3.5f, "open", "closed");
			fish.openState = fish.transform.Find("open").gameObject;
			fish.closeState = fish.transform.Find("closed").gameObject;
			fish.trail = Trail(fish.gameObject);
			SceneKit.Place<EquipmentEntity>(root, "chest", 7f, 3f, "chest").equipmentType = EquipmentService.eEquipmentType.CLOCK;
			Point(path, "point-shrine", new Vector3(-6.5f, -1.5f, 0f), "point-main");
			Point(path, "point-chest", new Vector3(6.5f, 2f, 0f), "point-exit");
		}

		// The star generator and the equipment windows of the HUD: every level holds them.
		public static void Services()
		{
			var kernel = GameObject.Find("Kernel");
			SceneKit.Child<StarGeneratorService>(kernel, "StarGeneratorService").original = EngineLoop.CreateAsset(Star);
			var canvas = GameObject.Find("Canvas");
			kernel.GetComponentInChildren<EquipmentService>().unlockedWindow = Unlocked(canvas);
			var selection = Selection(canvas);
			var display = Rect(canvas, "ui-equipment-display");
			display.AddComponent<CanvasGroup>();
			var hint = SceneKit.Child(display, "hint");
			hint.AddComponent<CanvasGroup>();
			SceneKit.Child<Text>(hint, "Text");
			display.AddComponent<UIEquipmentDisplay>().icon = SceneKit.Child<Image>(display, "icon");
			var buttonGo = Rect(canvas, "ui-equipment-button");
			buttonGo.AddComponent<CanvasGroup>();
			var button = buttonGo.AddComponent<UIEquipmentDisplayButton>();
			button.icon = SceneKit.Child<Image>(buttonGo, "icon");
			button.button = SceneKit.Button(buttonGo, "equipment-button", selection.Show);
		}

		static GameObject Rect(GameObject parent, string name)
		{
			var go = SceneKit.Child(parent, name);
			go.AddComponent<RectTransform>();
			return go;
		}

		// The pooled star: a sprite for each StarResourceEntity.eStarType, and its trail.
		static StarResourceEntity Star()
		{
			var go = new GameObject("star");
			go.AddComponent<SpriteRenderer>();
			SceneKit.Child<TrailRenderer>(go, "trail");
			var star = go.AddComponent<StarResourceEntity>();
			star.spriteByType = Enum.GetNames(typeof(StarResourceEntity.eStarType)).Select(n => SceneKit.Sprite("star_" + n.ToLower())).ToArray();
			return star;
		}

		// The spell star prefab: it sends its trail to the spell bar.
		static SpellStarEntity SpellStar()
		{
			var star = new GameObject("spell-star").AddComponent<SpellStarEntity>();
			star.trail = Trail(star.gameObject);
			return star;
		}

		// The sparkle trail that flies to the spell bar.
		static FXEntity Trail(GameObject parent)
		{
			return SceneKit.Child<ParticleSystem>(parent, "trail").gameObject.AddComponent<FXEntity>();
		}

		static void Point(PathData path, string name, Vector3 position, string link)
		{
			var point = SceneKit.Child<PathPoint>(path.gameObject, name);
			point.transform.position = position;
			point.links.Add(path.transform.Find(link).GetComponent<PathPoint>());
		}

		static UIEquipmentUnlockedWindow Unlocked(GameObject canvas)
		{
			var root = SceneKit.Window(canvas, "ui-equipment-unlocked", out var window);
			var unlocked = root.AddComponent<UIEquipmentUnlockedWindow>();
			unlocked.header = SceneKit.Child<Text>(window, "header");
			unlocked.description = SceneKit.Child<Text>(window, "description");
			unlocked.image = SceneKit.Child<Image>(window, "image");
			SceneKit.Button(window, "equipment-unlocked-close", unlocked.Close, "ui.common.ok");
			return unlocked;
		}

		// An item for each equipment (locked, unlocked or equipped), and a close button.
		static UIEquipmentSelection Selection(GameObject canvas)
		{
			var root = SceneKit.Window(canvas, "ui-equipment-selection", out var window);
			SceneKit.Label(window, "header", "ui.equipment.header");
			foreach (EquipmentService.eEquipmentType type in Enum.GetValues(typeof(EquipmentService.eEquipmentType)))
			{
				if (type == EquipmentService.eEquipmentType.NONE)
					continue;
				var go = SceneKit.Child(window, "equipment-" + type.ToString().ToLower());
				var item = go.AddComponent<UIEquipmentSelectableItem>();
				item.equipmentType = type;
				item.icon = SceneKit.Child<Image>(go, "icon");
				item.lockObjects = new[] { SceneKit.Child<Image>(go, "lock").gameObject };
				item.selectedObject = SceneKit.Child<Image>(go, "selected").gameObject;
				item.equipButton = SceneKit.Button(go, "equip", null, "ui.equipment.equip");
				item.description = SceneKit.Child<Text>(go, "description");
			}
			var selection = root.AddComponent<UIEquipmentSelection>();
			SceneKit.Button(window, "equipment-selection-close", selection.Close, "ui.common.close");
			return selection;
		}
	}
}
