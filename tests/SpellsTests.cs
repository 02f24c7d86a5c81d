using System.Linq;
using Assets.Game.Classes;
using GartaLin.Classes;
using GartaLin.Components;
using GartaLin.Host.Scenes;
using GartaLin.Services;
using uFrame.Kernel;
using UniRx;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using Xunit;

namespace GartaLin.Tests
{
	// F1-F3: spells, stars and pickups, equipment on level0, played through its HUD and map.
	public class SpellsTests : GameTest
	{
		static void StartLevel()
		{
			SceneKit.RegisterAll();
			var profiles = UserProfileManager.GetInstance();
			profiles.CreateProfile("Anna");
			profiles.SelectProfile(profiles.GetProfile("anna"));
			SceneManager.LoadScene("init");
			for (int i = 0; i < 100 && Application.loadedLevelName != "mainmenu"; i++)
				EngineLoop.Frame();
			Reload();
		}

		static void Reload()
		{
			PreloaderService.instance.LoadScene("level0");
			EngineLoop.Run(1f);
			foreach (var button in new[] { "briefing-start", "spell-tutorial-close" })
				if (Active(button)) Click(button);
			OptionsManager.Tutorial = false;
			Input.PressMouseButton(0);
			EngineLoop.Run(0.5f);
			CloseDialogue();
		}

		static bool Active(string name)
		{
			var go = GameObject.Find(name);
			return go != null && go.activeInHierarchy && (go.GetComponent<CanvasGroup>() == null || go.GetComponent<CanvasGroup>().alpha > 0);
		}

		static void Click(string name)
		{
			EventSystem.SimulateClick(GameObject.Find(name));
			EngineLoop.Run(0.5f);
		}

		// A mouse click on a map object, then the mouse moves away to an empty corner.
		static void ClickMap(string name)
		{
			Input.SetMousePosition(Camera.main.WorldToScreenPoint(GameObject.Find("root/" + name).transform.position));
			EngineLoop.Frame();
			Input.PressMouseButton(0);
			EngineLoop.Run(0.1f);
			Input.SetMousePosition(Vector3.zero);
		}

		static void RunUntil(System.Func<bool> done, float seconds = 30f)
		{
			for (float t = 0; t < seconds && !done(); t += 0.25f)
				EngineLoop.Run(0.25f);
			Assert.True(done());
		}

		static T Service<T>() where T : class => uFrameKernel.Container.Resolve<T>();

		[Fact]
		public void F1_PointsFillTheSlotAndItsClickCastsFreezeTimeThatStopsTheClockForItsTime()
		{
			StartLevel();
			var spells = Service<SpellService>();
			var time = Service<LevelTimeService>();
			var slot = GameObject.Find("slots/slot0").GetComponent<UISpellSlot>();
			Assert.False(GameObject.Find("slots").transform.Find("slot1").gameObject.activeSelf);
			EngineLoop.Run(30f);
			Input.PressKey(KeyCode.Alpha1);
			EngineLoop.Run(1f);
			Assert.False(spells.IsSpellRunning(eSpellType.FREEZE_TIME));
			Assert.Equal(UISpellSlot.eState.UNAVAILABLE, slot.state);
			RunUntil(() => slot.state == UISpellSlot.eState.AVAILABLE, 15f);
			Assert.Equal(40f, spells.Points);
			Click("slots/slot0");
			Assert.True(spells.IsSpellRunning(eSpellType.FREEZE_TIME));
			Assert.Equal(UISpellSlot.eState.RUNNING, slot.state);
			var frozen = time.GetLevelTime();
			EngineLoop.Run(9f);
			Assert.Equal(frozen, time.GetLevelTime());
			EngineLoop.Run(2f);
			Assert.False(spells.IsSpellRunning(eSpellType.FREEZE_TIME));
			Assert.True(time.GetLevelTime() > frozen);

			// The tutorial was shown once: the level again goes straight to the start panel.
			PreloaderService.instance.LoadScene("level0");
			EngineLoop.Run(1f);
			Click("briefing-start");
			Assert.False(Active("ui-spell-tutorial"));
			Assert.True(Active("ui-start-panel"));
		}

		[Fact]
		public void F1_TheTimedSpellsLastTheirConfiguredTime()
		{
			StartLevel();
			var spells = Service<SpellService>();
			var worker = Service<WorkerManager>().GetAllWorkers().First(w => w.workerType == WorkerEntity.eWorkerType.WORKER);
			var workers = Service<WorkerManager>().GetAllWorkers().Count();
			var run = worker.GetRunSpeed();
			spells.StartSpell(eSpellType.RUN_FAST);
			spells.StartSpell(eSpellType.WORK_FAST);
			spells.StartSpell(eSpellType.BONUS_WORKER);
			var others = new[] { eSpellType.BAG_BONUS, eSpellType.INSTANT_RESTORE, eSpellType.FAST_RESOURCES_OUTPUT };
			foreach (var spell in others)
				spells.StartSpell(spell);
			EngineLoop.Run(1f);
			Assert.Equal(run * 1.5f, worker.GetRunSpeed());
			Assert.Equal(2f, worker.GetInteractionSpeed());
			Assert.True(Service<WorkerManager>().GetAllWorkers().Count() > workers);
			EngineLoop.Run(5f);
			Assert.All(others, s => Assert.True(spells.IsSpellRunning(s)));
			EngineLoop.Run(5f);
			Assert.Equal(run, worker.GetRunSpeed());
			Assert.True(spells.IsSpellRunning(eSpellType.BONUS_WORKER));
			EngineLoop.Run(6f);
			Assert.Empty(spells.runningSpells);
		}

		[Fact]
		public void F2_TheRepairedShrineSendsASpellStarAndThrowsStarsCollectedUnderThePointer()
		{
			StartLevel();
			float points = 0;
			uFrameKernel.EventAggregator.GetEvent<PushPointsEvent>().Subscribe(x => points += x.points);
			ClickMap("shrine");
			RunUntil(() => points == 50f);
			var stars = Object.FindObjectsOfType<StarResourceEntity>();
			Assert.Equal(3, stars.Length);
			Input.SetMousePosition(Camera.main.WorldToScreenPoint(stars[0].transform.position));
			EngineLoop.Run(2f);
			Assert.True(points >= 60f);
			RunUntil(() => Object.FindObjectsOfType<StarResourceEntity>().Length == 0, 10f);
		}

		[Fact]
		public void F2_TheGoldFishShowsOnItsTimerAndGivesPointsWhenClicked()
		{
			StartLevel();
			var fish = GameObject.Find("goldfish").GetComponent<GoldFishEntity>();
			float points = 0;
			uFrameKernel.EventAggregator.GetEvent<PushPointsEvent>().Subscribe(x => points += x.points);
			ClickMap("goldfish");
			EngineLoop.Run(2f);
			Assert.Equal(0f, points);
			RunUntil(() => fish.openState.activeSelf, 21f);
			RunUntil(() => !fish.openState.activeSelf, 9f);
			RunUntil(() => fish.openState.activeSelf, 21f);
			ClickMap("goldfish");
			Assert.True(fish.closeState.activeSelf);
			RunUntil(() => points == 20f, 3f);
		}

		[Fact]
		public void F3_TheChestUnlocksTheClockWhichIsSavedChosenAndLengthensSpells()
		{
			StartLevel();
			var equipment = Service<EquipmentService>();
			Assert.False(Active("ui-equipment-button"));
			ClickMap("chest");
			RunUntil(() => Active("ui-equipment-unlocked"));
			Click("equipment-unlocked-close");
			Assert.True(Active("ui-equipment-button"));
			var profile = UserProfileManager.GetInstance().GetCurrentProfile();
			Assert.True(profile.GetStorageBool("clock_unlocked"));

			Click("equipment-button");
			Assert.True(Active("ui-equipment-selection"));
			Click("equipment-speed_up");
			Assert.Equal(EquipmentService.eEquipmentType.CLOCK, equipment.current);
			equipment.UnlockEquipment(EquipmentService.eEquipmentType.SPEED_UP, false);
			var selected = GameObject.Find("equipment-speed_up").transform.Find("selected").gameObject;
			Click("equipment-speed_up");
			Assert.True(selected.activeSelf);
			Click("equipment-clock");
			Click("equipment-selection-close");
			Assert.False(selected.activeSelf);

			Reload();
			Assert.Equal(EquipmentService.eEquipmentType.CLOCK, Service<EquipmentService>().current);
			Service<SpellService>().StartSpell(eSpellType.FREEZE_TIME);
			Assert.Equal(13f, Service<SpellService>().runningSpells.Single().timeout);
		}
	}
}
