/*
 * Plays level0's map through clicks and right clicks typed into the host, then follows orders,
 * workers and resources through the kernel services, the HUD texts and the sound pool. TaskService
 * maps a target to its task and WorkerManager maps a task to its workers; the tests read both to
 * find who was sent. Time passes through EngineLoop runs, or through RunUntil, which polls every
 * quarter second and fails if its condition is still false at the limit. Some tests first change
 * the map (path links, placed objects, the wolf's scare flag) to reach a case.
 */
using System.Linq;
using GartaLin.Classes;
using GartaLin.Host;
using GartaLin.Host.Scenes;
using GartaLin.Services;
using UnityEngine;
using Xunit;

namespace GartaLin.Tests
{
	// D1-D3, D5-D7, E1: the core loop on level0's map, driven by mouse clicks on the map objects.
	public class LoopTests : GameTest
	{
		/// <summary>
		/// Filters the manager's current workers by type into a new array on each call, so counts
		/// reflect the state at that moment.
		/// </summary>
		static WorkerEntity[] Workers(WorkerEntity.eWorkerType type)
		{
			return Kernel<WorkerManager>().GetAllWorkers().Where(w => w.workerType == type).ToArray();
		}

		[Fact]
		public void D1_AClickOnATreeOrdersATaskAndAnUnaffordableOrderSaysWhyNot()
		{
			StartLevel();
			var tree = Map<ResourceRestoreable>("tree");
			Click("tree");
			// Ordering the tree spends one of the two starting food, leaving 1.
			Assert.Equal(1, Count(Resource.eType.FOOD));
			Assert.NotNull(Kernel<TaskService>().GetTaskForTarget(tree));
			Assert.Contains(Shown<TaskMarkerEntity>(), m => m.target == tree);

			Click("rock");
			// The rock is ordered with no gold, so it is refused with a hint, no task and the
			// impossible_task sound.
			Assert.Equal("Not enough resources", Text("ui-hint/header"));
			Assert.Null(Kernel<TaskService>().GetTaskForTarget(Map<ResourceMapEntity>("rock")));
			Assert.Contains(GameObject.Find("SoundManager").GetComponentsInChildren<AudioSource>(), s => s.isPlaying && s.clip.name == "impossible_task");
		}

		[Fact]
		public void D2_AWorkerFetchesWoodIntoTheHudAndGoesHome()
		{
			StartLevel();
			Click("tree");
			// Exactly one worker is assigned to the tree's task.
			var worker = Kernel<WorkerManager>().GetWorkersForTask(Kernel<TaskService>().GetTaskForTarget(Map<ResourceRestoreable>("tree"))).Single();
			EngineLoop.Run(1f);
			// After 1 s the worker is visible and moving, so he has left home.
			Assert.True(worker.GetComponent<SpriteRenderer>().enabled && worker.mover.IsMoving());
			RunUntil(() => worker.GetCurrentTask() != null && worker.GetCurrentTask().status == Task.eTaskStatus.RUNNING);
			Assert.Contains(Shown<TimebarEntity>(), b => b.target == worker.GetCurrentTask().target);
			// Waits until the task delivers 2 materials, which then show in the second slot.
			RunUntil(() => Count(Resource.eType.MATERIALS) == 2);
			Assert.Equal("2", Text("resources/slot1/Text"));
			// Once the worker is free and his sprite is hidden, he is back inside his home.
			RunUntil(() => worker.IsFree() && !worker.GetComponent<SpriteRenderer>().enabled);
		}

		// The second order is the rock's, for two workers: one is sent, the other slot waits; its price is refunded once.
		// Both workers are busy now, and run.
		[Fact]
		public void D3_ARightClickOnASecondOrderRefundsItAndFreesItsWorker()
		{
			StartLevel();
			Click("tree");
			// Three gold are given so the rock's order can be paid; the count of 0 right after
			// shows the whole 3 was taken.
			Give(Resource.eType.GOLD, 3);
			Click("rock");
			Assert.Equal(0, Count(Resource.eType.GOLD));
			// With both workers ordered, each moves at his run speed, not his walk speed.
			Assert.All(Workers(WorkerEntity.eWorkerType.WORKER), w => Assert.Equal(w.runSpeed, w.GetCurrentSpeed()));
			var rock = Map<ResourceMapEntity>("rock");
			var worker = Kernel<WorkerManager>().GetWorkersForTask(Kernel<TaskService>().GetTaskForTarget(rock)).Single();
			EngineLoop.Run(0.5f);
			var cancels = 0;
			// The counter is subscribed after both orders, so only the right click's cancel is
			// counted.
			Subscribe<AchievementCounterEvent>(x => cancels += x.ev == "TASK_CANCEL" ? 1 : 0);
			Program.Line("rclick rock");
			Assert.Equal(1, cancels);
			// The refund comes back as soon as the rock is right-clicked, before any frame runs.
			Assert.Equal(3, Count(Resource.eType.GOLD));
			EngineLoop.Run(0.5f);
			Assert.Null(Kernel<TaskService>().GetTaskForTarget(rock));
			Assert.True(worker.IsFree() && worker.GetCurrentTask() == null);
		}

		// The tree lies on the rock's way: the rock's order waits for the tree's. The tree's order cancelled, the rock's
		// is cancelled for want of a way, which is not the player's cancel.
		[Fact]
		public void D3_AnOrderLeftWithoutAWayIsCancelledButNotCountedAsThePlayers()
		{
			StartLevel();
			var rock = Map<ResourceMapEntity>("rock");
			// Linking the tree to the rock's path point makes the tree an obstacle on the rock's
			// way.
			GameObject.Find("point-rock").GetComponent<PathPoint>().objectLinks.Add(GameObject.Find("root/tree"));
			Give(Resource.eType.GOLD, 3);
			Click("tree");
			Click("rock");
			Assert.Equal(Task.eTaskStatus.PENDING_OR_ORDERED, Kernel<TaskService>().GetTaskForTarget(rock).status);
			var cancels = 0;
			Subscribe<AchievementCounterEvent>(x => cancels += x.ev == "TASK_CANCEL" ? 1 : 0);
			Program.Line("rclick tree");
			EngineLoop.Run(0.5f);
			Assert.Null(Kernel<TaskService>().GetTaskForTarget(rock));
			// Only the right click on the tree is counted; the rock's removal for want of a way
			// adds nothing, so the count stays at 1.
			Assert.Equal(1, cancels);
		}

		[Fact]
		public void D5_HousesGiveWorkersForTheirLevel()
		{
			StartLevel();
			var hut = Map<LivingBuilding>("hut");
			Assert.Equal(2, Workers(WorkerEntity.eWorkerType.WORKER).Length);
			// One starting worker belongs to the hut, and the main hero's home is the wagon.
			Assert.Single(Workers(WorkerEntity.eWorkerType.WORKER), w => w.home == hut);
			Assert.Equal(Map<HeroMovingBuilding>("wagon"), Workers(WorkerEntity.eWorkerType.MAINHERO).Single().home);

			// Three materials are given before the hut is clicked to pay for its upgrade.
			Give(Resource.eType.MATERIALS, 3);
			Click("hut");
			EngineLoop.Run(3.5f);
			Assert.Equal(2, hut.level);
			// After the upgrade, two workers have the hut as their home.
			Assert.Equal(2, Workers(WorkerEntity.eWorkerType.WORKER).Count(w => w.home == hut));
		}

		[Fact]
		public void D6_ABuiltStorageRaisesTheCapAtEachOfItsThreeLevels()
		{
			StartLevel();
			// Worked example: 30 food are given but the count stays 10, the cap without a storage.
			Give(Resource.eType.FOOD, 30);
			Give(Resource.eType.MATERIALS, 2);
			Assert.Equal(10, Count(Resource.eType.FOOD));
			Click("storage");
			EngineLoop.Run(3.5f);
			Assert.Equal(1, Map<StorageBuilding>("storage").level);
			Give(Resource.eType.FOOD, 30);
			// With a storage at level 1, the same 30 food stop at 20.
			Assert.Equal(20, Count(Resource.eType.FOOD));

			// Levels 2 and 3 cost 4 and 6 materials; the third is the last.
			Give(Resource.eType.MATERIALS, 10);
			Click("storage");
			EngineLoop.Run(3.5f);
			Click("storage");
			EngineLoop.Run(3.5f);
			Assert.Equal(3, Map<StorageBuilding>("storage").level);
			// Worked example: 4 + 6 materials use up the 10 given exactly, which confirms both
			// prices.
			Assert.Equal(0, Count(Resource.eType.MATERIALS));
			// At level 3 no further work is offered, and the cap is 40.
			Assert.False(Map<StorageBuilding>("storage").IsWorkAvailable());
			Give(Resource.eType.FOOD, 30);
			Assert.Equal(40, Count(Resource.eType.FOOD));
		}

		[Fact]
		public void D7_ATakenTreeRegrowsAndGivesScore()
		{
			StartLevel();
			var tree = Map<ResourceRestoreable>("tree");
			Click("tree");
			// Taking the tree puts it into RESTORE, adds 10 to the score and shows its regrowth
			// bar.
			RunUntil(() => tree.state == ResourceRestoreable.eState.RESTORE);
			Assert.Equal("10", Text("ui-score-text"));
			Assert.Contains(Shown<SimplebarEntity>(), b => b.target == tree);
			Click("tree");
			// Clicking the tree while it regrows makes no task.
			Assert.Null(Kernel<TaskService>().GetTaskForTarget(tree));
			RunUntil(() => tree.state == ResourceRestoreable.eState.READY, 11f);
			// One food is given before the new order; the tree's first order took one of the
			// starting two.
			Give(Resource.eType.FOOD, 1);
			Click("tree");
			Assert.NotNull(Kernel<TaskService>().GetTaskForTarget(tree));
		}

		// A tree and a spring placed already taken show their stage and their bar.
		[Fact]
		public void D7_ObjectsPlacedTakenShowTheirRegrowth()
		{
			StartLevel();
			var root = GameObject.Find("root");
			// The names after the coordinates name the object's stage children. The states are set
			// before the frame, so the first update already shows the sapling stage and both bars.
			var tree = SceneKit.Place<ResourceRestoreable>(root, "tree", 3f, -2.5f, "stump", "sapling", "tree");
			tree.state = ResourceRestoreable.eState.RESTORE;
			var spring = SceneKit.Place<ManaRestoreable>(root, "spring", 3f, 1.5f, "dry", "trickle", "full", "broken");
			spring.state = ManaRestoreable.eState.RESTORE;
			EngineLoop.Frame();
			Assert.True(tree.transform.Find("sapling").gameObject.activeSelf);
			Assert.Contains(Shown<SimplebarEntity>(), b => b.target == tree);
			Assert.Contains(Shown<SimplebarEntity>(), b => b.target == spring);
		}

		[Fact]
		public void D7_ARepairedSpringGivesSpellPointsAndAMineFillsAgain()
		{
			StartLevel();
			var spring = Map<ManaRestoreable>("spring");
			var mine = Map<MinerRestoreable>("mine");
			// Two materials are given before the spring is clicked to pay for its repair; the mine
			// is ordered in the same moment.
			Give(Resource.eType.MATERIALS, 2);
			Click("spring");
			Click("mine");
			RunUntil(() => spring.state == ManaRestoreable.eState.READY && Count(Resource.eType.GOLD) == 1);
			// The mine, having given its gold, waits in Restore.
			Assert.Equal(MinerRestoreable.EState.Restore, mine.State);
			float points = 0;
			// Points are counted only from here on, so the repair itself adds none.
			Subscribe<PushPointsEvent>(x => points += x.points);
			Click("spring");
			RunUntil(() => spring.state == ManaRestoreable.eState.RESTORE);
			// Using the ready spring yields exactly its own points and sends it into RESTORE.
			Assert.Equal(spring.points, points);
			RunUntil(() => mine.State == MinerRestoreable.EState.Ready, 13f);
		}

		[Fact]
		public void E1_WorkersLiveAtHomeBesideTheDogAndWalkWhenFree()
		{
			StartLevel();
			var workers = Workers(WorkerEntity.eWorkerType.WORKER);
			// At the start every worker is hidden in his home.
			Assert.All(workers, w => Assert.False(w.GetComponent<SpriteRenderer>().enabled));
			RunUntil(() => Workers(WorkerEntity.eWorkerType.CUSTOM1).OfType<DogEntity>().Count() == 1);
			// Free workers move at walk speed; ordered ones ran in the D3 test.
			Assert.All(workers, w => Assert.Equal(w.walkSpeed, w.GetCurrentSpeed()));
		}

		// The rock's way passes the wolf: the worker is scared off, his order is cancelled and its gold given back.
		[Fact]
		public void E1_AWorkerSentPastTheWolfFleesAndHisOrderIsRefunded()
		{
			StartLevel();
			Give(Resource.eType.GOLD, 3);
			Click("rock");
			Assert.Equal(0, Count(Resource.eType.GOLD));
			// The gold returning to 3 within RunUntil's default 30 s is the refund of the
			// cancelled order.
			RunUntil(() => Count(Resource.eType.GOLD) == 3);
			Assert.Null(Kernel<TaskService>().GetTaskForTarget(Map<ResourceMapEntity>("rock")));
			Assert.Contains(GameObject.Find("SoundManager").GetComponentsInChildren<AudioSource>(), s => s.clip != null && s.clip.name == "fear_worker");
		}

		// A wolf that scares everyone does it once, however many workers come near.
		[Fact]
		public void E1_AGlobalScareHappensOnceForSeveralWorkersNear()
		{
			StartLevel();
			var wolf = GameObject.Find("root/wolf");
			// The wolf is switched to scare everyone before the workers are moved near it.
			wolf.GetComponent<ScaryCollider>().isGlobalScary = true;
			var sounds = GameObject.Find("SoundManager");
			var fears = 0;
			// For up to 10 frames, every worker is put on the wolf's position until a fear sound
			// plays.
			for (int i = 0; i < 10 && fears == 0; i++)
			{
				foreach (var w in Workers(WorkerEntity.eWorkerType.WORKER))
					w.transform.position = wolf.transform.position;
				EngineLoop.Frame();
				fears = sounds.GetComponentsInChildren<AudioSource>().Count(s => s.isPlaying && s.clip != null && s.clip.name == "fear_worker");
			}
			// Exactly one fear_worker source plays, even with both workers at the wolf.
			Assert.Equal(1, fears);
		}

		// The hut's workers change their skin and can change it back.
		[Fact]
		public void E1_WorkersTakeTheSkinTheirHomeGivesThem()
		{
			StartLevel();
			var hut = Map<LivingBuilding>("hut");
			hut.SetSkin(2);
			// The second SetSkin call overrides the first, so the hut's workers must report skin
			// 1.
			hut.SetSkin(1);
			var workers = Workers(WorkerEntity.eWorkerType.WORKER).Where(w => w.home == hut).ToArray();
			Assert.NotEmpty(workers);
			Assert.All(workers, w => Assert.Equal(1, w.GetSkinIndex()));
		}

		[Fact]
		public void E1_AtTheWinTheHeroDrivesHisWagonToTheExit()
		{
			StartLevel();
			bool finished = false;
			Subscribe<HeroAnimationWinFinish>(x => finished = true);
			// LevelGameWin is published directly, with no goals done, and the hero's animation
			// ends with HeroAnimationWinFinish.
			Publish(new LevelGameWin());
			RunUntil(() => finished);
			// The wagon's x must match the exit's x rounded to two decimal places.
			Assert.Equal(GameObject.Find("root/exit").transform.position.x, Map<HeroMovingBuilding>("wagon").transform.position.x, 2);
		}

		// A plain object done (here without a worker, as path cleaners do) gives its score, leaves the map and its path point.
		[Fact]
		public void AFinishedObjectLeavesTheMapAndThePath()
		{
			StartLevel();
			var rock = Map<ResourceMapEntity>("rock");
			var point = GameObject.Find("point-rock").GetComponent<PathPoint>();
			// The rock is put on its path point's links so its removal from the path can be
			// checked.
			point.objectLinks.Add(rock.gameObject);
			bool completed = false;
			Subscribe<EventTaskCompleted>(x => completed = x.target == rock);
			rock.SimulateTaskComplete();
			EngineLoop.Frame();
			Assert.True(completed && !rock.gameObject.activeSelf && !rock.isEnabled);
			Assert.Empty(point.objectLinks);
			// Completing the rock raises the score to 20.
			Assert.Equal("20", Text("ui-score-text"));
		}
	}
}
