using GartaLin.Classes;
using GartaLin.Components;
using GartaLin.Cutscenes;
using UnityEngine;

namespace GartaLin.Host.Scenes
{
	// level1's characters, as the editor placed them. North-east the lever that sets off a deer to its meadow, an
	// Indian to the town hall, a builder who puts up a bridge and a messenger who goes on from the gate to the yard;
	// a fox that comes to its spot by the yard; a brute who breaks the fence and leaves through his door. Between the
	// roads a guard walking to the field, a taker who takes the cage and the bird that flies when it is gone. Above the
	// town three path cleaners, each on a lane of its own with a boulder on it (the knight cleans when his clip says so).
	// West a bear patrolling until his den is taken, and the heroes' camps (Cutscene01, Cutscene02, and the FSM that
	// starts the level's story); at the south-west the deer sledge of the win cutscene; the elder between the roads.
	public static class Level1Characters
	{
		public static void Build(GameObject root, PathData path)
		{
			var lever = SceneKit.Place<ResourceMapEntity>(root, "lever", 3.2f, 0.4f);
			var start = SceneKit.Point(path, "point-lever", 3.2f, -0.2f, "point3").gameObject;
			var meadow = SceneKit.Point(path, "meadow", 4.6f, 0.4f, "point-lever").gameObject;
			var gate = SceneKit.Point(path, "gate", 5.8f, 1.2f, "meadow").gameObject;
			var yard = SceneKit.Point(path, "yard", 7f, 1.2f, "gate").gameObject;
			var bridge = SceneKit.Child(root, "bridge");
			bridge.transform.position = new Vector3(5.8f, 0.2f, 0f);
			bridge.AddComponent<SpriteRenderer>().sprite = SceneKit.Sprite("bridge");
			bridge.SetActive(false);
			Walker(root, "deer", 5f, 2.4f, "CharacterDeer", "triggerTarget", lever, "target", meadow).gameObject.AddComponent<BoxCollider2D>();
			Walker(root, "indian", 6.2f, 2.4f, "CharacterIndian", "triggerTarget", lever);
			Walker(root, "builder", 3.8f, -0.4f, "CharacterSpawner", "triggerTarget", lever, "activationTarget", bridge, "exitTarget", start);
			Walker(root, "messenger", 7f, 0.3f, "CharacterPathFollowerByTrigger", "Targets", new[] { gate, yard }, "Triggers", new[] { lever.gameObject });

			var spot = SceneKit.Point(path, "fox-spot", 6.4f, 3.2f, "yard").gameObject;
			var fox = (CharacterObstacle)Walker(root, "fox", 7.6f, 3.6f, "CharacterObstacle", "target", spot, "waitTimeMin", 3f, "waitTimeMax", 6f);
			fox.gameObject.AddComponent<BoxCollider2D>();
			fox.isEnabled = false;

			var door = SceneKit.Child<Animator>(root, "door");
			door.transform.position = new Vector3(2.8f, 4.4f, 0f);
			door.gameObject.AddComponent<SpriteRenderer>().sprite = SceneKit.Sprite("door");
			var fence = SceneKit.Place<ResourceRepairable>(root, "fence", 4.4f, 3.4f, "broken", "fixed");
			fence.level = 1;
			var exit = SceneKit.Point(path, "brute-exit", 3.4f, 2.8f, "point-lever").gameObject;
			Walker(root, "brute", 3.4f, 3.8f, "CharacterBreakAndRun", "doors", new[] { door.gameObject }, "targets", new[] { fence.gameObject }, "exitTarget", exit);

			var cage = SceneKit.Place<ResourceMapEntity>(root, "cage", 1f, -1.6f).gameObject;
			var hill = SceneKit.Point(path, "hill", -0.4f, -1.6f, "point1").gameObject;
			var field = SceneKit.Point(path, "field", 2.2f, -1.6f, "point2").gameObject;
			var wood = SceneKit.Point(path, "wood", 5.2f, -1.6f, "point3").gameObject;
			Walker(root, "guard", -1.4f, -1.6f, "CharacterPathFollower", "targets", new[] { hill, field }, "questEventOnFinish", "GUARD_ARRIVED")
				.gameObject.AddComponent<PlayMakerFSM>();
			Walker(root, "taker", 1f, -0.4f, "CharacterPathTakeAndFollower", "interactionTarget", cage, "targets", new[] { hill });
			Walker(root, "bird", 3.4f, -1.7f, "CharacterPathRunaway", "trigger", cage, "targets", new[] { wood });

			var ends = new GameObject[3];
			for (int i = 0; i < 3; i++)
			{
				float y = 2.8f + 0.8f * i;
				var boulder = SceneKit.Place<ResourceMapEntity>(root, "boulder" + i, 0.4f, y);
				boulder.id = "boulder";
				SceneKit.Point(path, "lane" + i, -1f, y);
				SceneKit.Point(path, "block" + i, 0.4f, y, "lane" + i).objectLinks.Add(boulder.gameObject);
				ends[i] = SceneKit.Point(path, "end" + i, 2f, y, "block" + i).gameObject;
			}
			Walker(root, "cleaner", -1f, 2.8f, "CharacterPathCleaner", "targets", new[] { ends[0] });
			Walker(root, "herald", -1f, 3.6f, "CharacterPathCleanerByMessage", "targets", new[] { ends[1] }, "skipTriggers", new[] { lever.gameObject });
			var knight = (CharacterKnight15)Walker(root, "knight", -1f, 4.4f, "CharacterKnight15", "targets", new[] { ends[2] });
			// His controller plays "Strike" while "action" is set; the clip's end lets him go on.
			var animator = knight.GetComponent<Animator>();
			animator.AddBoolState("action", "Strike");
			animator.AddClipEvent("Strike", 0.9f, "Skip");
			knight.cap = SceneKit.Child(knight.gameObject, "cap");
			knight.cap.AddComponent<SpriteRenderer>().sprite = SceneKit.Sprite("cap");

			var den = SceneKit.Place<ResourceMapEntity>(root, "den", -5.4f, 0.6f);
			SceneKit.Point(path, "point-den", -5.4f, -0.1f, "point-main");
			var a = SceneKit.Point(path, "patrol-a", -8.2f, 2.4f).gameObject;
			var b = SceneKit.Point(path, "patrol-b", -6.8f, 2.4f, "patrol-a").gameObject;
			Walker(root, "bear", -7.5f, 2.4f, "CharacterPatrolRunaway", "patrolTargets", new[] { a, b }, "trigger", den.gameObject, "patrolTimeout", 3f)
				.gameObject.AddComponent<ScaryCollider>().radius = 0.3f;

			var elder = SceneKit.Place<NPCCharacterEntity>(root, "elder", 0.4f, 1.2f);
			elder.gameObject.AddComponent<Animator>();
			// What the elder gives, over his head.
			var head = SceneKit.Child(root, "elder-gift");
			SceneKit.Child<TextMesh>(head, "count").text = "1";
			SceneKit.Child<SpriteRenderer>(head, "icon").sprite = SceneKit.Sprite("gold");
			var gift = head.AddComponent<ResourceUnderHeadEntity>();
			gift.target = elder.gameObject;
			gift.resource = new Resource(Resource.eType.GOLD, 1);
			gift.heightOffset = 1f;

			Cutscenes(root, path, lever, den);
		}

		// The level's story FSM (FSMEntity), the heroes' two camps and the vagon with its station, which FSM actions start
		// (the story's ON_GAME_STARTED sends the vagon off, the den's ON_RESOURCE_TASK_FINISHED takes the heroes to the
		// first camp, the lever's to the second), and the win cutscene with its deer sledge.
		static void Cutscenes(GameObject root, PathData path, ResourceMapEntity lever, ResourceMapEntity den)
		{
			var story = SceneKit.Child(root, "story");
			var camp = SceneKit.Place<Cutscene01>(root, "camp", -7.6f, 4.2f);
			var camp2 = SceneKit.Place<Cutscene02>(root, "camp2", -6.2f, 4.2f);
			foreach (var c in new ResourceMapEntity[] { camp, camp2 })
			{
				c.gameObject.AddComponent<PlayMakerFSM>();
				c.guid = c.id;
				c.isEnabled = false;
			}
			den.gameObject.AddComponent<PlayMakerFSM>().AddTransition("Bear", "ON_RESOURCE_TASK_FINISHED", "Taken", camp.StartScene);
			lever.gameObject.AddComponent<PlayMakerFSM>().AddTransition("Up", "ON_RESOURCE_TASK_FINISHED", "Down", camp2.StartScene);
			SceneKit.Point(path, "point-camp", -6.9f, 3.4f, "point-wagon");

			var vagon = SceneKit.Place<TestVagon>(root, "vagon", -4.8f, 4.4f);
			vagon.gameObject.AddComponent<Mover3D>();
			vagon.target = SceneKit.Child(root, "station");
			vagon.target.transform.position = new Vector3(-2.8f, 4.4f, 0f);
			vagon.alicia = new[] { SceneKit.Child(vagon.gameObject, "alicia") };
			vagon.worker = new[] { SceneKit.Child(vagon.gameObject, "vagon-worker") };
			foreach (var rider in new[] { vagon.alicia[0], vagon.worker[0] })
			{
				rider.AddComponent<SpriteRenderer>().sprite = SceneKit.Sprite(rider.name);
				rider.SetActive(false);
			}
			story.AddComponent<PlayMakerFSM>().AddTransition("Start", "ON_GAME_STARTED", "Run", () =>
			{
				vagon.SetAlicia();
				vagon.SetWorker();
				vagon.StartRun();
			});
			story.AddComponent<FSMEntity>();

			var sledge = SceneKit.Child<Animator>(root, "sledge");
			sledge.transform.position = new Vector3(-8.2f, -4.4f, 0f);
			sledge.gameObject.AddComponent<SpriteRenderer>().sprite = SceneKit.Sprite("sledge");
			SceneKit.Child<Cutscene22>(root, "finale").deerSledge = sledge.gameObject;
			SceneKit.Point(path, "point-sledge", -7.4f, -3.8f, "point-pandahome");
		}

		// A character as the editor places it: sprite, animator and mover, then the component (bound by name: the game
		// keeps some internal), its fields set as the scene file sets them.
		static Component Walker(GameObject root, string id, float x, float y, string type, params object[] fields)
		{
			var go = SceneKit.Child(root, id);
			go.transform.position = new Vector3(x, y, 0f);
			go.AddComponent<SpriteRenderer>().sprite = SceneKit.Sprite(id);
			go.AddComponent<Animator>();
			go.AddComponent<Mover>();
			var walker = SceneKit.AddByName(go, "GartaLin.Classes." + type);
			for (int i = 0; i < fields.Length; i += 2)
				walker.GetType().GetField((string)fields[i]).SetValue(walker, fields[i + 1]);
			return walker;
		}
	}
}
