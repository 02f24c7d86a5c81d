/*
 * Tests for what level0's feedback services put on screen: hints, task markers and time bars,
 * arrows, outlines and footsteps, pooled effects and floating numbers, dialogue, tutorial, storms,
 * action popups and scenery. Each test starts the level and drives it with Program.Line hover
 * commands, clicks, published commands or engine time. It then reads back active objects, texts,
 * sprite names and material values. Pooled entities from Shown are narrowed by their target or by
 * a CanvasGroup alpha of 1, so only the one just shown is checked. The rules below hold only on
 * level0's map.
 */
using System.Linq;
using Assets.Game.Classes;
using Assets.Game.Services;
using GartaLin.Classes;
using GartaLin.Components;
using GartaLin.Events;
using GartaLin.Host;
using GartaLin.Host.Scenes;
using GartaLin.Services;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace GartaLin.Tests
{
	// G1-G9: what level0's feedback services show (which object is active where, with which text or value).
	public class FeedbackTests : GameTest
	{
		/// <summary>
		/// Wraps a single resource of the given type and count into the array form that the
		/// commands take.
		/// </summary>
		static Resource[] Of(Resource.eType type, int count) => new[] { new Resource(type, count) };
		/// <summary>
		/// Positions of every entity named "arrow". Tests compare them exactly with a target's
		/// progress bar position.
		/// </summary>
		static Vector3[] Arrows() => Shown<Entity>().Where(e => e.name == "arrow").Select(e => e.transform.position).ToArray();

		[Fact]
		public void G1_AHoveredObjectShowsItsHintRedWhereShortAndTheHintFollowsIt()
		{
			StartLevel();
			Program.Line("hover rock");
			// The hovered rock's hint is fully visible, and GameObject.Find below reaches its
			// parts by path.
			Assert.Equal(1f, GameObject.Find("ui-hint").GetComponent<CanvasGroup>().alpha);
			var rock = Map<ResourceMapEntity>("rock");
			Assert.Equal("Rock", Text("ui-hint/header"));
			Assert.Equal(rock.GetDescription(), Text("ui-hint/description"));
			var need = GameObject.Find("ui-hint/container/require/slot0/count").GetComponent<Text>();
			// The rock needs 3 gold. The count turns red because the player holds less.
			Assert.Equal("3", need.text);
			Assert.Equal(Color.red, need.color);
			Assert.Equal("gold", GameObject.Find("ui-hint/container/require/slot0/icon").GetComponent<Image>().sprite.name);
			Assert.Equal("5", Text("ui-hint/container/produce/slot0/count"));
			// With a single requirement, only slot0 is active. Find on the transform also reaches
			// the inactive slot1.
			Assert.False(GameObject.Find("ui-hint/container/require").transform.Find("slot1").gameObject.activeSelf);

			// An order that needs a worker the level lacks shows it first, in red, as one missing.
			Publish(new ShowHintCmd { target = rock, overrideRequire = Of(Resource.eType.FOOD, 1), workerType = WorkerEntity.eWorkerType.CUSTOM2, click = true });
			// The missing worker type takes slot0 with its own icon and count "-1", which pushes
			// the overridden food requirement to slot1.
			Assert.Equal("custom2", GameObject.Find("ui-hint/container/require/slot0/icon").GetComponent<Image>().sprite.name);
			Assert.Equal(new[] { "-1", "1" }, new[] { need.text, Text("ui-hint/container/require/slot1/count") });
			// need still points at slot0's Text, so it now reads the worker's entry.
			Assert.Equal(Color.red, need.color);

			rock.transform.position += Vector3.left;
			// The hint moves only after EventObjectMoved is published, landing on the rock's new
			// hint position.
			Publish(new EventObjectMoved { target = rock });
			Assert.Equal(rock.GetHintPosition(), GameObject.Find("ui-hint").transform.position);

			// A disabled object says why in red and points at what to do first; a HUD icon shows its own hint.
			Program.Line("hover ruins");
			Click("ruins");
			Assert.Equal("Build the alchemist's hut first", Text("ui-hint/header"));
			// GameObject.Find returns null for inactive objects as well, so the require container
			// is hidden or gone for a disabled object.
			Assert.Null(GameObject.Find("ui-hint/container/require"));
			Assert.Contains(Arrows(), a => a == Map<AlchemyBuilding>("alchemy").GetProgressBarPosition());
			Program.Line("hover decor/ui-info");
			Assert.Equal("Your resources", Text("ui-info/hint/Text"));
			Assert.Equal(1f, GameObject.Find("ui-info/hint").GetComponent<CanvasGroup>().alpha);

			// A hint sticking out at the top right moves down and 3 to the left, and no further.
			var hint = GameObject.Find("ui-hint").GetComponent<RectTransform>();
			// A 4 by 2 hint over a rock at (7.5, 3) sticks out at the top right. It ends exactly 3
			// left of the rock's hint position, to three decimals.
			hint.sizeDelta = new Vector2(4f, 2f);
			rock.transform.position = new Vector3(7.5f, 3f);
			Program.Line("hover rock");
			Assert.Equal(rock.GetHintPosition().x - 3f, hint.position.x, 3);
		}

		[Fact]
		public void G2_QueuedTasksAreNumberedAndRunningOnesShowTheirProgress()
		{
			StartLevel();
			// The town hall's worker icon is lit while its worker is at home.
			var slots = Object.FindObjectOfType<MainBuilding>().GetComponentsInChildren<UIClipSlot>(true);
			// The town hall has two clip slots and only the first is active.
			Assert.Equal(new[] { true, false }, slots.Select(c => c.gameObject.activeSelf));
			Assert.True(slots[0].transform.Find("enabled").gameObject.activeSelf);
			Click("tree");
			Click("tree2");
			Click("bush");
			var bush = Map<ResourceRestoreable>("bush");
			// Once orders are placed, the first slot switches from its enabled child to its
			// disabled one.
			Assert.True(slots[0].transform.Find("disabled").gameObject.activeSelf && !slots[0].transform.Find("enabled").gameObject.activeSelf);
			var markers = Shown<TaskMarkerEntity>().Where(m => m.target != null).ToArray();
			Assert.Equal(3, markers.Length);
			var queued = markers.Single(m => m.target == bush);
			// Of the three ordered targets, only the bush, ordered last, is queued. Its marker
			// reads "1" and sits on its marker position, while the other two markers have empty
			// labels.
			Assert.Equal("1", queued.GetComponentInChildren<TextMesh>().text);
			Assert.Equal(bush.GetTaskMarkerPosition(), queued.transform.position);
			Assert.All(markers.Where(m => m != queued), m => Assert.Equal("", m.GetComponentInChildren<TextMesh>().text));

			EngineLoop.Run(2f);
			var bar = Shown<TimebarEntity>().Single(b => b.target == Map<ResourceRestoreable>("tree"));
			// After 2 seconds the tree's time bar is partly filled, between 5% and 95%.
			Assert.InRange(bar.fill.fillAmount, 0.05f, 0.95f);

			// A refused order (the rock's tools cost gold) shows the error marker for a moment.
			Click("rock");
			Assert.Same(Map<ResourceMapEntity>("rock"), Shown<TaskMarkerNoEntity>().Single(m => m.target != null).target);
			EngineLoop.Run(1f);
			// One second later no error marker with a target remains.
			Assert.DoesNotContain(Shown<TaskMarkerNoEntity>(), m => m.target != null);
		}

		[Fact]
		public void G3_OutlinesAttentionArrowsAndTheFootstepsToABlocker()
		{
			StartLevel();
			var main = Object.FindObjectOfType<MainBuilding>();
			// At the start an arrow already points at the main building's progress bar.
			Assert.Contains(Arrows(), a => a == main.GetProgressBarPosition());
			Program.Line("hover tree");
			var tree = Map<ResourceRestoreable>("tree");
			var outline = Shown<OutlineHintEntity>().Single();
			Assert.Same(tree, outline.target);
			// Sprite names tell the cases apart: the workable tree gets the normal outline and the
			// rock, whose tools the player cannot pay, gets the unavailable one.
			Assert.Equal("outline_small_normal", outline.GetComponent<SpriteRenderer>().sprite.name);
			Program.Line("hover rock");
			Assert.Equal("outline_small_unavailable", Shown<OutlineHintEntity>().Single().GetComponent<SpriteRenderer>().sprite.name);
			Program.Line("hover alchemy");
			EngineLoop.Run(1f);
			// Hovering the alchemy building raises its level1 sprite's _Flash above 0.1 within a
			// second.
			Assert.True(Map<SpriteRenderer>("alchemy/level1").material.GetFloat("_Flash") > 0.1f);

			Publish(new ShowAttentionCmd { target = tree });
			// The attention entity sits on the target's progress bar position, and
			// ClearAttentionCmd removes it.
			Assert.Equal(tree.GetProgressBarPosition(), Shown<AttentionEntity>().Single().transform.position);
			Publish(new ClearAttentionCmd());
			Assert.Empty(Shown<AttentionEntity>());

			// The fallen tree lies on the only way to the bush in the corner: the order fails, footsteps lead to it
			// and an arrow points at it; once it is cleared the way is free.
			var fallen = Map<ResourceMapEntity>("fallentree");
			Program.Line("hover bush2");
			Click("bush2");
			Assert.Equal("No way there", Text("ui-hint/header"));
			Assert.Contains(Arrows(), a => a == fallen.GetProgressBarPosition());
			var steps = Shown<FootstepEntity>();
			Assert.True(steps.Length > 3);
			// Every footstep lies between the fallen tree's y and the main building's y, with 0.01
			// of slack at each end.
			Assert.All(steps, f => Assert.InRange(f.transform.position.y, fallen.transform.position.y - 0.01f, main.transform.position.y + 0.01f));
			EngineLoop.Run(6f);
			// Six seconds later the footsteps are gone.
			Assert.Empty(Shown<FootstepEntity>());

			// An arrow back from the pool points straight and has its own size, however it was shown before.
			var helper = Kernel<HelperService>();
			// Single requires exactly one arrow standing on the tree's progress bar position.
			Transform TreeArrow() => Shown<Entity>().Single(e => e.name == "arrow" && e.transform.position == tree.GetProgressBarPosition()).transform;
			helper.ShowArrow("turned", Vector3.zero, new Vector3(0f, 0f, 90f));
			// An arrow shown turned 90 degrees about z and then hidden. The next arrow taken from
			// the pool must not keep that turn.
			helper.HideArrow("turned");
			EngineLoop.Run(1f);
			Publish(new ShowArrowCmd { target = tree, scale = 1.5f, timeout = 0f });
			// The arrow at the tree has no rotation, even though its earlier use was turned.
			Assert.Equal(Quaternion.identity, TreeArrow().localRotation);
			EngineLoop.Run(1f);
			helper.ShowArrow("tutorial", tree);
			// Shown through the helper, the arrow at the tree has unit scale and keeps nothing of
			// the earlier 1.5 scale.
			Assert.Equal(Vector3.one, TreeArrow().localScale);
			// The footsteps shown again from the pool: every other one is mirrored, as the first time.
			Click("bush2");
			// (n + 1) / 2 rounds up, so the mirrored steps start with the first one. With 7
			// footsteps, 4 are mirrored: the 1st, 3rd, 5th and 7th.
			Assert.Equal((steps.Length + 1) / 2, Shown<FootstepEntity>().Count(f => f.transform.localScale.x < 0));
			// With the fallen tree cleared, the same order on bush2 now goes through and creates a
			// task.
			fallen.SimulateTaskComplete();
			Click("bush2");
			Assert.NotNull(Kernel<TaskService>().GetTaskForTarget(Map<ResourceRestoreable>("bush2")));
		}

		[Fact]
		public void G4_EffectsAndFloatingNumbersComeFromThePoolAndGoBack()
		{
			StartLevel();
			var at = new Vector3(1f, 2f, 0f);
			Publish(new PlayFXCmd { fxName = "fx-build-up", position = at, timeout = 1f });
			var fx = Shown<FXEntity>().Single(f => f.name == "fx-build-up");
			Assert.Equal(at, fx.transform.position);
			// The effect stands where it was asked and is emitting. Eight seconds later its object
			// is inactive again.
			Assert.True(fx.IsEmissionEnabled());
			EngineLoop.Run(8f);
			Assert.False(fx.gameObject.activeSelf);
			// The cleared fallen tree shakes the camera and floats its score.
			var camera = Camera.main.transform.position;
			Map<ResourceMapEntity>("fallentree").SimulateTaskComplete();
			// Clearing the fallen tree floats "+5" and moves the camera within 0.2 seconds. The 3
			// seconds that follow let both finish before the next checks.
			Assert.Contains(Shown<FloatTextEntity>(), f => f.GetComponentInChildren<Text>().text == "+5");
			EngineLoop.Run(0.2f);
			Assert.NotEqual(camera, Camera.main.transform.position);
			EngineLoop.Run(3f);

			Publish(new ShowFloatResources { resources = Of(Resource.eType.FOOD, 3), position = at, prefix = "+" });
			Publish(new ShowFloatText { text = "Well done", position = at });
			// The alpha filter picks the number just shown, apart from any faded entries still in
			// the list, such as the earlier "+5".
			var number = Shown<FloatResourceEntity>().Single(f => f.GetComponent<CanvasGroup>().alpha == 1f);
			// The prefix is put before the count, so 3 food reads "+3" next to the food icon.
			Assert.Equal("+3", number.GetComponentInChildren<Text>().text);
			Assert.Equal("food", number.transform.Find("Image").GetComponent<Image>().sprite.name);
			var text = Shown<FloatTextEntity>().Single(f => f.GetComponent<CanvasGroup>().alpha == 1f);
			Assert.Equal("Well done", text.GetComponentInChildren<Text>().text);
			EngineLoop.Run(1f);
			// After one second both have risen above the point they were shown at. Two seconds
			// later both are inactive.
			Assert.True(number.transform.position.y > at.y && text.transform.position.y > at.y);
			EngineLoop.Run(2f);
			Assert.False(number.gameObject.activeSelf || text.gameObject.activeSelf);

			// HideAll takes every floating number and text back to the pool at once.
			Publish(new ShowFloatResources { resources = Of(Resource.eType.FOOD, 1).Concat(Of(Resource.eType.GOLD, 1)).ToArray(), position = at });
			Publish(new ShowFloatText { text = "a", position = at });
			Publish(new ShowFloatText { text = "b", position = at });
			// The two visualizers are emptied separately, and afterwards none of their entries is
			// still at full alpha.
			Kernel<FloatResourceVisualizer>().HideAll();
			Kernel<FloatTextVisualizer>().HideAll();
			Assert.DoesNotContain(Shown<FloatResourceEntity>(), f => f.GetComponent<CanvasGroup>().alpha == 1f);
			Assert.DoesNotContain(Shown<FloatTextEntity>(), f => f.GetComponent<CanvasGroup>().alpha == 1f);
		}

		[Fact]
		public void G5_TheLevelOpensWithItsDialogueOneClickAtATimeAndNoTutorialFollowsWhenItIsOff()
		{
			StartLevel(dialogue: true);
			// Hidden by its command and shown again, the dialogue starts over from its first line.
			Publish(new HideDialogueCmd());
			Publish(new ShowDialogueCmd { name = "level_0_start" });
			// While the dialogue shows, the input service's current frame is "dialogue". Only the
			// speaking side's panel exists.
			Assert.Equal("dialogue", Kernel<InputService>().GetCurrentFrame());
			Assert.True(GameObject.Find("dialogue-left").activeInHierarchy);
			Assert.Null(GameObject.Find("dialogue-right"));
			Assert.Equal("Winter is near. We need wood!", Text("dialogue-left/back/Text"));
			Assert.Equal("hero", GameObject.Find("dialogue-left/icon/Image").GetComponent<Image>().sprite.name);
			// The press point is the screen centre moved 300 pixels down. At 1920 by 1080, for
			// example, that is (960, 240).
			var window = new Vector3(Screen.width / 2f, Screen.height / 2f - 300f);
			Press(window);
			// Each press advances one line. The second line is spoken by the right side, and the
			// left panel goes away.
			Assert.Equal("Then cut the trees, young one.", Text("dialogue-right/back/Text"));
			Assert.Null(GameObject.Find("dialogue-left"));
			Press(window);
			// The press after the last line removes the panel, clears the input frame and sends
			// DIALOGUE_CLOSED to the storm FSM.
			Assert.Null(GameObject.Find("dialogues-panel"));
			Assert.Null(Kernel<InputService>().GetCurrentFrame());
			Assert.Contains("DIALOGUE_CLOSED", GameObject.Find("StormService").GetComponent<PlayMakerFSM>().ReceivedEvents);
			EngineLoop.Run(1f);
			Assert.Null(GameObject.Find("tutorial-window"));
			// With the tutorial off, a second later there is no tutorial window and no input
			// filter.
			Assert.Null(Kernel<InputService>().filter);
		}

		[Fact]
		public void G6_AfterTheDialogueTheTutorialSpotlightsTheTreeUntilItIsClicked()
		{
			StartLevel(tutorial: true);
			var black = GameObject.Find("tutorial-black").GetComponent<SpriteRenderer>();
			EngineLoop.Run(0.2f);
			// At 0.2 the black cover is fully opaque with no window yet. At 1.2 it is fully
			// transparent and the window is up.
			Assert.Equal(1f, black.color.a);
			Assert.Null(GameObject.Find("tutorial-window"));
			EngineLoop.Run(1f);
			Assert.Equal(0f, black.color.a);
			var tree = Map<ResourceRestoreable>("tree");
			Assert.Equal("Cut the tree for wood", Text("tutorial-window/Text"));
			// Input is filtered to the tree, so a click on the catcher below leaves the window
			// open.
			Assert.Same(tree.gameObject, Kernel<InputService>().filter);
			Assert.Contains(Arrows(), a => a == tree.GetProgressBarPosition());
			var hole = GameObject.Find("tutorial-hole").GetComponent<SpriteRenderer>();
			// The hole's _PosX1 matches the viewport x of the tree's FX position, to three
			// decimals.
			Assert.Equal(Camera.main.WorldToViewportPoint(tree.GetFXPosition()).x, hole.material.GetFloat("_PosX1"), 3);
			Assert.InRange(hole.color.a, 0.6f, 0.7f);
			Click("catcher");
			Assert.NotNull(GameObject.Find("tutorial-window"));
			// Clicking the tree closes the window, removes the hole and clears the filter within a
			// second, and places the order on the tree.
			Click("tree");
			EngineLoop.Run(1f);
			Assert.Null(GameObject.Find("tutorial-window"));
			Assert.Null(GameObject.Find("tutorial-hole"));
			Assert.Null(Kernel<InputService>().filter);
			// A later hide of the hidden spotlight is no error.
			Assert.DoesNotContain("Error", Printed(() => Publish(new HideHoleCmd())));
			// The tutorial's end is the latest event the level FSM received.
			Assert.Equal("ON_TUTORIAL_COMPLETE", Map<PlayMakerFSM>("level-fsm").ReceivedEvents.Last());
			Assert.NotNull(Kernel<TaskService>().GetTaskForTarget(tree));
		}

		[Fact]
		public void G7_StormsStartAndStopOnTheLevelsTimers()
		{
			StartLevel();
			StartSnowStormEvent started = null;
			int stopped = 0;
			Subscribe<StartSnowStormEvent>(x => started = x);
			Subscribe<StopSnowStormEvent>(x => stopped++);
			var fsm = GameObject.Find("StormService").GetComponent<PlayMakerFSM>();
			// With a step of 0.1, there is no blizzard effect at 55.5. It appears before 58.5, but
			// StartSnowStormEvent is published only by 60.5, after the effect.
			EngineLoop.Run(55.5f, 0.1f);
			Assert.Empty(Shown<FXEntity>().Where(f => f.name == "fx-blizzard-storm"));
			EngineLoop.Run(3f, 0.1f);
			Assert.Single(Shown<FXEntity>(), f => f.name == "fx-blizzard-storm");
			Assert.Null(started);
			EngineLoop.Run(2f, 0.1f);
			// The storm is of type "snow" and needs 3 taps.
			Assert.Equal(3, started.tapCount);
			Assert.Equal("snow", started.type);
			Assert.Contains("STORM_STARTED", fsm.ReceivedEvents);
			EngineLoop.Run(18f, 0.1f);
			// By 78.5 the storm has stopped exactly once, STORM_STOPPED is the FSM's latest event,
			// and a second later the effect is gone.
			Assert.Equal(1, stopped);
			Assert.Equal("STORM_STOPPED", fsm.ReceivedEvents.Last());
			EngineLoop.Run(1f, 0.1f);
			Assert.Empty(Shown<FXEntity>().Where(f => f.name == "fx-blizzard-storm"));
		}

		[Fact]
		public void G8_TheAlchemyButtonSellsItsBrewAndTheTrapIsSetThroughItsOwnButtonAndFillsUp()
		{
			StartLevel();
			var alchemy = Map<AlchemyBuilding>("alchemy");
			var popup = Shown<UIAlchemyEntity>().Single();
			Assert.Same(alchemy, popup.target);
			// The popup stands on the alchemy building's hint position, to two decimals.
			Assert.Equal(0f, Vector2.Distance(alchemy.GetHintPosition(), popup.transform.position), 2);
			Assert.Equal("alchemy_icon", popup.button.transform.Find("icon").GetComponent<Image>().sprite.name);
			Assert.True(popup.button.interactable);
			Publish(new PopResourcesCmd { resources = Of(Resource.eType.FOOD, 1) });
			// Popping one food leaves the player short, so the button turns non-interactable. The
			// food given back makes it usable again.
			Assert.False(popup.button.interactable);
			Give(Resource.eType.FOOD, 1);
			Program.Line("hover " + popup.button.name);
			// The hovered button's hint shows a cost of 2 food.
			Assert.Equal("2", Text("ui-hint/container/require/slot0/count"));

			Click(popup.button.name);
			// The click takes both food, hides the popup and floats "-2".
			Assert.Equal(0, Count(Resource.eType.FOOD));
			Assert.False(popup.gameObject.activeSelf);
			Assert.Contains(Shown<FloatResourceEntity>(), f => f.GetComponentInChildren<Text>().text == "-2");
			EngineLoop.Run(2.5f);
			// At 2.5 the alchemy bar is about half full. Gold has arrived by 5.5, and the popup is
			// shown again for the same building.
			Assert.InRange(Shown<SimplebarEntity>().Single(b => b.target == (object)alchemy).transform.Find("fill").GetComponent<Image>().fillAmount, 0.4f, 0.6f);
			EngineLoop.Run(3f);
			Assert.Equal(1, Count(Resource.eType.GOLD));
			Assert.Same(alchemy, Shown<UIAlchemyEntity>().Single().target);

			var trap = Map<CatcherEntity>("catcher");
			Give(Resource.eType.FOOD, 1);
			// Giving food makes the trap's button appear, on the trap's hint position, showing the
			// empty sprite and interactable.
			var button = Shown<UIInteractButton>().Single();
			Assert.Same(trap, button.target);
			Assert.Equal(0f, Vector2.Distance(trap.GetHintPosition(), button.transform.position), 2);
			Assert.Equal("catcher_empty", button.GetComponent<Image>().sprite.name);
			Assert.True(button.GetComponent<Button>().interactable);
			Click(button.name);
			Assert.NotNull(Kernel<TaskService>().GetTaskForTarget(trap));
			// The click puts a task on the trap and hides the button. Once the trap is FULL, its
			// full child shows.
			Assert.False(button.gameObject.activeSelf);
			RunUntil(() => trap.currentState == CatcherEntity.eState.FULL);
			Assert.True(trap.transform.Find("full").gameObject.activeInHierarchy);
		}

		[Fact]
		public void G9_TheFirstWoodLiftsTheDarknessTheStorageTakesTheRoofAndShowsFlowersTheStormBringsTheNight()
		{
			StartLevel();
			var darkness = GameObject.Find("darkness");
			Click("tree");
			EngineLoop.Run(15f);
			// Fifteen seconds after the first tree order, the darkness is no longer clickable and
			// almost fully transparent.
			Assert.False(darkness.GetComponent<Collider2D>().enabled);
			Assert.True(darkness.GetComponent<SpriteRenderer>().color.a < 0.01f);
			Assert.NotNull(GameObject.Find("roof"));
			Assert.Null(GameObject.Find("flowers"));
			Click("storage");
			EngineLoop.Run(5f);
			// Five seconds after the storage is clicked, the roof is removed and every flower
			// renderer is fully opaque.
			Assert.Null(GameObject.Find("roof"));
			Assert.All(GameObject.Find("flowers").GetComponentsInChildren<SpriteRenderer>(), r => Assert.Equal(1f, r.color.a));
			var night = Camera.main.GetComponent<NightEffect>();
			// Brightness starts at 0.9, is 0.8 after 45 more and 0.6 after 20 more.
			Assert.Equal(0.9f, night.brightness);
			EngineLoop.Run(45f, 0.1f);
			Assert.Equal(0.8f, night.brightness);
			EngineLoop.Run(20f, 0.1f);
			Assert.Equal(0.6f, night.brightness);
		}

		[Fact]
		public void G9_SceneryAndDecorationsSetTheirValues()
		{
			StartLevel(dialogue: true);
			var camera = Camera.main;
			Assert.Equal(5f, camera.orthographicSize);
			// A map object lower on the screen is drawn in front; the darkness in front of all.
			Assert.True(Map<Transform>("rock").position.z < Map<Transform>("ruins").position.z);
			// The darkness sits at z -1000, in front of the map objects.
			Assert.Equal(-1000f, GameObject.Find("darkness").transform.position.z);
			// The smoke's animator speed lies within 15% of 1 either way.
			Assert.InRange(GameObject.Find("smoke").GetComponent<Animator>().speed, 0.85f, 1.15f);
			Assert.Equal(new Vector4(0, 0, 1, 1), GameObject.Find("pine").GetComponent<SpriteRenderer>().material.GetVector("_SpriteBounds"));
			Assert.Null(GameObject.Find("collectors-edition"));
			Assert.Equal(new Vector2(1920, 1080), GameObject.Find("Canvas").GetComponent<CanvasScaler>().referenceResolution);
			// The decor keeps a 1.777 aspect ratio against the 1920 by 1080 reference.
			Assert.Equal(1.777f, GameObject.Find("decor").GetComponent<AspectRatioFitter>().aspectRatio);
			var blink = GameObject.Find("ui-blink").GetComponent<Image>();
			// The blink alpha is saved before any time passes, to check later that it has changed.
			var alpha = blink.color.a;
			Assert.True(GameObject.Find("ui-highlight").GetComponent<Image>().material.GetFloat("_HighlightVisibility") > 0f);
			Assert.NotNull(GameObject.Find("ui-file-sprite").GetComponent<Image>().sprite);
			// The swaying UI tree keeps its values in its own material, not in the shared UI one.
			Assert.False(Graphic.defaultGraphicMaterial.HasProperty("_Skew"));
			// A shine over a plain panel without a sprite still sets up the pictures in it.
			var panel = SceneKit.Child<Image>(GameObject.Find("decor"), "panel");
			var shine = SceneKit.Child<Image>(panel.gameObject, "shine");
			shine.sprite = SceneKit.Sprite("ui_highlight");
			panel.gameObject.AddComponent<UIHighlightOnStart>();
			EngineLoop.Frame();
			// One frame after UIHighlightOnStart is added to the plain panel, the shine's
			// _SpriteBounds covers the whole unit square.
			Assert.Equal(new Vector4(0, 0, 1, 1), shine.material.GetVector("_SpriteBounds"));
			// The dialogue is closed before the hover so that it cannot take the input.
			CloseDialogue();

			Program.Line("hover ui-hover");
			var daytime = GameObject.Find("ui-daytime/fill").GetComponent<UIImageFlash>();
			daytime.Flash();
			camera.SendMessage("Shake");
			var position = camera.transform.position;
			EngineLoop.Run(0.3f);
			// After 0.3 the daytime fill is flashing and the shaken camera has moved. After 1.2
			// more the flash is over and the camera is back exactly where it was.
			Assert.True(daytime.IsFlashing());
			Assert.NotEqual(position, camera.transform.position);
			// Hovering ui-hover sets its animator's show flag.
			Assert.True(GameObject.Find("ui-hover").GetComponent<Animator>().GetBool("show"));
			// The blinking picture's alpha moves with the time, within 0 to 1.
			Assert.NotEqual(alpha, blink.color.a);
			Assert.All(new[] { alpha, blink.color.a }, a => Assert.InRange(a, 0f, 1f));
			EngineLoop.Run(1.2f);
			Assert.False(daytime.IsFlashing());
			Assert.Equal(position, camera.transform.position);

			// Each of these acts at a random moment within its own timeout (the bubble's is up to 25 s).
			var flag = GameObject.Find("flag").transform;
			// One flag per decoration, in the order checked below: flag turn, alchemy flash, bird
			// idle action, goat play, bubble fade.
			var acted = new bool[5];
			// At most 900 frames, stopping early once all five have acted.
			for (int i = 0; i < 900 && !acted.All(x => x); i++)
			{
				EngineLoop.Frame();
				// The |= operator keeps a flag once it is set, so each decoration needs to act
				// only once in the window.
				acted[0] |= flag.rotation != Quaternion.identity;
				acted[1] |= Map<SpriteRenderer>("alchemy/level1").material.GetFloat("_Flash") > 0.1f;
				acted[2] |= GameObject.Find("bird").GetComponent<Animator>().GetBool("action_idle");
				acted[3] |= GameObject.Find("ui-goat").GetComponent<Animator>().GetBool("play");
				acted[4] |= GameObject.Find("bubble").GetComponent<SpriteRenderer>().color.a < 1f;
			}
			Assert.All(acted, Assert.True);
			// The standalone build's own cursor shrinks while the button is down.
			Input.PressMouseButton(0);
			EngineLoop.Frame();
			// One frame after the button goes down, the cursor texture is the small one loaded
			// from Resources.
			Assert.Same(Resources.Load("Cursor/mouse_cursor_small"), Cursor.texture);
		}
	}
}
