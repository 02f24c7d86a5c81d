using GartaLin.Classes;
using GartaLin.Components;
using UnityEngine;

namespace GartaLin.Host.Scenes
{
	// level1's objects, as the editor placed them. Under the south road: the well and a fire that needs it, logs carried
	// off in three loads, a drum that falls silent when left alone, a sword in a stone and a bomb set off by the crate;
	// below them the big fire (its end melts the ice on a chest and burns the embers out), a burning store, the
	// snowdrift on the crate (clicked on its top too) and the ogre who appears when the crate is taken. East the troll
	// on the way to the quarry, which leaves piles. Between the roads a gold vein and the toolshed. West the raft
	// over the river to the panda, its home by the south road; east the broken ladder up the cliff to a chest.
	public static class Level1Buildings
	{
		public static void Build(GameObject root, PathData path)
		{
			var well = SceneKit.Place<ResourceRepairable>(root, "well", -4f, -3f, "broken", "fixed");
			well.tag = "Well";
			SceneKit.Place<FireEntity>(root, "fire", -2f, -3f, "burning", "out");
			SceneKit.Place<ResourceStepEntity>(root, "logs", 0f, -3f, "three", "two", "one");
			SceneKit.Place<TimerEntity>(root, "drum", 2f, -3f, "beat0", "beat1", "beat2").gameObject.AddComponent<Animator>();
			SceneKit.Place<SwordResource>(root, "sword", 4f, -3f, "stuck", "pulled");
			var bomb = SceneKit.Place<BombEntity>(root, "bomb", 6f, -3f, "ticking", "exploded");
			bomb.animator = bomb.gameObject.AddComponent<Animator>();
			bomb.isRunning = false;

			var bigfire = SceneKit.Place<BigFireEntity>(root, "bigfire", -5f, -4.4f, "burning", "out");
			bigfire.guid = "bigfire";
			bigfire.fxFinished = "fx-lightblink";
			var frozen = SceneKit.Place<ResourceMapEntity>(root, "frozen", -3f, -4.4f);
			frozen.fxFinished = "fx-leaving-star";
			SceneKit.Place<IceItem>(root, "ice", -3f, -4.4f).lockTarget = frozen;
			SceneKit.Place<ResourceMapEntity>(root, "embers", -1f, -4.4f).gameObject.AddComponent<BigFireAutoComplete>();
			var store = SceneKit.Place<StorageFireEntity>(root, "storagefire", 1f, -4.4f);
			store.fxArray = new[] { SceneKit.Child<ParticleSystem>(store.gameObject, "flames").gameObject.AddComponent<FXEntity>() };
			var snowdrift = SceneKit.Place<TopResource>(root, "snowdrift", 3f, -4.4f);
			var top = SceneKit.Child<BoxCollider2D>(snowdrift.gameObject, "top");
			top.transform.position = new Vector3(3f, -3.5f, 0f);
			top.gameObject.AddComponent<ProxyCollider>();
			var crate = SceneKit.Place<ResourceMapEntity>(root, "crate", 4.6f, -4.4f);
			snowdrift.lockEntity = crate;
			bomb.trigger = crate.gameObject;
			var ogre = SceneKit.Place<AppearEnemy>(root, "ogre", 5.6f, -4.4f);
			ogre.guid = "ogre";
			ogre.showDelay = 0.5f;
			ogre.AppearFX = "fx-flash-big";
			var troll = SceneKit.Place<BaseEnemy>(root, "troll", 8.3f, -2.6f);
			troll.gameObject.AddComponent<Animator>();
			troll.isNeedSword = true;
			var quarry = SceneKit.Place<MineProducingBuilding>(root, "quarry", 8.3f, -4f, "full", "empty");
			quarry.producePoint = new Vector3(-1.1f, -0.4f, 0f);
			quarry.count = 2;
			SceneKit.Point(path, "point-bigfire", -5f, -3.7f, "south0");
			SceneKit.Point(path, "point-frozen", -3f, -3.7f, "south1");
			SceneKit.Point(path, "point-embers", -1f, -3.7f, "south2");
			SceneKit.Point(path, "point-storagefire", 1f, -3.7f, "south3");
			SceneKit.Point(path, "point-snowdrift", 3f, -3.7f, "south3");
			SceneKit.Point(path, "point-crate", 5f, -3.7f, "south4").objectLinks.AddRange(new[] { crate.gameObject, ogre.gameObject });
			path.transform.Find("south6").GetComponent<PathPoint>().objectLinks.Add(troll.gameObject);
			SceneKit.Point(path, "point-quarry", 8f, -3.4f, "south6");

			SceneKit.Place<MineBuilding>(root, "vein", -0.8f, 1.2f, "empty", "full");
			var toolshed = SceneKit.Place<MineProducingBuilding>(root, "toolshed", 1.6f, 1.2f, "full", "empty");
			toolshed.giveToolbox = true;
			toolshed.count = 1;
			toolshed.producePoint = new Vector3(0.9f, 0f, 0f);
			SceneKit.Point(path, "point-vein", 0.4f, 0.2f, "point1");

			// The raft's anchors (its entry points) lie by the two points that announce it.
			var raft = SceneKit.Place<TransportEntity>(root, "raft", -5.8f, -1.5f);
			raft.enterPoints = new[] { Vector3.zero, new Vector3(-1.8f, 0f, 0f) };
			var panda = SceneKit.Place<PandaEntity>(root, "panda", -7.6f, 1f);
			panda.gameObject.AddComponent<Animator>();
			panda.guid = "panda";
			SceneKit.Place<PandaHome>(root, "pandahome", -7f, -3f, "panda1", "panda2").isEnabled = false;
			SceneKit.Point(path, "raft-a", -5.8f, -1f, "point-main").announcedObjects.Add(raft.gameObject);
			SceneKit.Point(path, "raft-b", -7.6f, -1f, "raft-a").announcedObjects.Add(raft.gameObject);
			SceneKit.Point(path, "point-panda", -7.6f, 0.2f, "raft-b");
			SceneKit.Point(path, "point-pandahome", -6.2f, -2.2f, "south0");

			// The ladder stands on its low point until it is repaired; workers then climb from "down" to "up".
			var ladder = SceneKit.Place<LadderEntity>(root, "ladder", 8.5f, -0.1f, "broken", "fixed");
			ladder.downGameObject = Marker(root, "ladder-down", 8.2f, -0.9f);
			ladder.upGameObject = Marker(root, "ladder-up", 8.2f, 0.6f);
			var chest = SceneKit.Place<EquipmentEntity>(root, "dogchest", 8.2f, 1.8f, "chest");
			chest.id = "chest";
			chest.equipmentType = EquipmentService.eEquipmentType.COOL_DOG;
			var low = SceneKit.Point(path, "ladder-low", 8.2f, -1f, "point4");
			low.objectLinks.Add(ladder.gameObject);
			low.announcedObjects.Add(ladder.gameObject);
			SceneKit.Point(path, "ladder-high", 8.2f, 0.8f, "ladder-low").announcedObjects.Add(ladder.gameObject);
		}

		static GameObject Marker(GameObject root, string name, float x, float y)
		{
			var go = SceneKit.Child(root, name);
			go.transform.position = new Vector3(x, y, 0f);
			return go;
		}
	}
}
