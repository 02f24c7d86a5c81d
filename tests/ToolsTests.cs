using System.IO;
using System.Linq;
using GartaLin.Classes;
using GartaLin.Host;
using GartaLin.Services;
using UnityEngine;
using UnityEngine.Analytics;
using Xunit;

namespace GartaLin.Tests
{
	// H2, H3: DebugService's console commands, the autoplay bot, analytics, in a started level0.
	public class ToolsTests : GameTest
	{
		// The console's lines, returned as printed.
		static string Console(params string[] lines)
		{
			// Runs each line through the console and returns everything printed.
			return Printed(() => { foreach (var line in lines) Program.Line(line); });
		}

		[Fact]
		public void ConsoleCommandsInTheEditorUnlockComicsAndPuzzlesSetTheSpeedAndCheat()
		{
			EngineLoop.InEditor = true;
			StartLevel();
			// "ai" without its flag prints the argument error; the other three commands still
			// apply.
			Assert.Contains("Require argument [flag]", Console("opencomics", "collectpuzzles", "setspeed 2", "ai"));
			Assert.True((bool)Profile.storage["comics9_open"]);
			Assert.True(Profile.IsPuzzleCollected("4_9"));
			Assert.Equal(2f, Time.timeScale);
			Assert.Contains("Error to parse [multiplier]: fast", Console("setspeed fast"));
			Assert.Contains("No record founded", Console("guide"));

			// A log lies on the rock's way: with all resources the rock is still out of reach, until "cheat".
			var rock = Map<ResourceMapEntity>("rock");
			GameObject.Find("point-rock").GetComponent<PathPoint>().objectLinks.Add(new GameObject("log"));
			Console("maxresources");
			// "maxresources" raises gold to 10.
			Assert.Equal(10, Count(Resource.eType.GOLD));
			Click("rock");
			// The log on the rock's path still blocks the order.
			Assert.Null(Kernel<TaskService>().GetTaskForTarget(rock));
			Console("cheat");
			Click("rock");
			Assert.NotNull(Kernel<TaskService>().GetTaskForTarget(rock));
		}

		// In the editor (no console file needed) "ai true" plays the level to a win at five times the speed, then
		// stops; DebugService records the ordered targets at a three-star win, and "guide" shows them again.
		[Fact]
		public void TheBotWinsLevel0ByItselfAndItsRecordReplaysInTheGuideWizard()
		{
			// The bot's record file is deleted in the finally block, so a rerun waits for a new
			// one.
			var record = Path.Combine(Application.streamingAssetsPath, "../../Rec/0.txt");
			EngineLoop.InEditor = true;
			try
			{
				StartLevel();
				var won = 0;
				Subscribe<LevelGameWin>(_ => won++);
				Console("ai true");
				Assert.Equal(5f, Time.timeScale);
				// Waits at most 300 seconds of game time for the record.
				for (int i = 0; i < 300 && !File.Exists(record); i++)
					EngineLoop.Run(1f);
				Assert.Equal(1, won);
				// The bot leaves the achievements shown on the way to the win panel to the player.
				RunToWinPanel();
				Assert.Equal(1f, Time.timeScale);

				// The first recorded target's position, compared with the guide's first marker
				// below.
				var first = ((Vector3Serializable[])BinarySerializer.Deserialize(record))[0].ToVector3();
				Open("level0");
				// The Return that runs "guide" starts the first page at once; the next Return saves it.
				Console("guide");
				Program.Line("key Return");
				// The first guide page is saved as an image.
				Assert.True(File.Exists(Path.Combine(Application.streamingAssetsPath, "../../Guides/0_0.png")));
				Program.Line("key RightArrow");
				var marker = Shown<TaskMarkerEntity>().Single(m => m.target != null);
				Assert.Equal(first, marker.target.GetGameObject().transform.position);
			}
			finally
			{
				File.Delete(record);
			}
		}

		// The bot clicks only what a click reaches: an object lying over the tree takes its clicks.
		[Fact]
		public void ATreeUnderAnotherObjectIsNotClickableForTheBot()
		{
			StartLevel();
			var tree = Map<ResourceRestoreable>("tree");
			var cover = new GameObject("cover");
			// One unit back on z, with a 10 by 10 collider that covers the tree and takes the
			// clicks.
			cover.transform.position = tree.transform.position + Vector3.back;
			cover.AddComponent<BoxCollider2D>().size = new Vector2(10f, 10f);
			Assert.False(Kernel<TaskService>().IsClickable(tree));
		}

		// On level1 the bot orders its high priority targets (here the big fire) before the troll on the quarry's way.
		[Fact]
		public void TheBotOrdersTheHighPriorityTargetFirst()
		{
			EngineLoop.InEditor = true;
			StartLevel(level: 1);
			ITaskTarget first = null;
			// Keeps only the first task created.
			Subscribe<EventTaskCreated>(x => first = first ?? x.target);
			Console("ai true");
			RunUntil(() => first != null);
			Assert.Same(Map<ResourceMapEntity>("bigfire"), first);
		}

		// A restart, map or menu button whose prompt is declined sends nothing.
		[Fact]
		public void LevelStartAndSkipAreSentToAnalytics()
		{
			// Cleared so that only this test's events are seen.
			Analytics.RecordedEvents.Clear();
			StartLevel();
			Click("ui-menu-button");
			foreach (var button in new[] { "pause-restart", "pause-map", "pause-menu" })
			{
				Click(button);
				Click("prompt-cancel");
			}
			Click("pause-skip");
			// Events from before the level start are skipped.
			var events = Analytics.RecordedEvents.SkipWhile(e => e.name != "level_start").ToArray();
			Assert.Equal(new[] { "level_start", "LevelStarted", "level_skip", "LevelSkipped" }, events.Select(e => e.name).Take(4));
			// The start event reports the game mode as "UNKNOWN", the level as the text "0" and
			// the skip's level index as the number 0.
			Assert.Equal("UNKNOWN", events[0].parameters["gamemode"]);
			Assert.Equal("0", events[1].parameters["level"]);
			Assert.Equal(0, events[2].parameters["level_index"]);
		}
	}
}
