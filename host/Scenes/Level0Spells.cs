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
			SceneKit.Point(path, "point-shrine", -6.5f, -1.5f, "point-main");
			SceneKit.Point(path, "point-chest", 6.5f, 2f, "point-exit");
		}

		// The star generator and the equipment windows of the HUD: every level holds them.
		public static void Services()
		{
			var kernel = GameObject.Find("Kernel");
			SceneKit.Child<StarGeneratorService>(kernel, "StarGeneratorService").original = EngineLoop.CreateAsset(Star);
			var canvas = GameObject.Find("Canvas");
			kernel.GetComponentInChildren<EquipmentService>().unlockedWindow = Unlocked(canvas);
			var selection = Selection(canvas);
			var display = SceneKit.Rect(canvas, "ui-equipment-display");
			display.AddComponent<CanvasGroup>();
			var hint = SceneKit.Child(display, "hint");
			hint.AddComponent<CanvasGroup>();
			SceneKit.Child<Text>(hint, "Text");
			display.AddComponent<UIEquipmentDisplay>().icon = SceneKit.Child<Image>(display, "icon");
			var buttonGo = SceneKit.Rect(canvas, "ui-equipment-button");
			buttonGo.AddComponent<CanvasGroup>();
			var button = buttonGo.AddComponent<UIEquipmentDisplayButton>();
			button.icon = SceneKit.Child<Image>(buttonGo, "icon");
			button.button = SceneKit.Button(buttonGo, "equipment-button", selection.Show);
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

		static UIEquipmentUnlockedWindow Unlocked(GameObject canvas)
		{
			var unlocked = SceneKit.Window<UIEquipmentUnlockedWindow>(canvas, "ui-equipment-unlocked", null, out var window);
			(unlocked.header, unlocked.description, unlocked.image) = SceneKit.Picture(window);
			SceneKit.Button(window, "equipment-unlocked-close", unlocked.Close, "ui.common.ok");
			return unlocked;
		}

		// An item for each equipment (locked, unlocked or equipped), and a close button.
		static UIEquipmentSelection Selection(GameObject canvas)
		{
			var root = SceneKit.Window(canvas, "ui-equipment-selection", "ui.equipment.header", out var window);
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
