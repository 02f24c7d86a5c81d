using System.Linq;
using GartaLin.Classes;
using GartaLin.Components;
using GartaLin.Host.Scenes;
using GartaLin.Services;
using uFrame.Kernel;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

namespace GartaLin.Tests
{
	// D4, D8-D11: level0's tower and well, and the objects other levels hold, made in the running level as its scene holds them.
	public class BuildingsTests : GameTest
	{
		static void Click(Component target, int button = 0)
		{
			Input.SetMousePosition(Camera.main.WorldToScreenPoint(target.transform.position));
			EngineLoop.Frame();
			Input.PressMouseButton(button);
			EngineLoop.Frame();
		}

		static int Count(Resource.eType type) { return Kernel<ResourceManager>().GetCount(type); }

		static void Give(Resource.eType type, int count) { uFrameKernel.EventAggregator.Publish(new PushResourcesCmd { resources = new[] { new Resource(type, count) } }); }

		static bool Shown(Component state) { return state.gameObject.activeInHierarchy; }

		static void RunUntil(System.Func<bool> done, float seconds = 30f)
		{
			for (float t = 0; t < seconds && !done(); t += 0.1f)
				EngineLoop.Run(0.1f);
			Assert.True(done());
		}

		// Objects made in the running level: under an inactive holder, woken together once wired (Wake).
		static GameObject Holder()
		{
			var holder = SceneKit.Child(GameObject.Find("root"), "extra");
			holder.SetActive(false);
			return holder;
		}

		static void Wake(GameObject holder)
		{
			holder.SetActive(true);
			EngineLoop.Frame();
		}

		static T Place<T>(GameObject holder, string id, float x, float y, params string[] states) where T : MapEntity
		{
			return SceneKit.Place<T>(holder, id, x, y, states);
		}

		[Fact]
		public void D4_TheTowerIsBuiltUnderItsBarInThreeSecondsToItsCapAndARightClickRefunds()
		{
			StartLevel();
			var tower = Map<RadioTower>("tower");
			Assert.True(Shown(tower.transform.Find("build-marker-disabled")));
			Give(Resource.eType.MATERIALS, 2);
			Assert.True(Shown(tower.transform.Find("build-marker-enabled")));

			Click(tower);
			Assert.Equal(0, Count(Resource.eType.MATERIALS));
			var bar = Object.FindObjectsOfType<UpgradeBarEntity>().Single(b => b.target == tower);
			EngineLoop.Run(1.5f);
			Assert.InRange(bar.transform.Find("fill").GetComponent<Image>().fillAmount, 0.4f, 0.6f);
			Click(tower, 1);
			Assert.Equal(2, Count(Resource.eType.MATERIALS));
			Assert.False(bar.gameObject.activeSelf);
			Assert.Equal(0, tower.level);

			Click(tower);
			EngineLoop.Run(3.5f);
			Assert.Equal(1, tower.level);
			Assert.True(Shown(tower.transform.Find("level1")) && !bar.gameObject.activeSelf);
			Assert.Equal("30", GameObject.Find("ui-score-text").GetComponent<Text>().text);
			// maxlevels caps the tower at 1; the hut, past level 0, takes a toolbox instead of its cost.
			Give(Resource.eType.MATERIALS, 3);
			Click(tower);
			Assert.Equal(3, Count(Resource.eType.MATERIALS));
			Give(Resource.eType.UPGRADE, 1);
			var hut = Map<LivingBuilding>("hut");
			Click(hut);
			Assert.Equal(0, Count(Resource.eType.UPGRADE));
			Assert.Equal(3, Count(Resource.eType.MATERIALS));
			EngineLoop.Run(3.5f);
			Assert.Equal(2, hut.level);
		}

		[Fact]
		public void D8_AWorkerRepairsTheWellAndOnlyThenAFireCanBeFought()
		{
			StartLevel();
			var holder = Holder();
			var fire = Place<FireEntity>(holder, "fire", -1f, -4.3f, "burning", "out");
			Wake(holder);
			Click(fire);
			Assert.Equal("Repair the well first", GameObject.Find("ui-hint/header").GetComponent<Text>().text);
			Assert.Null(Kernel<TaskService>().GetTaskForTarget(fire));

			var well = Map<ResourceRepairable>("well");
			Click(well);
			Assert.Equal(1, Count(Resource.eType.FOOD));
			RunUntil(() => well.level == 1);
			Assert.True(Shown(well.transform.Find("fixed")) && !Shown(well.transform.Find("broken")));
			Assert.False(well.IsWorkAvailable());
			Click(fire);
			Assert.NotNull(Kernel<TaskService>().GetTaskForTarget(fire));
		}

		[Fact]
		public void D8_StepsLeaveTheMapAfterTheLastAndATimerFallsBackWhenLeftAlone()
		{
			StartLevel();
			var holder = Holder();
			var logs = Place<ResourceStepEntity>(holder, "logs", -1f, -4.3f, "three", "two", "one");
			var drum = Place<TimerEntity>(holder, "drum", 0.5f, -4.3f, "beat0", "beat1", "beat2");
			drum.gameObject.AddComponent<Animator>();
			Wake(holder);
			logs.SimulateTaskComplete();
			logs.SimulateTaskComplete();
			Assert.True(Shown(logs.transform.Find("one")) && logs.isEnabled);
			logs.SimulateTaskComplete();
			Assert.False(logs.gameObject.activeSelf);

			drum.SimulateTaskComplete();
			Assert.True(Shown(drum.transform.Find("beat1")));
			Assert.Contains(Object.FindObjectsOfType<SimplebarEntity>(), b => b.target == drum && b.gameObject.activeInHierarchy);
			EngineLoop.Run(2.5f);
			Assert.Equal(0, drum.level);
			Assert.True(Shown(drum.transform.Find("beat0")));
		}

		[Fact]
		public void D9_LocksOpenWhenTheirKeyIsDoneAndTheBigFireMeltsTheIce()
		{
			StartLevel();
			var holder = Holder();
			var crate = Place<ResourceMapEntity>(holder, "crate", -1f, -4.3f);
			var boulder = Place<TopResource>(holder, "boulder", 0f, -4.3f);
			boulder.lockEntity = crate;
			var frozen = Place<ResourceMapEntity>(holder, "frozen", 1f, -4.3f);
			var ice = Place<IceItem>(holder, "ice", 1f, -4.3f);
			ice.lockTarget = frozen;
			var embers = Place<ResourceMapEntity>(holder, "embers", 1.5f, -4.3f);
			embers.gameObject.AddComponent<BigFireAutoComplete>();
			var bigfire = Place<BigFireEntity>(holder, "bigfire", 2f, -4.3f, "burning", "out");
			Wake(holder);
			Assert.False(crate.isEnabled || frozen.isEnabled);
			boulder.SimulateTaskComplete();
			Assert.True(crate.isEnabled);

			bigfire.SimulateTaskComplete();
			Assert.True(frozen.isEnabled && !ice.gameObject.activeSelf && !embers.gameObject.activeSelf);
		}

		[Fact]
		public void D9_ABombTicksOnceItsTriggerIsDoneAndAnEnemyAppearsThen()
		{
			StartLevel();
			var holder = Holder();
			var crate = Place<ResourceMapEntity>(holder, "crate", -1f, -4.3f);
			var bomb = Place<BombEntity>(holder, "bomb", 0f, -4.3f, "ticking", "exploded");
			bomb.isRunning = false;
			bomb.trigger = crate.gameObject;
			var ogre = Place<AppearEnemy>(holder, "ogre", 1f, -4.3f);
			ogre.showDelay = 0.5f;
			var point = Level0Buildings.Point(Object.FindObjectOfType<PathData>(), "point-ogre", new Vector3(0f, -3.8f, 0f), "point1");
			point.objectLinks.AddRange(new[] { crate.gameObject, ogre.gameObject });
			Wake(holder);
			uFrameKernel.EventAggregator.Publish(new EventPathLoaded());
			Assert.False(ogre.GetComponent<SpriteRenderer>().enabled);
			EngineLoop.Run(4f);
			Assert.Equal(0, bomb.level);

			crate.SimulateTaskComplete();
			Assert.Contains(Object.FindObjectsOfType<SimplebarEntity>(), b => b.target == bomb && b.gameObject.activeInHierarchy);
			EngineLoop.Run(1f);
			Assert.True(ogre.GetComponent<SpriteRenderer>().enabled && ogre.GetComponent<Collider2D>().enabled);
			EngineLoop.Run(2.5f);
			Assert.Equal(1, bomb.level);
			Assert.True(Shown(bomb.transform.Find("exploded")));
		}

		[Fact]
		public void D9_ATrapIsSetThroughItsButtonAPandaIsCarriedHomeAndAVeinRunsOut()
		{
			StartLevel();
			var holder = Holder();
			var panda = Place<PandaEntity>(holder, "panda", 0.5f, -4.3f);
			panda.gameObject.AddComponent<Animator>();
			var home = Place<PandaHome>(holder, "pandahome", -1f, -4.3f, "panda1", "panda2");
			var vein = Place<MineBuilding>(holder, "vein", 0f, -3.2f, "empty", "full");
			Wake(holder);
			var catcher = Map<CatcherEntity>("catcher");
			EventSystem.SimulateClick(Object.FindObjectsOfType<UIInteractButton>().Single(b => b.target == catcher).gameObject);
			Assert.Equal(1, Count(Resource.eType.FOOD));
			RunUntil(() => catcher.currentState == CatcherEntity.eState.FULL);
			Assert.True(Shown(catcher.transform.Find("full")));

			Click(panda);
			RunUntil(() => Shown(home.transform.Find("panda1")));
			Assert.False(Shown(home.transform.Find("panda2")) || panda.gameObject.activeSelf);

			Assert.Equal(2, vein.GetStack()[0].Count);
			vein.SimulateTaskComplete();
			vein.SimulateTaskComplete();
			Assert.True(Shown(vein.transform.Find("empty")) && vein.gameObject.activeSelf);
		}

		[Fact]
		public void D10_TheTowerDropsTheChosenResourceByParachuteAndAMineLeavesAPile()
		{
			StartLevel();
			var tower = Map<RadioTower>("tower");
			Give(Resource.eType.MATERIALS, 2);
			Click(tower);
			EngineLoop.Run(3.5f);
			var radio = Object.FindObjectsOfType<UIRadioEntity>().Single(u => u.target == tower);
			EventSystem.SimulateClick(radio.foodButton.gameObject);
			Assert.False(radio.gameObject.activeSelf);
			Assert.True((bool)UserProfileManager.GetInstance().GetCurrentProfile().storage["FOOD"]);
			EngineLoop.Run(1.5f);
			var pile = Object.FindObjectsOfType<ResourceMapEntity>().Single(e => e.id == "food_big");
			Assert.Equal(Map<RadioTowerFoundation>("foundation").transform.position, pile.transform.position);

			Click(pile);
			RunUntil(() => Count(Resource.eType.FOOD) == 5);
			RunUntil(() => Object.FindObjectsOfType<SimplebarEntity>().Any(b => b.target == tower && b.gameObject.activeInHierarchy));
			RunUntil(() => Object.FindObjectsOfType<UIRadioEntity>().Any(u => u.target == tower), 11f);

			var holder = Holder();
			var quarry = Place<MineProducingBuilding>(holder, "quarry", -1f, -4.3f, "full", "empty");
			quarry.producePoint = new Vector3(0.5f, 0.5f, 0f);
			quarry.count = 1;
			Wake(holder);
			quarry.SimulateTaskComplete();
			var gold = Object.FindObjectsOfType<ResourceMapEntity>().Single(e => e.id == "gold_big");
			Assert.Equal(quarry.transform.position + quarry.producePoint, gold.transform.position);
			Assert.True(Shown(quarry.transform.Find("empty")) && !quarry.IsWorkAvailable());
		}

		[Fact]
		public void D11_ARaftFerriesAWorkerAcrossAndALadderLetsHimClimb()
		{
			StartLevel();
			var path = Object.FindObjectOfType<PathData>();
			var a = Level0Buildings.Point(path, "raft-a", new Vector3(-4.5f, -4.2f, 0f), "point0");
			var b = Level0Buildings.Point(path, "raft-b", new Vector3(-6f, -4.2f, 0f), "raft-a");
			var low = Level0Buildings.Point(path, "ladder-low", new Vector3(-7f, -4.2f, 0f), "raft-b");
			var high = Level0Buildings.Point(path, "ladder-high", new Vector3(-7f, -2.5f, 0f), "ladder-low");
			var holder = Holder();
			var raft = Place<TransportEntity>(holder, "raft", -4.8f, -4.4f);
			raft.enterPoints = new[] { a.transform.position - raft.transform.position, b.transform.position - raft.transform.position };
			raft.SetupZ(); // its depth as the map sorts it: the anchors are taken from it on start
			var ladder = Place<LadderEntity>(holder, "ladder", -7f, -3.3f, "ladder");
			ladder.downGameObject = SceneKit.Child(ladder.gameObject, "down");
			ladder.downGameObject.transform.position = new Vector3(-7f, -4f, 0f);
			ladder.upGameObject = SceneKit.Child(ladder.gameObject, "up");
			ladder.upGameObject.transform.position = new Vector3(-7f, -2.7f, 0f);
			a.announcedObjects.Add(raft.gameObject);
			b.announcedObjects.Add(raft.gameObject);
			low.announcedObjects.Add(ladder.gameObject);
			high.announcedObjects.Add(ladder.gameObject);
			Wake(holder);
			uFrameKernel.EventAggregator.Publish(new EventPathLoaded());

			var worker = Kernel<WorkerManager>().GetAllWorkers().First(w => w.workerType == WorkerEntity.eWorkerType.WORKER && w.IsFree());
			worker.mover.MoveTo(high.gameObject);
			RunUntil(() => worker.transform.parent == raft.transform);
			RunUntil(() => worker.mover.animator.GetCurrentAnimatorStateInfo(0).IsName("LadderUpFlip"));
			Assert.Equal(b.transform.position.x, raft.transform.position.x, 1);
			RunUntil(() => !worker.mover.IsHaveTarget());
			Assert.Equal((Vector2)ladder.upGameObject.transform.position, (Vector2)worker.transform.position);
		}
	}
}
