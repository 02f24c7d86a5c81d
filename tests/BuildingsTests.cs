/*
 * Plays levels 0 and 1 through the GameTest helpers and checks outcomes by state, not by drawing.
 * Each test starts a level, takes map objects by name or path, clicks them, gives resources or
 * completes their tasks directly, and advances the clock with EngineLoop.Run or RunUntil. It then
 * asserts levels, resource counts, texts, and which child objects are active.
 */
using System.Linq;
using GartaLin.Classes;
using GartaLin.Components;
using GartaLin.Host;
using GartaLin.Services;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace GartaLin.Tests
{
	// D4, D8-D11: level0's tower and level1's objects.
	public class BuildingsTests : GameTest
	{
		/// <summary>
		/// activeInHierarchy, so a child counts as shown only when it and every parent are active;
		/// the tests use activeSelf where the object itself is hidden.
		/// </summary>
		static bool Shown(Component state) { return state.gameObject.activeInHierarchy; }

		[Fact]
		public void D4_TheTowerIsBuiltUnderItsBarInThreeSecondsToItsCapAndARightClickRefunds()
		{
			StartLevel();
			var tower = Map<RadioTower>("tower");
			Assert.True(Shown(tower.transform.Find("build-marker-disabled")));
			Give(Resource.eType.MATERIALS, 2);
			// Two materials are enough to switch the tower's marker from disabled to enabled.
			Assert.True(Shown(tower.transform.Find("build-marker-enabled")));

			Click("tower");
			// Starting the build spends both materials at once.
			Assert.Equal(0, Count(Resource.eType.MATERIALS));
			var bar = Object.FindObjectsOfType<UpgradeBarEntity>().Single(b => b.target == tower);
			EngineLoop.Run(1.2f);
			// 1.2 s into a 3 s build the fill is about 1.2 / 3 = 0.4, so the range allows for
			// frame steps.
			Assert.InRange(bar.transform.Find("fill").GetComponent<Image>().fillAmount, 0.4f, 0.6f);
			Program.Line("rclick tower");
			// The right click cancels the build: both materials come back, the bar hides and the
			// level stays 0.
			Assert.Equal(2, Count(Resource.eType.MATERIALS));
			Assert.False(bar.gameObject.activeSelf);
			Assert.Equal(0, tower.level);

			Click("tower");
			// 3.5 s is past the 3 s build, so it has finished.
			EngineLoop.Run(3.5f);
			Assert.Equal(1, tower.level);
			Assert.True(Shown(tower.transform.Find("level1")) && !bar.gameObject.activeSelf);
			// Finishing the build adds 30 to the score.
			Assert.Equal("30", Text("ui-score-text"));
			// maxlevels caps the tower at 1; the hut, past level 0, takes a toolbox instead of its cost.
			Give(Resource.eType.MATERIALS, 3);
			Click("tower");
			// A tower at its cap takes nothing: all 3 materials stay.
			Assert.Equal(3, Count(Resource.eType.MATERIALS));
			Give(Resource.eType.UPGRADE, 1);
			var hut = Map<LivingBuilding>("hut");
			Click("hut");
			Assert.Equal(0, Count(Resource.eType.UPGRADE));
			Assert.Equal(3, Count(Resource.eType.MATERIALS));
			EngineLoop.Run(3.5f);
			// The hut goes up one more level after 3.5 s.
			Assert.Equal(2, hut.level);
		}

		// A toolbox pays only for upgrades: it does not mark an unbuilt tower as buildable.
		[Fact]
		public void D4_AToolboxAloneLeavesTheBuildMarkerOff()
		{
			StartLevel();
			var tower = Map<RadioTower>("tower");
			Give(Resource.eType.UPGRADE, 1);
			Assert.True(Shown(tower.transform.Find("build-marker-disabled")) && !Shown(tower.transform.Find("build-marker-enabled")));
		}

		[Fact]
		public void D8_AWorkerRepairsTheWellAndOnlyThenAFireCanBeFought()
		{
			StartLevel(level: 1);
			var fire = Map<FireEntity>("fire");
			Click("fire");
			Assert.Equal("Repair the well first", Text("ui-hint/header"));
			// A refused click leaves the fire without any task.
			Assert.Null(Kernel<TaskService>().GetTaskForTarget(fire));

			var well = Map<ResourceRepairable>("well");
			Click("well");
			Assert.Equal(4, Count(Resource.eType.FOOD));
			// The worker's repair takes time, so the test waits until the well reaches level 1.
			RunUntil(() => well.level == 1);
			Assert.True(Shown(well.transform.Find("fixed")) && !Shown(well.transform.Find("broken")));
			// A repaired well offers no more work.
			Assert.False(well.IsWorkAvailable());
			Click("fire");
			Assert.NotNull(Kernel<TaskService>().GetTaskForTarget(fire));
		}

		[Fact]
		public void D8_StepsLeaveTheMapAfterTheLastAndATimerFallsBackWhenLeftAlone()
		{
			StartLevel(level: 1);
			var logs = Map<ResourceStepEntity>("logs");
			var drum = Map<TimerEntity>("drum");
			logs.SimulateTaskComplete();
			logs.SimulateTaskComplete();
			// After two of three completions, the "one" child is shown and the entity still takes
			// work.
			Assert.True(Shown(logs.transform.Find("one")) && logs.isEnabled);
			logs.SimulateTaskComplete();
			// The third completion deactivates the whole object.
			Assert.False(logs.gameObject.activeSelf);

			drum.SimulateTaskComplete();
			Assert.True(Shown(drum.transform.Find("beat1")));
			Assert.Contains(Shown<SimplebarEntity>(), b => b.target == drum);
			// The drum is left alone for 5.5 s, so it falls back to level 0 with beat0 shown.
			EngineLoop.Run(5.5f);
			Assert.Equal(0, drum.level);
			Assert.True(Shown(drum.transform.Find("beat0")));
		}

		[Fact]
		public void D9_LocksOpenWhenTheirKeyIsDoneAndTheBigFireMeltsTheIce()
		{
			StartLevel(level: 1);
			var crate = Map<ResourceMapEntity>("crate");
			var frozen = Map<ResourceMapEntity>("frozen");
			var ice = Map<IceItem>("ice");
			var embers = Map<ResourceMapEntity>("embers");
			Assert.False(crate.isEnabled || frozen.isEnabled);
			Map<TopResource>("snowdrift").SimulateTaskComplete();
			// Completing the snowdrift unlocks only the crate; the frozen lock waits for the big
			// fire.
			Assert.True(crate.isEnabled);

			Map<BigFireEntity>("bigfire").SimulateTaskComplete();
			Assert.True(frozen.isEnabled && !ice.gameObject.activeSelf && !embers.gameObject.activeSelf);
		}

		[Fact]
		public void D9_ABombTicksOnceItsTriggerIsDoneAndAnEnemyAppearsThen()
		{
			StartLevel(level: 1);
			var bomb = Map<BombEntity>("bomb");
			var ogre = Map<AppearEnemy>("ogre");
			Assert.False(ogre.GetComponent<SpriteRenderer>().enabled);
			// The bomb's bar is not shown before its trigger is done.
			Assert.DoesNotContain(Shown<SimplebarEntity>(), b => b.target == bomb);

			Map<ResourceMapEntity>("crate").SimulateTaskComplete();
			Assert.Contains(Shown<SimplebarEntity>(), b => b.target == bomb);
			EngineLoop.Run(1f);
			// One second after the crate is done, the ogre is visible and can be clicked.
			Assert.True(ogre.GetComponent<SpriteRenderer>().enabled && ogre.GetComponent<Collider2D>().enabled);
			EngineLoop.Run(9.5f);
			// After another 9.5 s (10.5 s in all) the bomb has gone off.
			Assert.Equal(1, bomb.level);
			Assert.True(Shown(bomb.transform.Find("exploded")));
		}

		[Fact]
		public void D9_APandaIsCarriedHomeAndAVeinRunsOut()
		{
			StartLevel(level: 1);
			var panda = Map<PandaEntity>("panda");
			var home = Map<PandaHome>("pandahome");
			var vein = Map<MineBuilding>("vein");
			Click("panda");
			RunUntil(() => Shown(home.transform.Find("panda1")));
			// Only the first home slot fills, and the carried panda leaves the map.
			Assert.False(Shown(home.transform.Find("panda2")) || panda.gameObject.activeSelf);

			Assert.Equal(2, vein.GetStack()[0].Count);
			vein.SimulateTaskComplete();
			vein.SimulateTaskComplete();
			// A vein with a stack of 2 is empty after two completions, but unlike the logs it
			// stays on the map.
			Assert.True(Shown(vein.transform.Find("empty")) && vein.gameObject.activeSelf);
		}

		[Fact]
		public void D10_TheTowerDropsTheChosenResourceByParachuteAndAMineLeavesAPile()
		{
			StartLevel();
			var tower = Map<RadioTower>("tower");
			Give(Resource.eType.MATERIALS, 2);
			Click("tower");
			EngineLoop.Run(3.5f);
			var radio = Object.FindObjectsOfType<UIRadioEntity>().Single(u => u.target == tower);
			Click("radio-food");
			Assert.False(radio.gameObject.activeSelf);
			// Choosing food closes the radio and saves the choice as a true flag under "FOOD" in
			// the profile storage.
			Assert.True((bool)Profile.storage["FOOD"]);
			EngineLoop.Run(1.5f);
			var pile = Object.FindObjectsOfType<ResourceMapEntity>().Single(e => e.id == "food_big");
			// 1.5 s later a "food_big" pile lands on the foundation's position.
			Assert.Equal(Map<RadioTowerFoundation>("foundation").transform.position, pile.transform.position);

			Click(pile.name);
			RunUntil(() => Count(Resource.eType.FOOD) == 5);
			RunUntil(() => Shown<SimplebarEntity>().Any(b => b.target == tower));
			// Once the pile is collected, the tower produces again and its radio returns within 11
			// s.
			RunUntil(() => Object.FindObjectsOfType<UIRadioEntity>().Any(u => u.target == tower), 11f);
		}

		// Without a foundation the tower still comes to its radio and, told what to drop, produces again.
		[Fact]
		public void D10_ATowerWithoutAFoundationProducesOverAndOver()
		{
			StartLevel();
			var tower = Map<RadioTower>("tower");
			// With the foundation cleared, the drop has no landing spot, yet production must still
			// repeat.
			tower.foundation = null;
			Give(Resource.eType.MATERIALS, 2);
			Click("tower");
			RunUntil(() => Object.FindObjectsOfType<UIRadioEntity>().Any(u => u.target == tower), 5f);
			Click("radio-food");
			RunUntil(() => Shown<SimplebarEntity>().Any(b => b.target == tower), 2f);
		}

		[Fact]
		public void D10_AQuarryLeavesAPileBiggerWithTheCoolDogAndAToolshedAToolbox()
		{
			StartLevel(level: 1);
			Map<BaseEnemy>("troll").SimulateTaskComplete();
			var quarry = Map<MineProducingBuilding>("quarry");
			quarry.SimulateTaskComplete();
			var gold = Object.FindObjectsOfType<ResourceMapEntity>().Single(e => e.id == "gold_big");
			// The pile lands at the quarry's position offset by producePoint.
			Assert.Equal(quarry.transform.position + quarry.producePoint, gold.transform.position);
			Click(gold.name);
			RunUntil(() => Count(Resource.eType.GOLD) == 3);

			Kernel<EquipmentService>().SetEquipment(EquipmentService.eEquipmentType.COOL_DOG);
			quarry.SimulateTaskComplete();
			// With the cool dog equipped, the second pile is "gold_very_big" and holds 5.
			Assert.Equal(5, Object.FindObjectsOfType<ResourceMapEntity>().Single(e => e.id == "gold_very_big").GetProduce()[0].Count);
			// After two productions the quarry shows its empty child and offers no work.
			Assert.True(Shown(quarry.transform.Find("empty")) && !quarry.IsWorkAvailable());
			Map<MineProducingBuilding>("toolshed").SimulateTaskComplete();
			Assert.Contains(Object.FindObjectsOfType<ResourceMapEntity>(), e => e.id == "upgrade");
		}

		[Fact]
		public void D11_ARaftFerriesAWorkerAcrossAndARepairedLadderLetsHimClimb()
		{
			StartLevel(level: 1);
			var raft = Map<TransportEntity>("raft");
			var worker = Kernel<WorkerManager>().GetAllWorkers().First(w => w.workerType == WorkerEntity.eWorkerType.WORKER && w.IsFree());
			worker.mover.MoveTo(Map<Transform>("PathData/point-panda").gameObject);
			RunUntil(() => worker.transform.parent == raft.transform);
			RunUntil(() => !worker.mover.IsHaveTarget());
			// Precision 1 compares the x positions rounded to one decimal place.
			Assert.Equal(Map<Transform>("PathData/raft-b").position.x, raft.transform.position.x, 1);

			var ladder = Map<LadderEntity>("ladder");
			ladder.SimulateTaskComplete();
			worker.mover.MoveTo(Map<Transform>("PathData/ladder-high").gameObject);
			// The test waits for the climb animation, which shows the repaired ladder is in use.
			RunUntil(() => worker.mover.animator.GetCurrentAnimatorStateInfo(0).IsName("LadderUpFlip"));
			RunUntil(() => !worker.mover.IsHaveTarget());
			// The positions are compared as Vector2, so z is ignored.
			Assert.Equal((Vector2)ladder.upGameObject.transform.position, (Vector2)worker.transform.position);
		}
	}
}
