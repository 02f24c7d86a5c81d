/*
 * Tests for the characters on level0's and level1's maps, run through the GameTest base. Each test
 * starts a level, finds its objects by name with Map, Point or Placed, then clicks, publishes
 * commands or advances engine time with RunUntil and EngineLoop.Run, and asserts on states,
 * positions and published events. The goals list fills only in tests that start through Play,
 * because Play subscribes after the level has started. Where a character is expected to come back,
 * its starting position is saved into a new GameObject before the first tick, so Near can compare
 * against it later.
 */
using System.Collections.Generic;
using System.Linq;
using GartaLin.Classes;
using GartaLin.Components;
using GartaLin.Cutscenes;
using GartaLin.Services;
using UnityEngine;
using Xunit;

namespace GartaLin.Tests
{
	// E2-E7: the thief, the trader and the shell game on level0's map; animals, NPCs, path cleaners, scripted walkers and
	// cutscenes on level1's.
	public class CharactersTests : GameTest
	{
		/// <summary>
		/// Receives goal events only through Play's subscription. Tests that call StartLevel
		/// directly leave it empty.
		/// </summary>
		readonly List<GoalEventCmd> goals = new List<GoalEventCmd>();

		// The level started, its goal events kept.
		void Play(int level)
		{
			StartLevel(level: level);
			// The subscription comes after StartLevel, so only goal events published once the
			// level is running are recorded.
			Subscribe<GoalEventCmd>(goals.Add);
		}

		/// <summary>
		/// GameObject.Find sees only active objects, so this works only for active path points.
		/// Placed reaches inactive children through transform.Find.
		/// </summary>
		static GameObject Point(string name) => GameObject.Find("root/PathData/" + name);

		// A placed object, active or not.
		static GameObject Placed(string name) => GameObject.Find("root").transform.Find(name).gameObject;

		[Fact]
		public void E2_TheThiefTakesAQueuedTreeRefundingItRunsHomeFleesAClickAndCanBeCalledOff()
		{
			StartLevel();
			var thief = Map<Thief>("thief");
			var tree = Map<ResourceRestoreable>("tree3");
			var home = new GameObject("home");
			// A fresh object at the thief's start position, so Near can test his return after he
			// has moved.
			home.transform.position = thief.transform.position;
			RunUntil(() => thief.state == Thief.eState.WORKING, 61f);
			// The order on tree3 takes one food at once: the count reads 1 here and 2 again once
			// the thief is free, so the cost comes back.
			Click("tree3");
			Assert.Equal(1, Count(Resource.eType.FOOD));
			RunUntil(() => thief.state == Thief.eState.FREE);
			Assert.Equal(2, Count(Resource.eType.FOOD));
			// The thief leaves the tree with no task on it and in RESTORE, and no worker is left
			// holding a task.
			Assert.Null(Kernel<TaskService>().GetTaskForTarget(tree));
			Assert.Equal(ResourceRestoreable.eState.RESTORE, tree.state);
			Assert.True(Near(thief, home));
			Assert.True(Kernel<WorkerManager>().GetAllWorkers().All(w => w.GetCurrentTask() == null));

			RunUntil(() => thief.state == Thief.eState.WORKING, 61f);
			// In the second round the thief himself is clicked: he flees home without taking the
			// tree, which stays workable.
			Click("thief");
			RunUntil(() => thief.state == Thief.eState.FREE);
			Assert.True(Near(thief, home) && tree.IsWorkAvailable());

			Publish(new EnableThiefCmd { state = false });
			// The increment clause runs 0.5 after each check, so 120 checks cover 60 of engine
			// time, and the first check comes before any run.
			for (int i = 0; i < 120; i++, EngineLoop.Run(0.5f))
				Assert.Equal(Thief.eState.FREE, thief.state);
		}

		[Fact]
		public void E3_AnAnimalWandersToItsSpotIsWorkedAwayRunsHomeAndComesBackUntilTheWin()
		{
			Play(1);
			var fox = Map<CharacterObstacle>("fox");
			var spot = Point("fox-spot");
			var home = new GameObject("home");
			home.transform.position = fox.transform.position;
			// The fox starts disabled and turns enabled only once it has reached its spot.
			Assert.False(fox.isEnabled);
			RunUntil(() => Near(fox, spot) && fox.isEnabled);
			Click("fox");
			Assert.NotNull(Kernel<TaskService>().GetTaskForTarget(fox));
			// Once worked away it runs home, and its task is gone by the time it arrives.
			RunUntil(() => !fox.isEnabled);
			RunUntil(() => Near(fox, home));
			Assert.Null(Kernel<TaskService>().GetTaskForTarget(fox));
			RunUntil(() => fox.isEnabled);
			Publish(new LevelGameWin());
			// Checked straight after the publish with no tick, so the win disables the fox at
			// once. Only the run home takes time.
			Assert.False(fox.isEnabled);
			RunUntil(() => Near(fox, home));
		}

		[Fact]
		public void E4_TheTraderShowsHisTradeAndStays()
		{
			StartLevel();
			var trader = Map<TraderEntity>("trader");
			// Only the small flag shows. Its require slot carries the food sprite and its produce
			// slot the gold sprite.
			var flag = trader.flagComponent.smallFlag;
			Assert.True(flag.activeSelf && !trader.flagComponent.bigFlag.activeSelf);
			Assert.Equal("flag_food", flag.transform.Find("requare_0").GetComponent<SpriteRenderer>().sprite.name);
			Assert.Equal("flag_gold", flag.transform.Find("produce_0").GetComponent<SpriteRenderer>().sprite.name);
			Click("trader");
			// The click takes the food at once, while the gold arrives only after the trade has
			// played.
			Assert.Equal(0, Count(Resource.eType.FOOD));
			RunUntil(() => Count(Resource.eType.GOLD) == 1);
			Assert.True(trader.GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).IsName("trade"));
			Assert.True(trader.isEnabled && trader.gameObject.activeSelf);
			// The require count is still 4 after a trade, so the trader stays open for more.
			Assert.Equal(4, trader.GetRequire().Single().Count);
		}

		[Fact]
		public void E4_AnNpcIsDoneWithAfterOneTask()
		{
			Play(1);
			var elder = Map<NPCCharacterEntity>("elder");
			var attention = 0;
			Subscribe<GoalUpdateAttentionCmd>(x => attention++);
			Click("elder");
			RunUntil(() => Count(Resource.eType.GOLD) == 1);
			// The elder is disabled after one task but stays active in the scene, and exactly one
			// attention update was published.
			Assert.True(!elder.isEnabled && elder.gameObject.activeSelf);
			Assert.Equal(1, attention);
			Assert.Equal(5, elder.GetRequire().Single().Count);
			// The TASK_FINISHED goal carries the NPC's guid as its first data item.
			Assert.Contains(goals, g => g.ev == "TASK_FINISHED" && (string)g.data[0] == elder.guid);
		}

		[Fact]
		public void E5_PathCleanersClearTheBlockersOnTheirWayAfterWorkATaskOrTheirCue()
		{
			Play(1);
			// His opening strike's clip events come before any blocker is his task.
			Map<CharacterKnight15>("knight").OnAnimatorEvent("hit");
			// Indexes pair up: the cleaner clears boulder0 on the way to end0 and the knight
			// clears boulder2 on the way to end2. Boulder1 waits for the lever and the herald
			// going to end1.
			var ends = Enumerable.Range(0, 3).Select(i => Point("end" + i)).ToArray();
			var blockers = Enumerable.Range(0, 3).Select(i => Placed("boulder" + i)).ToArray();
			RunUntil(() => Near(Map<Transform>("cleaner"), ends[0]) && Near(Map<Transform>("knight"), ends[2]), 15f);
			Assert.False(blockers[0].activeSelf || blockers[2].activeSelf);
			// Clearing a blocker also empties the object links of the path point it stood on.
			Assert.Empty(Point("block0").GetComponent<PathPoint>().objectLinks);
			Assert.True(blockers[1].activeSelf);
			// Assert.False on a GameObject uses Unity's implicit bool conversion, so it passes
			// when Find returns null and the knight's cap is gone.
			Assert.False(GameObject.Find("root/knight/cap"));
			Click("lever");
			RunUntil(() => Near(Map<Transform>("herald"), ends[1]));
			Assert.False(blockers[1].activeSelf);
		}

		[Fact]
		public void E6_TriggeredWalkersSetOffWhenTheLeverIsOrderedOrDone()
		{
			Play(1);
			var deer = Map<CharacterDeer>("deer");
			var messenger = Map<CharacterPathFollowerByTrigger>("messenger");
			var bridge = Placed("bridge");
			var home = deer.transform.position;
			RunUntil(() => Near(messenger, messenger.Targets[0]));
			// Three more seconds at the messenger's first target show that nothing moves before
			// the lever: the deer is still home and the bridge is still hidden.
			EngineLoop.Run(3f);
			Assert.True(deer.transform.position == home && Near(messenger, messenger.Targets[0]) && !bridge.activeSelf);
			Click("lever");
			RunUntil(() => bridge.activeSelf);
			// Right after the bridge appears, the indian still exists and the deer has not yet
			// reached its target.
			Assert.True(Map<Transform>("indian") != null && !Near(deer, deer.target));
			RunUntil(() => Near(deer, deer.target) && GameObject.Find("root/indian") == null && GameObject.Find("root/builder") == null);
			// At its target the deer plays its action with its collider turned off.
			Assert.True(deer.GetComponent<Animator>().GetBool("action") && !deer.GetComponent<Collider2D>().enabled);
			RunUntil(() => Near(messenger, messenger.Targets[1]));
		}

		[Fact]
		public void E6_WaypointWalkersTakeTheirObjectRunWhenItIsGoneAndReportTheirArrival()
		{
			Play(1);
			var cage = Placed("cage");
			RunUntil(() => goals.Any(g => g.ev == "GUARD_ARRIVED"));
			Assert.True(Near(Map<Transform>("guard"), Point("field")));
			// The guard's arrival both raises the GUARD_ARRIVED goal and sends PATH_REACHED as the
			// latest event to its FSM.
			Assert.Equal("PATH_REACHED", Map<PlayMakerFSM>("guard").ReceivedEvents.Last());
			Assert.False(cage.activeSelf);
			RunUntil(() => Near(Map<Transform>("taker"), Point("hill")) && Near(Map<Transform>("bird"), Point("wood")));
		}

		[Fact]
		public void E6_ABreakerDamagesTheFenceAndLeavesAndAPatrollingBearDiesWhenItsDenIsTaken()
		{
			Play(1);
			var fence = Map<ResourceRepairable>("fence");
			Assert.True(Map<Animator>("door").GetCurrentAnimatorStateInfo(0).IsName("Open"));
			// The fence starts at level 1 with the door open. The breaker takes it to 0, shows the
			// broken child, leaves, and the door closes.
			Assert.Equal(1, fence.level);
			RunUntil(() => fence.level == 0);
			Assert.True(GameObject.Find("root/fence/broken").activeSelf);
			RunUntil(() => GameObject.Find("root/brute") == null);
			Assert.True(Map<Animator>("door").GetCurrentAnimatorStateInfo(0).IsName("Close"));

			var bear = Map<Transform>("bear");
			// The den is clicked only once the bear is on its patrol, at either point.
			RunUntil(() => Near(bear, Point("patrol-a")) || Near(bear, Point("patrol-b")));
			Click("den");
			RunUntil(() => GameObject.Find("root/den") == null && !bear.GetComponent<ScaryCollider>().enabled);
			// The den goes first and the bear's scary collider turns off. The bear itself is
			// removed within a bound of 5, with its death flag set.
			RunUntil(() => GameObject.Find("root/bear") == null, 5f);
			Assert.True(bear.GetComponent<Animator>().GetBool("death"));
		}

		[Fact]
		public void E7_TheShellGameTakesInputAwayWhileTwoWorkersThrowTheCupsThenGivesItBack()
		{
			Play(0);
			var game = Map<Cutscene03>("shellgame");
			Click("shellgame");
			// The shell game's order costs one food, and input stays off until the cups have been
			// thrown and the gold shown.
			Assert.Equal(1, Count(Resource.eType.FOOD));
			Assert.False(Kernel<InputService>().enabled);
			RunUntil(() => game.gold.activeSelf);
			Assert.True(game.leftCupThrow.activeSelf && !game.leftCup.activeSelf && game.rightCupThrow.activeSelf);
			RunUntil(() => Kernel<InputService>().enabled);
			// The goal's first data item is the object's name here, not a guid.
			Assert.Contains(goals, g => g.ev == "TASK_FINISHED" && (string)g.data[0] == "shellgame");
			RunUntil(() => Kernel<WorkerManager>().GetAllWorkers().All(w => w.IsFree()));
		}

		[Theory]
		[InlineData("camp", "den")]
		[InlineData("camp2", "lever")]
		public void E7_ACutsceneBringsTheHeroesToItsPlaceBehindLetterboxBarsWithoutInput(string name, string trigger)
		{
			Play(1);
			var camp = Map<ResourceMapEntity>(name);
			// Heroes are every WorkerEntity whose type is not WORKER. They are collected before
			// the trigger, while they are still visible.
			var heroes = UnityEngine.Object.FindObjectsOfType<WorkerEntity>().Where(w => w.workerType != WorkerEntity.eWorkerType.WORKER).ToArray();
			var top = GameObject.Find("Canvas/cutscene-top").GetComponent<RectTransform>();
			Click(trigger);
			RunUntil(() => !Kernel<InputService>().enabled);
			EngineLoop.Run(1f);
			// One second into the cutscene the top letterbox bar sits at y 0, to one decimal
			// place. Once input comes back it is at 100.
			Assert.Equal(0f, top.anchoredPosition.y, 1);
			Assert.False(Kernel<InputService>().enabled);
			RunUntil(() => Kernel<InputService>().enabled);
			Assert.Equal(100f, top.anchoredPosition.y, 1);
			Assert.All(heroes, h => Assert.True(Near(h, camp.gameObject) && !h.spriteRenderer.enabled));
			Assert.Contains(goals, g => g.ev == "TASK_FINISHED" && (string)g.data[0] == name);
			// The FSM receives ON_RESOURCE_TASK_FINISHED exactly when the camp is a Cutscene02,
			// and not for the other camp type.
			Assert.Equal(camp is Cutscene02, camp.GetComponent<PlayMakerFSM>().ReceivedEvents.Contains("ON_RESOURCE_TASK_FINISHED"));
		}

		[Fact]
		public void E7_AtTheWinTheLevelsCutsceneDrivesTheHeroesOffAndAVagonRunsToItsTarget()
		{
			Play(1);
			var vagon = Map<TestVagon>("vagon");
			EngineLoop.Run(4f);
			// Four seconds into the level the vagon has reached its target, with its first alicia
			// object active.
			Assert.True(Near(vagon, vagon.target) && vagon.alicia[0].activeSelf);

			var sledge = Map<Cutscene22>("finale").deerSledge;
			Assert.False(sledge.activeSelf);
			var start = new GameObject("start");
			start.transform.position = sledge.transform.position;
			// Single requires exactly one MAINHERO among the workers.
			var hero = Kernel<WorkerManager>().GetAllWorkers().Single(w => w.workerType == WorkerEntity.eWorkerType.MAINHERO);
			var parade = false;
			Subscribe<HeroAnimationWinFinish>(x => parade = true);
			Publish(new LevelGameWin());
			RunUntil(() => sledge.activeSelf);
			Assert.True(Near(hero, start) && !hero.spriteRenderer.enabled);
			EngineLoop.Run(3f);
			// Three seconds after it appears, the sledge is more than 3 units right of where it
			// started, and the hero's win animation has not yet finished.
			Assert.True(sledge.transform.position.x > start.transform.position.x + 3f && !parade);
		}
	}
}
