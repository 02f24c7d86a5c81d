/*
 * Plays level0 to test spells, spell stars, the gold fish and equipment. The services come from
 * Kernel<T>, and the HUD is driven by clicks, keys and hovers. Some tests first rewrite level_0's
 * baffs entry in the levelbalance table, so the level opens with those spell slots and costs.
 * FillEdge gives the screen x where the spell bar's fill ends, which is where flying rewards are
 * checked to arrive.
 */
using System.Globalization;
using System.Linq;
using System.Threading;
using Assets.Game.Classes;
using GartaLin.Classes;
using GartaLin.Components;
using GartaLin.Host;
using GartaLin.Services;
using UnityEngine;
using Xunit;

namespace GartaLin.Tests
{
	// F1-F3: spells, stars and pickups, equipment on level0, played through its HUD and map.
	public class SpellsTests : GameTest
	{
		[Fact]
		public void F1_PointsFillTheSlotAndItsClickCastsFreezeTimeThatStopsTheClockForItsTime()
		{
			StartLevel();
			var spells = Kernel<SpellService>();
			var time = Kernel<LevelTimeService>();
			var slot = GameObject.Find("slots/slot0").GetComponent<UISpellSlot>();
			// Only the first spell slot is shown on level0 by default.
			Assert.False(GameObject.Find("slots").transform.Find("slot1").gameObject.activeSelf);
			EngineLoop.Run(30f);
			// After 30 seconds the points still fall short of the cost, so pressing key Alpha1
			// casts nothing.
			Program.Line("key Alpha1");
			Assert.False(spells.IsSpellRunning(eSpellType.FREEZE_TIME));
			Assert.Equal(UISpellSlot.eState.UNAVAILABLE, slot.state);
			// Within 15 more seconds the points reach the 40 the slot costs.
			RunUntil(() => slot.state == UISpellSlot.eState.AVAILABLE, 15f);
			Assert.Equal(40f, spells.Points);
			Click("slots/slot0");
			Assert.True(spells.IsSpellRunning(eSpellType.FREEZE_TIME));
			Assert.Equal(UISpellSlot.eState.RUNNING, slot.state);
			var frozen = time.GetLevelTime();
			// The level clock stands still for 9 seconds of freeze; 2 more seconds end the spell
			// and let the clock move on.
			EngineLoop.Run(9f);
			Assert.Equal(frozen, time.GetLevelTime());
			EngineLoop.Run(2f);
			Assert.False(spells.IsSpellRunning(eSpellType.FREEZE_TIME));
			Assert.True(time.GetLevelTime() > frozen);

			// The tutorial was shown once: the level again goes straight to the start panel.
			Open("level0");
			Click("briefing-start");
			Assert.False(Active("ui-spell-tutorial"));
			Assert.True(Active("ui-start-panel"));
		}

		// Two spells of 40 points each are ready at 40: the bot's "any spell" starts one, the points pay for no more.
		[Fact]
		public void F1_AnySpellStartsOnlyTheSpellsThePointsPayFor()
		{
			Begin();
			// Two spells cost 40 each and the third slot is empty.
			ConfigDatabase.instance.GetTable("levelbalance").GetData()["level_0"]["baffs"] = "freeze_time:40,run_fast:40,none";
			OptionsManager.Tutorial = false;
			Open("level0");
			StartOpenedLevel();
			var spells = Kernel<SpellService>();
			// Once RUN_FAST is affordable, the 40 points also cover freeze_time, so both are
			// candidates.
			RunUntil(() => spells.IsAvalible(eSpellType.RUN_FAST), 60f);
			spells.TryUseAnySpell();
			Assert.Single(spells.runningSpells);
		}

		[Fact]
		public void F1_ASpellCostWithADecimalPointReadsTheSameInAGermanLocale()
		{
			Begin();
			ConfigDatabase.instance.GetTable("levelbalance").GetData()["level_0"]["baffs"] = "freeze_time:40.5,none,none";
			float cost = 0;
			// The slot position event carries the cost parsed from the config string.
			Subscribe<UISpellSlotPositionChange>(x => cost = x.points);
			var culture = Thread.CurrentThread.CurrentCulture;
			// In de-DE the decimal separator is a comma, so a culture-bound parse of "40.5" would
			// not give 40.5. The finally block restores the culture for later tests.
			Thread.CurrentThread.CurrentCulture = new CultureInfo("de-DE");
			try
			{
				Open("level0");
			}
			finally
			{
				Thread.CurrentThread.CurrentCulture = culture;
			}
			Assert.Equal(40.5f, cost);
		}

		[Fact]
		public void F1_TheTimedSpellsLastTheirConfiguredTime()
		{
			StartLevel();
			var spells = Kernel<SpellService>();
			// Only a worker of type WORKER is used, for the run and work speed checks.
			var worker = Kernel<WorkerManager>().GetAllWorkers().First(w => w.workerType == WorkerEntity.eWorkerType.WORKER);
			var workers = Kernel<WorkerManager>().GetAllWorkers().Count();
			var run = worker.GetRunSpeed();
			spells.StartSpell(eSpellType.RUN_FAST);
			spells.StartSpell(eSpellType.WORK_FAST);
			spells.StartSpell(eSpellType.BONUS_WORKER);
			var others = new[] { eSpellType.BAG_BONUS, eSpellType.INSTANT_RESTORE, eSpellType.FAST_RESOURCES_OUTPUT };
			foreach (var spell in others)
				spells.StartSpell(spell);
			// After one second run speed is 1.5 times the base, work speed is 2, and the bonus
			// worker has been added.
			EngineLoop.Run(1f);
			Assert.Equal(run * 1.5f, worker.GetRunSpeed());
			Assert.Equal(2f, worker.GetInteractionSpeed());
			Assert.True(Kernel<WorkerManager>().GetAllWorkers().Count() > workers);
			// At 6 seconds the other three spells are all still running.
			EngineLoop.Run(5f);
			Assert.All(others, s => Assert.True(spells.IsSpellRunning(s)));
			// By 11 seconds RUN_FAST has ended, while BONUS_WORKER lasts longer.
			EngineLoop.Run(5f);
			Assert.Equal(run, worker.GetRunSpeed());
			Assert.True(spells.IsSpellRunning(eSpellType.BONUS_WORKER));
			// By 17 seconds every spell has ended.
			EngineLoop.Run(6f);
			Assert.Empty(spells.runningSpells);
		}

		// Where the spell bar's fill ends, the place that stars and the gold fish's trail fly to (within 2: the bar
		// gains a point, 0.67 of its 100 wide, each second).
		static float FillEdge()
		{
			// GetWorldCorners fills the array as bottom-left, top-left, top-right and
			// bottom-right. Lerping from corners[0].x to corners[3].x by fillAmount gives the
			// fill's end: for a left edge at 0, a right edge at 100 and a fill of 0.4, that is 40.
			var fill = Object.FindObjectOfType<UISpellPanel>().fillImage;
			var corners = new Vector3[4];
			fill.rectTransform.GetWorldCorners(corners);
			return Mathf.Lerp(corners[0].x, corners[3].x, fill.fillAmount);
		}

		[Fact]
		public void F2_TheRepairedShrineSendsASpellStarAndThrowsStarsCollectedUnderThePointer()
		{
			StartLevel();
			// These 60 points are pushed before the subscription, so the counter only sees what
			// the shrine and stars give.
			Publish(new PushPointsEvent { points = 60 });
			float points = 0;
			Subscribe<PushPointsEvent>(x => points += x.points);
			Click("shrine");
			RunUntil(() => Object.FindObjectOfType<SpellStarEntity>() != null);
			var edge = FillEdge();
			// The spell star's 50 points are counted as its trail reaches the fill edge.
			RunUntil(() => points == 50f);
			Assert.InRange(Object.FindObjectOfType<SpellStarEntity>().trail.transform.position.x, edge - 2f, edge + 2f);
			var stars = Object.FindObjectsOfType<StarResourceEntity>();
			Assert.Equal(3, stars.Length);
			// Hovering a thrown star collects it, adding at least 10 more points within two
			// seconds.
			Program.Line("hover " + stars[0].name);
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
			Subscribe<PushPointsEvent>(x => points += x.points);
			// A click on the closed fish gives nothing.
			Click("goldfish");
			EngineLoop.Run(2f);
			Assert.Equal(0f, points);
			// The fish opens within 21 seconds, closes within 9 and opens again within 21.
			RunUntil(() => fish.openState.activeSelf, 21f);
			RunUntil(() => !fish.openState.activeSelf, 9f);
			RunUntil(() => fish.openState.activeSelf, 21f);
			Click("goldfish");
			Assert.True(fish.closeState.activeSelf);
			var edge = FillEdge();
			// A click on the open fish gives 20 points within 3 seconds, and its trail ends at the
			// fill edge.
			RunUntil(() => points == 20f, 3f);
			Assert.InRange(fish.trail.transform.position.x, edge - 2f, edge + 2f);
		}

		[Fact]
		public void F3_TheChestUnlocksTheClockWhichIsSavedChosenAndLengthensSpells()
		{
			StartLevel();
			var equipment = Kernel<EquipmentService>();
			// The equipment button stays hidden until the chest unlocks the clock.
			Assert.False(Active("ui-equipment-button"));
			Click("chest");
			RunUntil(() => Active("ui-equipment-unlocked"));
			Click("equipment-unlocked-close");
			Assert.True(Active("ui-equipment-button"));
			Assert.True(Profile.GetStorageBool("clock_unlocked"));

			Click("equipment-button");
			Assert.True(Active("ui-equipment-selection"));
			// SPEED_UP is still locked at this point, so clicking it leaves CLOCK chosen.
			Click("equipment-speed_up");
			Assert.Equal(EquipmentService.eEquipmentType.CLOCK, equipment.current);
			equipment.UnlockEquipment(EquipmentService.eEquipmentType.SPEED_UP, false);
			var selected = GameObject.Find("equipment-speed_up").transform.Find("selected").gameObject;
			Click("equipment-speed_up");
			// Once unlocked, SPEED_UP can be chosen and its selected marker shows; choosing the
			// clock and closing the window hides the marker again.
			Assert.True(selected.activeSelf);
			Click("equipment-clock");
			Click("equipment-selection-close");
			Assert.False(selected.activeSelf);

			Open("level0");
			StartOpenedLevel();
			Assert.Equal(EquipmentService.eEquipmentType.CLOCK, Kernel<EquipmentService>().current);
			Kernel<SpellService>().StartSpell(eSpellType.FREEZE_TIME);
			// With the clock, FREEZE_TIME lasts 13 seconds, while in the first test it ended
			// between 9 and 11 seconds.
			Assert.Equal(13f, Kernel<SpellService>().runningSpells.Single().timeout);
		}
	}
}
