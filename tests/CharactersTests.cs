using System;
using System.Collections.Generic;
using System.Linq;
using GartaLin.Classes;
using GartaLin.Components;
using GartaLin.Cutscenes;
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
	// E2-E7: the thief, animals, NPCs, path cleaners, scripted walkers and cutscenes on level0's map. Characters that
	// level0 does not hold are put in by the scene builder, as another level's scene would hold them.
	public class CharactersTests : GameTest
	{
		readonly List<GoalEventCmd> goals = new List<GoalEventCmd>();

		void StartLevel(Action<GameObject, PathData> more = null)
		{
			SceneKit.RegisterAll();
			if (more != null)
				EngineLoop.RegisterScene("level0", () => { Level0Scene.Build(); more(GameObject.Find("root"), UnityEngine.Object.FindObjectOfType<PathData>()); });
			var profiles = UserProfileManager.GetInstance();
			profiles.CreateProfile("Anna");
			profiles.SelectProfile(profiles.GetProfile("anna"));
			SceneManager.LoadScene("init");
			for (int i = 0; i < 100 && Application.loadedLevelName != "mainmenu"; i++)
				EngineLoop.Frame();
			PreloaderService.instance.LoadScene("level0");
			EngineLoop.Run(1f);
			uFrameKernel.EventAggregator.GetEvent<GoalEventCmd>().Subscribe(goals.Add);
			foreach (var button in new[] { "briefing-start", "spell-tutorial-close" })
			{
				EventSystem.SimulateClick(GameObject.Find(button));
				EngineLoop.Run(0.5f);
			}
			Input.PressMouseButton(0);
			EngineLoop.Run(0.5f);
		}

		static int Food => Kernel<ResourceManager>().GetCount(Resource.eType.FOOD);
		static bool Near(Component c, GameObject place) => Vector2.Distance(c.transform.position, place.transform.position) < 0.1f;

		static void Click(string name)
		{
			Input.SetMousePosition(Camera.main.WorldToScreenPoint(GameObject.Find("root/" + name).transform.position));
			EngineLoop.Frame();
			Input.PressMouseButton(0);
			EngineLoop.Frame();
		}

		static void RunUntil(Func<bool> done, float seconds = 30f)
		{
			for (float t = 0; t < seconds && !done(); t += 0.25f)
				EngineLoop.Run(0.25f);
			Assert.True(done());
		}

		// A map object as the editor places it: sprite, animator, collider, then the component with its fields.
		static T Put<T>(GameObject root, string name, float x, float y, Action<T> wire = null) where T : Component
		{
			var component = (T)Put(root, name, x, y, typeof(T));
			wire?.Invoke(component);
			return component;
		}

		// Classes the game keeps internal are bound by name, their fields set as the scene file sets them.
		static Component Put(GameObject root, string name, float x, float y, string type, params object[] fields)
		{
			var component = Put(root, name, x, y, typeof(Thief).Assembly.GetType("GartaLin.Classes." + type, true));
			for (int i = 0; i < fields.Length; i += 2)
				component.GetType().GetField((string)fields[i]).SetValue(component, fields[i + 1]);
			return component;
		}

		static Component Put(GameObject root, string name, float x, float y, Type type)
		{
			var go = SceneKit.Child(root, name);
			go.transform.position = new Vector3(x, y, 0f);
			go.AddComponent<SpriteRenderer>().sprite = SceneKit.Sprite(name);
			go.AddComponent<Animator>();
			go.AddComponent<BoxCollider2D>();
			return go.AddComponent(type);
		}

		// A path point linked to the given ones (links go both ways).
		static PathPoint Point(PathData path, string name, float x, float y, params PathPoint[] links)
		{
			var point = SceneKit.Child<PathPoint>(path.gameObject, name);
			point.transform.position = new Vector3(x, y, 0f);
			point.links.AddRange(links);
			return point;
		}

		static PathPoint Point(PathData path, string name) => path.transform.Find(name).GetComponent<PathPoint>();

		[Fact]
		public void E2_TheThiefTakesAQueuedTreeRefundingItRunsHomeFleesAClickAndCanBeCalledOff()
		{
			StartLevel();
			var thief = Map<Thief>("thief");
			var tree = Map<ResourceRestoreable>("tree3");
			var home = new GameObject("home");
			home.transform.position = thief.transform.position;
			RunUntil(() => thief.state == Thief.eState.WORKING, 61f);
			Click("tree3");
			Assert.Equal(1, Food);
			RunUntil(() => thief.state == Thief.eState.FREE);
			Assert.Equal(2, Food);
			Assert.Null(Kernel<TaskService>().GetTaskForTarget(tree));
			Assert.Equal(ResourceRestoreable.eState.RESTORE, tree.state);
			Assert.True(Near(thief, home));
			Assert.True(Kernel<WorkerManager>().GetAllWorkers().All(w => w.GetCurrentTask() == null));

			RunUntil(() => thief.state == Thief.eState.WORKING, 61f);
			Click("thief");
			RunUntil(() => thief.state == Thief.eState.FREE);
			Assert.True(Near(thief, home) && tree.IsWorkAvailable());

			uFrameKernel.EventAggregator.Publish(new EnableThiefCmd { state = false });
			for (int i = 0; i < 120; i++, EngineLoop.Run(0.5f))
				Assert.Equal(Thief.eState.FREE, thief.state);
		}

		[Fact]
		public void E3_AnAnimalWandersToItsSpotIsWorkedAwayRunsHomeAndComesBackUntilTheWin()
		{
			GameObject spot = null;
			StartLevel((root, path) =>
			{
				spot = Point(path, "fox-spot", 1f, -4.5f, Point(path, "point1")).gameObject;
				Put<CharacterObstacle>(root, "fox", 3f, -4.5f, f => { f.target = spot; f.waitTimeMin = 1f; f.waitTimeMax = 2f; f.isEnabled = false; });
			});
			var fox = Map<CharacterObstacle>("fox");
			var home = new GameObject("home");
			home.transform.position = fox.transform.position;
			Assert.False(fox.isEnabled);
			RunUntil(() => Near(fox, spot) && fox.isEnabled);
			Click("fox");
			Assert.NotNull(Kernel<TaskService>().GetTaskForTarget(fox));
			RunUntil(() => !fox.isEnabled);
			RunUntil(() => Near(fox, home));
			Assert.Null(Kernel<TaskService>().GetTaskForTarget(fox));
			RunUntil(() => fox.isEnabled);
			uFrameKernel.EventAggregator.Publish(new LevelGameWin());
			Assert.False(fox.isEnabled);
			RunUntil(() => Near(fox, home));
		}

		[Fact]
		public void E4_TheTraderShowsHisTradeAndStaysWhileAnNpcIsDoneWithAfterOneTask()
		{
			StartLevel((root, path) => Put<NPCCharacterEntity>(root, "elder", -1f, -4.5f));
			var trader = Map<TraderEntity>("trader");
			var flag = trader.flagComponent.smallFlag;
			Assert.True(flag.activeSelf && !trader.flagComponent.bigFlag.activeSelf);
			Assert.Equal("flag_food", flag.transform.Find("requare_0").GetComponent<SpriteRenderer>().sprite.name);
			Assert.Equal("flag_gold", flag.transform.Find("produce_0").GetComponent<SpriteRenderer>().sprite.name);
			var elder = Map<NPCCharacterEntity>("elder");
			var attention = 0;
			uFrameKernel.EventAggregator.GetEvent<GoalUpdateAttentionCmd>().Subscribe(x => attention++);
			Click("trader");
			Click("elder");
			Assert.Equal(0, Food);
			RunUntil(() => Kernel<ResourceManager>().GetCount(Resource.eType.GOLD) == 2);
			Assert.True(trader.GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).IsName("trade"));
			Assert.True(trader.isEnabled && trader.gameObject.activeSelf);
			Assert.True(!elder.isEnabled && elder.gameObject.activeSelf);
			Assert.Equal(2, attention);
			Assert.Equal(5, elder.GetRequire().Single().Count);
			Assert.Equal(4, trader.GetRequire().Single().Count);
			Assert.Contains(goals, g => g.ev == "TASK_FINISHED" && (string)g.data[0] == elder.guid);
		}

		[Fact]
		public void E5_PathCleanersClearTheBlockersOnTheirWayAfterWorkATaskOrTheirCue()
		{
			var ends = new GameObject[3];
			var blockers = new GameObject[3];
			StartLevel((root, path) =>
			{
				var lever = Put<ResourceMapEntity>(root, "lever", -1f, -4.5f);
				Point(path, "point-lever", -1f, -4f, Point(path, "point-thief"));
				for (int i = 0; i < 3; i++)
				{
					float y = -3.6f - 0.6f * i;
					var block = Point(path, "block" + i, 2f, y, Point(path, "start" + i, 0.5f, y));
					ends[i] = Point(path, "end" + i, 3.5f, y, block).gameObject;
					blockers[i] = Put<ResourceMapEntity>(root, "boulder" + i, 2f, y, b => b.id = "boulder").gameObject;
					block.objectLinks.Add(blockers[i]);
				}
				Put<CharacterPathCleaner>(root, "cleaner", 0.5f, -3.6f, c => c.targets = new[] { ends[0] });
				Put<CharacterPathCleanerByMessage>(root, "messenger", 0.5f, -4.2f, c => { c.targets = new[] { ends[1] }; c.skipTriggers = new[] { lever.gameObject }; });
				Put<CharacterKnight15>(root, "knight", 0.5f, -4.8f, c => { c.targets = new[] { ends[2] }; c.cap = SceneKit.Child(c.gameObject, "cap"); });
			});
			RunUntil(() => Near(Map<Transform>("cleaner"), ends[0]), 15f);
			Assert.False(blockers[0].activeSelf);
			Assert.Empty(Point(Map<PathData>("PathData"), "block0").objectLinks);
			Assert.True(blockers[1].activeSelf && blockers[2].activeSelf);
			Assert.False(GameObject.Find("root/knight/cap"));
			Click("lever");
			Map<CharacterKnight15>("knight").Skip();
			RunUntil(() => Near(Map<Transform>("messenger"), ends[1]) && Near(Map<Transform>("knight"), ends[2]));
			Assert.False(blockers[1].activeSelf || blockers[2].activeSelf);
		}

		[Fact]
		public void E6_TriggeredWalkersSetOffWhenTheLeverIsOrderedOrDone()
		{
			GameObject meadow = null, bridge = null, gate = null, yard = null;
			StartLevel((root, path) =>
			{
				var lever = Put<ResourceMapEntity>(root, "lever", -1f, -4.5f);
				var point = Point(path, "point-lever", -1f, -4f, Point(path, "point-thief"));
				meadow = Point(path, "meadow", 1.5f, -4.5f, point).gameObject;
				gate = Point(path, "gate", 3f, -4f, meadow.GetComponent<PathPoint>()).gameObject;
				yard = Point(path, "yard", 4.5f, -4f, gate.GetComponent<PathPoint>()).gameObject;
				bridge = SceneKit.Child(root, "bridge");
				bridge.transform.position = new Vector3(3f, -4.6f, 0f);
				bridge.SetActive(false);
				Put<CharacterDeer>(root, "deer", 0f, -4.8f, d => { d.triggerTarget = lever; d.target = meadow; });
				Put<CharacterIndian>(root, "indian", 0.5f, -3.8f, d => d.triggerTarget = lever);
				Put<CharacterSpawner>(root, "builder", 1.5f, -3.6f, d => { d.triggerTarget = lever; d.activationTarget = bridge; d.exitTarget = point.gameObject; });
				Put<CharacterPathFollowerByTrigger>(root, "messenger", 2f, -4.8f, d => { d.Targets = new[] { gate, yard }; d.Triggers = new[] { lever.gameObject }; });
			});
			var deer = Map<CharacterDeer>("deer");
			var home = deer.transform.position;
			RunUntil(() => Near(Map<Transform>("messenger"), gate));
			EngineLoop.Run(3f);
			Assert.True(deer.transform.position == home && Near(Map<Transform>("messenger"), gate) && !bridge.activeSelf);
			Click("lever");
			RunUntil(() => bridge.activeSelf);
			Assert.True(Map<Transform>("indian") != null && !Near(deer, meadow));
			RunUntil(() => Near(deer, meadow) && GameObject.Find("root/indian") == null && GameObject.Find("root/builder") == null);
			Assert.True(deer.GetComponent<Animator>().GetBool("action") && !deer.GetComponent<Collider2D>().enabled);
			RunUntil(() => Near(Map<Transform>("messenger"), yard));
		}

		[Fact]
		public void E6_WaypointWalkersTakeTheirObjectRunWhenItIsGoneAndReportTheirArrival()
		{
			GameObject cage = null, hill = null, field = null, wood = null;
			StartLevel((root, path) =>
			{
				var start = Point(path, "point-lever", -1f, -4f, Point(path, "point-thief"));
				hill = Point(path, "hill", 1f, -4.5f, start).gameObject;
				field = Point(path, "field", 3f, -4.5f, hill.GetComponent<PathPoint>()).gameObject;
				wood = Point(path, "wood", 4.5f, -4f, field.GetComponent<PathPoint>()).gameObject;
				cage = Put<ResourceMapEntity>(root, "cage", 2f, -4.5f).gameObject;
				Put(root, "guard", -1f, -4.6f, "CharacterPathFollower", "targets", new[] { hill, field }, "questEventOnFinish", "GUARD_ARRIVED")
					.gameObject.AddComponent<PlayMakerFSM>();
				Put(root, "taker", 0f, -3.6f, "CharacterPathTakeAndFollower", "interactionTarget", cage, "targets", new[] { hill });
				Put(root, "bird", 2.5f, -3.8f, "CharacterPathRunaway", "trigger", cage, "targets", new[] { wood });
			});
			RunUntil(() => goals.Any(g => g.ev == "GUARD_ARRIVED"));
			Assert.True(Near(Map<Transform>("guard"), field));
			Assert.Equal(new[] { "PATH_REACHED" }, Map<PlayMakerFSM>("guard").ReceivedEvents);
			Assert.False(cage.activeSelf);
			RunUntil(() => Near(Map<Transform>("taker"), hill) && Near(Map<Transform>("bird"), wood));
		}

		[Fact]
		public void E6_ABreakerDamagesTheFenceAndLeavesAndAPatrollingBearDiesWhenItsDenIsTaken()
		{
			GameObject exit = null, a = null, b = null;
			StartLevel((root, path) =>
			{
				var start = Point(path, "point-lever", -1f, -4f, Point(path, "point-thief"));
				exit = Point(path, "exit-ogre", 0.5f, -4.6f, start).gameObject;
				a = Point(path, "patrol-a", 3f, -4f).gameObject;
				b = Point(path, "patrol-b", 4.5f, -4.6f, a.GetComponent<PathPoint>()).gameObject;
				var fence = Put<ResourceRepairable>(root, "fence", 2f, -3.8f, f => f.level = 1);
				SceneKit.Child(fence.gameObject, "broken");
				SceneKit.Child(fence.gameObject, "fixed");
				var gate = Put<Animator>(root, "gate", -1f, -4.8f);
				Put(root, "ogre", -1f, -4.6f, "CharacterBreakAndRun", "doors", new[] { gate.gameObject }, "targets", new[] { fence.gameObject }, "exitTarget", exit);
				var den = Put<ResourceMapEntity>(root, "den", -0.2f, -3.6f);
				Put(root, "bear", 3.8f, -4.3f, "CharacterPatrolRunaway", "patrolTargets", new[] { a, b }, "trigger", den.gameObject, "patrolTimeout", 1f)
					.gameObject.AddComponent<ScaryCollider>().radius = 0.3f;
			});
			var fence = Map<ResourceRepairable>("fence");
			Assert.True(Map<Animator>("gate").GetCurrentAnimatorStateInfo(0).IsName("Open"));
			Assert.Equal(1, fence.level);
			RunUntil(() => fence.level == 0);
			Assert.True(GameObject.Find("root/fence/broken").activeSelf);
			RunUntil(() => GameObject.Find("root/ogre") == null);
			Assert.True(Map<Animator>("gate").GetCurrentAnimatorStateInfo(0).IsName("Close"));

			var bear = Map<Transform>("bear");
			RunUntil(() => Near(bear, a) || Near(bear, b));
			Click("den");
			RunUntil(() => GameObject.Find("root/den") == null);
			Assert.False(bear.GetComponent<ScaryCollider>().enabled);
			RunUntil(() => GameObject.Find("root/bear") == null, 5f);
			Assert.True(bear.GetComponent<Animator>().GetBool("death"));
		}

		[Fact]
		public void E7_TheShellGameTakesInputAwayWhileTwoWorkersThrowTheCupsThenGivesItBack()
		{
			StartLevel();
			var game = Map<Cutscene03>("shellgame");
			Click("shellgame");
			Assert.Equal(1, Food);
			Assert.False(Kernel<InputService>().enabled);
			RunUntil(() => game.gold.activeSelf);
			Assert.True(game.leftCupThrow.activeSelf && !game.leftCup.activeSelf && game.rightCupThrow.activeSelf);
			RunUntil(() => Kernel<InputService>().enabled);
			Assert.Contains(goals, g => g.ev == "TASK_FINISHED" && (string)g.data[0] == "shellgame");
			RunUntil(() => Kernel<WorkerManager>().GetAllWorkers().All(w => w.IsFree()));
		}

		[Theory]
		[InlineData(typeof(Cutscene01))]
		[InlineData(typeof(Cutscene02))]
		public void E7_ACutsceneBringsTheHeroesToItsPlaceBehindLetterboxBarsWithoutInput(Type type)
		{
			StartLevel((root, path) =>
			{
				Put<FSMEntity>(root, "story", 0f, -4.8f).gameObject.AddComponent<PlayMakerFSM>();
				var camp = (ResourceMapEntity)Put(root, "camp", -5f, -4.5f, type);
				camp.gameObject.AddComponent<PlayMakerFSM>();
				camp.guid = "camp";
			});
			Assert.Contains("ON_GAME_STARTED", Map<PlayMakerFSM>("story").ReceivedEvents);
			var camp = Map<ResourceMapEntity>("camp");
			var heroes = UnityEngine.Object.FindObjectsOfType<WorkerEntity>().Where(w => w.workerType != WorkerEntity.eWorkerType.WORKER).ToArray();
			var top = GameObject.Find("Canvas/cutscene-top").GetComponent<RectTransform>();
			camp.SendMessage("StartScene");
			EngineLoop.Run(1f);
			Assert.Equal(0f, top.anchoredPosition.y, 1);
			Assert.False(Kernel<InputService>().enabled);
			RunUntil(() => Kernel<InputService>().enabled);
			Assert.Equal(100f, top.anchoredPosition.y, 1);
			Assert.All(heroes, h => Assert.True(Near(h, camp.gameObject) && !h.spriteRenderer.enabled));
			Assert.Contains(goals, g => g.ev == "TASK_FINISHED" && (string)g.data[0] == "camp");
			Assert.Equal(type == typeof(Cutscene02), camp.GetComponent<PlayMakerFSM>().ReceivedEvents.Contains("ON_RESOURCE_TASK_FINISHED"));
		}

		[Fact]
		public void E7_AtTheWinTheLevelsCutsceneDrivesTheHeroesOffAndAVagonRunsToItsTarget()
		{
			GameObject sledge = null;
			StartLevel((root, path) =>
			{
				sledge = Put<Animator>(root, "sledge", -5f, -4.5f).gameObject;
				Put<Cutscene22>(root, "finale", 0f, 0f, c => c.deerSledge = sledge);
				var vagon = Put<TestVagon>(root, "vagon", 1f, -4.5f, v => { v.target = SceneKit.Child(root, "station"); v.alicia = new[] { SceneKit.Child(v.gameObject, "alicia") }; });
				vagon.gameObject.AddComponent<Mover3D>();
				vagon.target.transform.position = new Vector3(4f, -4.5f, 0f);
				vagon.alicia[0].SetActive(false);
			});
			var vagon = Map<TestVagon>("vagon");
			vagon.SetAlicia();
			vagon.StartRun();
			EngineLoop.Run(4f);
			Assert.True(Near(vagon, vagon.target) && vagon.alicia[0].activeSelf);

			Assert.False(sledge.activeSelf);
			var start = new GameObject("start");
			start.transform.position = sledge.transform.position;
			var hero = Kernel<WorkerManager>().GetAllWorkers().Single(w => w.workerType == WorkerEntity.eWorkerType.MAINHERO);
			var parade = false;
			uFrameKernel.EventAggregator.GetEvent<HeroAnimationWinFinish>().Subscribe(x => parade = true);
			uFrameKernel.EventAggregator.Publish(new LevelGameWin());
			RunUntil(() => sledge.activeSelf);
			Assert.True(Near(hero, start) && !hero.spriteRenderer.enabled);
			EngineLoop.Run(3f);
			Assert.True(sledge.transform.position.x > -3f && !parade);
		}
	}
}
