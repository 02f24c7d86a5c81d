using System.Linq;
using Assets.Game.Classes;
using Assets.Game.Services;
using GartaLin.Classes;
using GartaLin.Components;
using GartaLin.Services;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.UI.Extensions;

namespace GartaLin.Host.Scenes
{
	// level0's feedback, as the editor placed it: the services that show hints, outlines, arrows, footsteps, effects,
	// floating numbers, dialogues, the tutorial spotlight, storms, the alchemy popup and interact buttons (under the
	// kernel, with the prefabs they pool); an alchemist's hut between the storage and the exit, a fish trap west of
	// the town hall, ruins east of the rock; the scenery along the top edge and the HUD's decorations.
	public static class Level0Feedback
	{
		// Every effect the game's objects and HUD ask FXService for.
		static readonly string[] Effects = { "fx-barrier-big-fin", "fx-barrier-big-hit", "fx-barrier-small-fin", "fx-blizzard-storm",
			"fx-booster_object", "fx-build-smoke-small", "fx-build-up", "fx-flash-big", "fx-gold-fish",
			"fx-gold-fish-ui", "fx-ice_block", "fx-icon", "fx-icon-loop", "fx-level-target", "fx-main-building", "fx-resource-development",
			"fx-resources-fast", "fx-spell-punch", "fx-spell-restore", "fx-star", "fx-stars", "fx-stars-bonus", "fx-stone-trail" };

		public static void Build(GameObject root, PathData path)
		{
			var kernel = GameObject.Find("Kernel");
			var canvas = GameObject.Find("Canvas");
			Services(kernel, canvas);

			var alchemy = SceneKit.Place<AlchemyBuilding>(root, "alchemy", 3.3f, 0.2f, "level0", "level1");
			alchemy.level = 1;
			alchemy.buttonHeader = "ui.alchemy.button";
			alchemy.icon = SceneKit.Sprite("alchemy_icon");
			var catcher = SceneKit.Place<CatcherEntity>(root, "catcher", -5.5f, 0.5f, "empty", "full");
			catcher.uiStates = new[] { SceneKit.Sprite("catcher_empty"), SceneKit.Sprite("catcher_full") };
			alchemy.gameObject.AddComponent<Highlighter>();
			alchemy.gameObject.AddComponent<AccidentallyHighlight>();
			// Ruins that can't be worked on: a click says why in red, and points at the alchemist's hut.
			var ruins = SceneKit.Place<ResourceMapEntity>(root, "ruins", 5.6f, -0.2f, "ruins");
			ruins.isEnabled = false;
			ruins.eventOnDisabled = true;
			alchemy.guid = "alchemy";
			catcher.guid = "catcher";
			ruins.guid = "ruins";
			var notification = ruins.gameObject.AddComponent<DisableNotification>();
			notification.target = alchemy.gameObject;
			notification.hintText = "game.message.ruins";
			SceneKit.Point(path, "point-alchemy", 3.3f, -0.5f, "point2");
			SceneKit.Point(path, "point-catcher", -5f, -0.2f, "point-main");
			SceneKit.Point(path, "point-ruins", 5f, -0.5f, "point-rock");
			// A fallen tree lies on the only way to a berry bush in the corner: the bush is out of reach until the tree
			// is cleared, which shakes the camera.
			var fallen = SceneKit.Place<ResourceMapEntity>(root, "fallentree", -5f, -2.5f, "logs");
			fallen.fxFinished = "fx-barrier-big-fin";
			SceneKit.Place<ResourceRestoreable>(root, "bush2", -5f, -4.6f, "bare", "flowers", "berries").id = "bush";
			SceneKit.Point(path, "point-fallentree", fallen.transform.position.x, fallen.transform.position.y, "point-main").objectLinks.Add(fallen.gameObject);
			SceneKit.Point(path, "point-bush2", -5f, -4f, "point-fallentree");

			Scenery(root, canvas);
			// The level's sounds: the village's loop from the start, and now and then one of the map's background sounds.
			SceneKit.Child<AmbientSound>(root, "ambient").soundKey = "ambient_village";
			SceneKit.Child<BackgroundAudio>(root, "sound-birds").audioName = "birds";
			SceneKit.Child<BackgroundAudio>(root, "sound-wind").audioName = "wind";
		}

		// The hint's require/produce rows show one slot (icon and count) for each resource.
		static void HintSlots(GameObject canvas)
		{
			foreach (var row in canvas.transform.Find("ui-hint/container").GetComponentsInChildren<UIHintResources>())
			{
				for (int i = 0; i < 3; i++)
				{
					var slot = SceneKit.Child(row.gameObject, "slot" + i);
					SceneKit.Child<Image>(slot, "icon");
					SceneKit.Child<Text>(slot, "count");
					slot.AddComponent<UIHintResourceSlot>();
				}
			}
		}

		// The services every level holds, and the win sequence's fireworks.
		public static void Services(GameObject kernel, GameObject canvas)
		{
			HintSlots(canvas);
			var outline = SceneKit.Child<OutlineHintService>(kernel, "OutlineHintService");
			var hint = Prefab<OutlineHintEntity>("outline-hint");
			outline.original = hint;
			foreach (var size in new[] { "small", "medium", "big" })
				foreach (var state in new[] { "Normal", "Order", "Unavailable" })
					typeof(OutlineHintEntity).GetField(size + state).SetValue(hint, SceneKit.Sprite("outline_" + size + "_" + state.ToLower()));

			var helper = SceneKit.Child<HelperService>(kernel, "HelperService");
			helper.originalFootstep = Prefab<FootstepEntity>("footstep");
			helper.originalArrow = EngineLoop.CreateAsset(() =>
			{
				var arrow = new GameObject("arrow");
				SceneKit.Child<SpriteRenderer>(arrow, "sprite").sprite = SceneKit.Sprite("arrow");
				return arrow.AddComponent<Entity>();
			});
			SceneKit.Child<StartHighlightService>(kernel, "StartHighlightService");

			var fx = SceneKit.Child<FXService>(kernel, "FXService");
			fx.originals = Effects.Select(Effect<FXEntity>).Concat(new[] { Effect<FXLightblink>("fx-lightblink") }).ToArray();
			fx.originals.Single(f => f.name == "fx-barrier-big-fin").shakeCamera = true;

			var floats = SceneKit.Child(canvas, "floats");
			var resources = SceneKit.Child<FloatResourceVisualizer>(kernel, "FloatResourceVisualizer");
			var floatResource = SceneKit.Rect(floats, "float-resource");
			floatResource.AddComponent<CanvasGroup>();
			SceneKit.Child<Text>(floatResource, "Text");
			SceneKit.Child<Image>(floatResource, "Image");
			resources.original = floatResource.AddComponent<FloatResourceEntity>();
			var texts = SceneKit.Child<FloatTextVisualizer>(kernel, "FloatTextVisualizer");
			var floatText = SceneKit.Rect(floats, "float-text");
			floatText.AddComponent<CanvasGroup>();
			SceneKit.Child<Text>(floatText, "Text");
			texts.original = floatText.AddComponent<FloatTextEntity>();

			// level0's buildings have added the upgrade bars; level1 has them here.
			if (kernel.GetComponentInChildren<UpgradeBarService>() == null)
				Level0Buildings.UpgradeBars(kernel, canvas);

			// Dialogue windows: the speaker's icon on the left (0) or the right (1), the line in a balloon.
			var dialogues = SceneKit.Child(canvas, "dialogues-panel");
			foreach (var side in new[] { "left", "right" })
			{
				var window = SceneKit.Child<Image>(dialogues, "dialogue-" + side).gameObject;
				window.GetComponent<RectTransform>().sizeDelta = new Vector2(600f, 200f);
				window.GetComponent<RectTransform>().anchoredPosition = new Vector2(0f, -300f); // low in the middle
				SceneKit.Child<Image>(SceneKit.Child(window, "icon"), "Image");
				SceneKit.Child<Text>(SceneKit.Child(window, "back"), "Text");
				window.AddComponent<UIDialogueTooltip>();
			}
			SceneKit.Child<DialogueService>(kernel, "DialogueService");

			var tutorial = SceneKit.Child<NewTutorialService>(kernel, "NewTutorialService");
			tutorial.tutorialWindow = SceneKit.Child<RectTransform>(canvas, "tutorial-window");
			SceneKit.Child<Text>(tutorial.tutorialWindow.gameObject, "Text");

			var hole = Sprite(GameObject.Find("root"), "tutorial-hole", 0f, 0f);
			hole.GetComponent<SpriteRenderer>().color = new Color(0f, 0f, 0f, 0.7f);
			hole.AddComponent<SpriteHole>();
			Sprite(GameObject.Find("root"), "tutorial-black", 0f, 0f).AddComponent<TutorialBlackScreen>();
			SceneKit.Child<StormService>(kernel, "StormService").gameObject.AddComponent<PlayMakerFSM>();

			var alchemy = SceneKit.Child<UIAlchemyService>(kernel, "UIAlchemyService");
			var popup = Inactive(canvas, "alchemy-popup");
			popup.AddComponent<RectTransform>();
			var button = SceneKit.Button(popup, "alchemy-button", null);
			SceneKit.Child<Image>(button.gameObject, "icon");
			button.gameObject.AddComponent<UIAlchemyButton>();
			var entity = popup.AddComponent<UIAlchemyEntity>();
			entity.button = button;
			alchemy.original = entity; // stays inactive: each copy wakes when fetched

			var interact = SceneKit.Child<InteractButtonService>(kernel, "InteractButtonService");
			var interactButton = SceneKit.Button(canvas, "interact-button", null);
			interact.original = interactButton.gameObject.AddComponent<UIInteractButton>();

			SceneKit.Child<BackgroundPlayerService>(kernel, "BackgroundPlayerService");

			// The win sequence's fireworks (LevelRuleController finds and plays them): scene objects, not FXService's.
			foreach (var name in new[] { "fx-fireworks-win", "fx-fireworks-lose" })
				SceneKit.Child<ParticleSystem>(GameObject.Find("root"), name);
		}

		// The scenery along the top edge (y 3.5 to 4.5), the camera's and the HUD's decorations.
		static void Scenery(GameObject root, GameObject canvas)
		{
			var camera = Camera.main.gameObject;
			camera.AddComponent<CameraShaker>();
			camera.AddComponent<CameraAutoSize>().size = Screen.height / 10f; // keeps the level's 10 units of height
			var scenery = SceneKit.Child(root, "scenery");
			scenery.transform.position = new Vector3(0f, 4f, 0f);
			var night = SceneKit.Child<NightEntity>(scenery, "night");
			night.Brightness = 0.9f;
			var darkness = Sprite(scenery, "darkness", -3f, 4.5f);
			darkness.AddComponent<BoxCollider2D>();
			SceneKit.Child<ParticleSystem>(darkness, "fog");
			darkness.AddComponent<DarknessEntity>();
			Sprite(scenery, "roof", -7.5f, 4f).AddComponent<RoofEntity>();
			var group = Inactive(scenery, "flowers");
			for (int i = 0; i < 3; i++)
				Sprite(group, "flower" + i, -1f + i, 3.5f);
			group.AddComponent<ResourceGroupEntity>();
			Sprite(scenery, "pine", -5.5f, 4.5f).AddComponent<Tree>().skewAmount = 2f;
			Animated(scenery, "bird", 1.5f).AddComponent<AnimatorTriggerByTime>();
			Animated(scenery, "smoke", 2.5f).AddComponent<AnimatorRandomStartSpeed>();
			Animated(scenery, "bubble", 3.5f).AddComponent<LavaBubbleAnimation>();
			Sprite(scenery, "flag", 4.5f, 4.5f).AddComponent<ElementShaker>();
			SceneKit.Child<GizmoIcon>(scenery, "gizmo").gizmoIcon = "point";
			SceneKit.Child<CEElement>(scenery, "collectors-edition");

			canvas.AddComponent<CanvasScaler>();
			canvas.AddComponent<LowResolutionFitter>();
			var decor = SceneKit.Rect(canvas, "decor");
			decor.AddComponent<AspectRatioFitter>();
			decor.AddComponent<UIAspectRatioRange>();
			SceneKit.Child<Image>(decor, "ui-tree").sprite = SceneKit.Sprite("ui_tree");
			decor.transform.Find("ui-tree").gameObject.AddComponent<UITree>();
			Animated(decor, "ui-goat", 0f).AddComponent<UIAnimal>();
			var hover = SceneKit.Child<Image>(decor, "ui-hover");
			hover.gameObject.AddComponent<Animator>();
			hover.gameObject.AddComponent<UIHoverAnimation>();
			SceneKit.Child<Image>(decor, "ui-blink").gameObject.AddComponent<UIFadeBlink>();
			var highlight = SceneKit.Child<Image>(decor, "ui-highlight");
			highlight.sprite = SceneKit.Sprite("ui_highlight");
			highlight.material = new Material(Shader.Find("UI/Highlight")); // the shine that sweeps over it
			highlight.material.SetTexture("_HighlightTexture", new Texture2D(1, 1));
			highlight.gameObject.AddComponent<UIHighlightOnStart>().Timeout = 1f;
			SceneKit.Child<Image>(decor, "ui-file-sprite").gameObject.AddComponent<UIFileSprite>().path = "splash/1.png";
			var info = SceneKit.Child(decor, "ui-info");
			info.AddComponent<Image>();
			var infoHint = info.AddComponent<UIHintable>();
			infoHint.hintGroup = SceneKit.Child<CanvasGroup>(info, "hint");
			infoHint.hintText = SceneKit.Child<Text>(infoHint.hintGroup.gameObject, "Text");
			infoHint.text = "ui.info.hint";
			var accordion = SceneKit.Child<VerticalLayoutGroup>(decor, "accordion").gameObject;
			accordion.AddComponent<ContentSizeFitter>();
			accordion.AddComponent<ToggleGroup>();
			accordion.AddComponent<Accordion>();
		}

		// Pooled prefabs (the pool copies them into the scene): a sprite, or an effect's particles.
		static T Prefab<T>(string name) where T : Component
		{
			return EngineLoop.CreateAsset(() =>
			{
				var go = new GameObject(name);
				go.AddComponent<SpriteRenderer>().sprite = SceneKit.Sprite(name);
				return go.AddComponent<T>();
			});
		}

		public static T Effect<T>(string name) where T : FXEntity
		{
			return EngineLoop.CreateAsset(() =>
			{
				var go = new GameObject(name);
				SceneKit.Child<ParticleSystem>(go, "particles").gameObject.AddComponent<ParticleSystemRenderer>();
				return go.AddComponent<T>();
			});
		}

		static GameObject Inactive(GameObject parent, string name)
		{
			var go = SceneKit.Child(parent, name);
			go.SetActive(false);
			return go;
		}

		static GameObject Sprite(GameObject parent, string name, float x, float y)
		{
			var go = SceneKit.Child(parent, name);
			go.transform.position = new Vector3(x, y, 0f);
			go.AddComponent<SpriteRenderer>().sprite = SceneKit.Sprite(name);
			return go;
		}

		static GameObject Animated(GameObject parent, string name, float x)
		{
			var go = Sprite(parent, name, x, 4.5f);
			go.AddComponent<Animator>();
			return go;
		}
	}
}
