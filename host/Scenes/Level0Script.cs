using Assets.Game.Classes;
using GartaLin.Classes;
using GartaLin.Services;
using UnityEngine;

namespace GartaLin.Host.Scenes
{
	// level0's scripting, as its PlayMaker FSMs held it. The level's FSM (on an FSMEntity) opens with the dialogue,
	// then fades the black screen in and out around the tutorial on the tree; the tree's first wood lifts the darkness,
	// the built storage loses the old roof and shows the flowers, and the first storm brings the night in two steps.
	public static class Level0Script
	{
		public static void Build(GameObject root)
		{
			var kernel = GameObject.Find("Kernel");
			var dialogues = kernel.GetComponentInChildren<DialogueService>();
			var tutorials = kernel.GetComponentInChildren<NewTutorialService>();
			var black = root.GetComponentInChildren<TutorialBlackScreen>();
			var tree = root.transform.Find("tree").GetComponent<ResourceMapEntity>();
			tree.guid = "tree"; // the tutorial's arrow is kept by it
			var level = SceneKit.Child<FSMEntity>(root, "level-fsm").gameObject.AddComponent<PlayMakerFSM>();
			level.AddTransition("Start", "ON_GAME_STARTED", "Dialogue", () => dialogues.ShowDialogue("level_0_start"));
			level.AddTransition("Dialogue", "DIALOGUE_CLOSED", "Black", () => black.TargetAlpha = 1f);
			level.AddWait("Black", 0.5f);
			level.AddTransition("Black", "FINISHED", "Tutorial", () =>
			{
				tutorials.ShowTutorial(new TutorialTargetResourceMapEntity(tree, "tutorial.level_0.tree"), NewTutorialService.eTutorialType.OBJECT);
				black.TargetAlpha = 0f;
			});

			var scenery = root.transform.Find("scenery");
			var darkness = scenery.GetComponentInChildren<DarknessEntity>();
			tree.gameObject.AddComponent<PlayMakerFSM>().AddTransition("Tree", "ON_RESOURCE_TAKE", "Cut", darkness.Hide);
			var roof = scenery.GetComponentInChildren<RoofEntity>();
			var flowers = scenery.GetComponentInChildren<ResourceGroupEntity>(true);
			root.transform.Find("storage").gameObject.AddComponent<PlayMakerFSM>()
				.AddTransition("Ruins", "STORAGE_BUILDED", "Built", () => { roof.Remove(); flowers.Show(); });
			var night = scenery.GetComponentInChildren<NightEntity>();
			var storm = kernel.transform.Find("StormService").GetComponent<PlayMakerFSM>();
			storm.AddTransition("Day", "STORM_STARTED", "Storm", night.Setup1);
			storm.AddTransition("Storm", "STORM_STOPPED", "Night", night.Setup2);
		}
	}
}
