using GartaLin.Classes;
using GartaLin.Components;
using GartaLin.Services;
using UnityEngine;
using UnityEngine.UI;

namespace GartaLin.Host.Scenes
{
	// level0's map for the core loop, as the editor placed it: the main building, a house and a storage, two trees, a bush,
	// a spring (spell points), a mine and a rock to work on, the workers' prefab, the hero's wagon and the exit, a wolf
	// that scares workers near the rock, the dog; path points join them to the level's path. The task services (markers,
	// time and restore bars) go to the kernel.
	public static class Level0Map
	{
		// The task services, and the town a level starts from: the main building and the hut with the workers' prefab,
		// the hero's wagon; their doors join the first point of the level's path.
		public static void Town(GameObject root, PathData path)
		{
			var kernel = GameObject.Find("Kernel");
			SceneKit.Child<TaskService>(kernel, "TaskService");
			var markers = SceneKit.Child<TaskMarkerService>(kernel, "TaskMarkerService");
			markers.original = Marker<TaskMarkerEntity>(markers.gameObject, "task-marker");
			markers.originalError = Marker<TaskMarkerNoEntity>(markers.gameObject, "task-marker-no");
			var timebars = SceneKit.Child<TimebarService>(kernel, "TimebarService");
			timebars.original = SceneKit.Bar<TimebarEntity>(timebars.gameObject, "timebar");
			timebars.original.fill = timebars.original.transform.Find("fill").GetComponent<Image>();
			var simplebars = SceneKit.Child<SimplebarService>(kernel, "SimplebarService");
			simplebars.original = SceneKit.Bar<SimplebarEntity>(simplebars.gameObject, "simplebar");

			var worker = EngineLoop.CreateAsset(() => Character<WorkerEntity>(null, "worker", Vector3.zero));
			worker.enableSlotIcon = SceneKit.Sprite("worker_slot_on");
			worker.disableSlotIcon = SceneKit.Sprite("worker_slot_off");
			var main = SceneKit.Place<MainBuilding>(root, "mainbuilding", -4f, -1f, "level0", "level1");
			main.level = 1;
			main.workerPrefab = worker.gameObject;
			Slots(main.transform.Find("level1").gameObject, 2);
			var house = SceneKit.Place<LivingBuilding>(root, "hut", -2f, 1.5f, "level0", "level1", "level2", "level3");
			house.level = 1;
			house.workerPrefab = worker.gameObject;
			Slots(house.transform.Find("level1").gameObject, 4);
			// The hero's wagon: his home, that drives him off the map at the win (to the exit marker).
			var hero = EngineLoop.CreateAsset(() => Character<WorkerEntity>(null, "hero", Vector3.zero));
			hero.workerType = WorkerEntity.eWorkerType.MAINHERO;
			var wagon = SceneKit.Place<HeroMovingBuilding>(root, "wagon", -4f, 2f, "level0", "level1");
			wagon.level = 1;
			wagon.workerPrefab = hero.gameObject;
			wagon.gameObject.AddComponent<Mover>();
			SceneKit.Point(path, "point-main", main.transform.position.x, main.transform.position.y, "point0");
			SceneKit.Point(path, "point-hut", -2f, 0.8f, "point0").isDogPoint = true;
			SceneKit.Point(path, "point-wagon", wagon.transform.position.x, wagon.transform.position.y, "point-hut");
		}

		public static void Build(GameObject root, PathData path)
		{
			Town(root, path);
			var exit = SceneKit.Child(root, "exit").AddComponent<MapEntity>();
			exit.transform.position = new Vector3(5f, 1f, 0f);
			exit.guid = "exitmarker";
			SceneKit.Place<StorageBuilding>(root, "storage", 2f, 1.5f, "level0", "level1", "level2", "level3");
			SceneKit.Place<ResourceRestoreable>(root, "tree", 0f, -2.5f, "stump", "sapling", "tree");
			SceneKit.Place<ResourceRestoreable>(root, "tree2", 1.5f, -2.5f, "stump", "sapling", "tree").id = "tree";
			SceneKit.Place<ResourceRestoreable>(root, "bush", -1.5f, -2.5f, "bare", "flowers", "berries");
			SceneKit.Place<ResourceMapEntity>(root, "rock", 4f, -2.5f);
			SceneKit.Place<ManaRestoreable>(root, "spring", -0.5f, 1.5f, "dry", "trickle", "full", "broken");
			var mine = SceneKit.Place<MinerRestoreable>(root, "mine", 0.5f, 2.5f, "ready", "empty", "refill", "dig0", "dig1");
			mine.ReadyState = mine.transform.Find("ready");
			mine.RestoreState = mine.transform.Find("empty");
			mine.FinalAnimationState = mine.transform.Find("refill");
			mine.InteractionStates = new[] { mine.transform.Find("dig0"), mine.transform.Find("dig1") };
			var wolf = SceneKit.Child(root, "wolf");
			wolf.transform.position = new Vector3(4.5f, -1.5f, 0f);
			wolf.AddComponent<ScaryCollider>().radius = 1f;
			var dog = Character<DogEntity>(root, "dog", new Vector3(-3.5f, -2f, 0f));
			dog.workerType = WorkerEntity.eWorkerType.CUSTOM1;
			dog.isNeedHideHome = false;
			dog.idleCount = 2;

			// The level's points run along y = -1 from x = -2 to 2; the buildings' doors and the far end join them.
			SceneKit.Point(path, "point-storage", 2f, 0.8f, "point2");
			SceneKit.Point(path, "point-exit", exit.transform.position.x, exit.transform.position.y, "point-storage");
			SceneKit.Point(path, "point-rock", 4f, -1f, "point2");
			path.transform.Find("point1").GetComponent<PathPoint>().isDogPoint = true;
		}

		// The house's worker icons (UIClipSlot: "enabled" and "disabled" sprites), on its state sprite.
		static void Slots(GameObject state, int count)
		{
			for (int i = 0; i < count; i++)
			{
				var slot = SceneKit.Child(state, "slot" + i);
				SceneKit.Child<SpriteRenderer>(slot, "enabled");
				SceneKit.Child<SpriteRenderer>(slot, "disabled");
				slot.AddComponent<UIClipSlot>();
			}
		}

		static T Character<T>(GameObject root, string id, Vector3 position) where T : WorkerEntity
		{
			var go = root != null ? SceneKit.Child(root, id) : new GameObject(id);
			go.transform.position = position;
			go.AddComponent<SpriteRenderer>().sprite = SceneKit.Sprite(id);
			go.AddComponent<Animator>();
			go.AddComponent<Mover>();
			var character = go.AddComponent<T>();
			character.id = id;
			return character;
		}

		static T Marker<T>(GameObject parent, string name) where T : TaskMarkerEntity
		{
			var go = SceneKit.Child(parent, name);
			go.AddComponent<SpriteRenderer>();
			go.AddComponent<Animator>();
			SceneKit.Child<TextMesh>(go, "index");
			var marker = go.AddComponent<T>();
			marker.normal = SceneKit.Sprite("task_marker");
			marker.queued = SceneKit.Sprite("task_marker_queued");
			return marker;
		}
	}
}
