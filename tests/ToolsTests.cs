using System;
using System.IO;
using System.Linq;
using GartaLin.Classes;
using GartaLin.Host;
using GartaLin.Host.Scenes;
using GartaLin.Services;
using uFrame.Kernel;
using UniRx;
using UnityEngine;
using UnityEngine.Analytics;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using Xunit;

namespace GartaLin.Tests
{
	// H2, H3: DebugService's console commands, the autoplay bot, analytics, in a started level0.
	public class ToolsTests : GameTest
	{
		// The console's lines, returned as printed.
		static string Console(params string[] lines)
		{
			var output = new StringWriter();
			var stdout = System.Console.Out;
			System.Console.SetOut(output);
			foreach (var line in lines)
				Program.Line(line);
			System.Console.SetOut(stdout);
			return output.ToString();
		}

		static T Service<T>() where T : class => uFrameKernel.Container.Resolve<T>();
		static int Count(Resource.eType type) => Service<ResourceManager>().GetCount(type);

		static void ClickMap(string name)
		{
			Input.SetMousePosition(Camera.main.WorldToScreenPoint(GameObject.Find("root/" + name).transform.position));
			EngineLoop.Frame();
			Input.PressMouseButton(0);
			EngineLoop.Frame();
		}

		[Fact]
		public void ConsoleCommandsUnlockComicsAndPuzzlesSetTheSpeedAndCheat()
		{
			var file = Path.Combine(Application.streamingAssetsPath, "console.txt");
			File.WriteAllText(file, "");
			try
			{
				StartLevel();
				var profile = UserProfileManager.GetInstance().GetCurrentProfile();
				Assert.Contains("Require argument [flag]", Console("opencomics", "collectpuzzles", "setspeed 2", "ai"));
				Assert.True((bool)profile.storage["comics9_open"]);
				Assert.True(profile.IsPuzzleCollected("4_9"));
				Assert.Equal(2f, Time.timeScale);
				Assert.Contains("Error to parse [multiplier]: fast", Console("setspeed fast"));
				Assert.Contains("No record founded", Console("guide"));

				// A log lies on the rock's way: with all resources the rock is still out of reach, until "cheat".
				var rock = GameObject.Find("root/rock").GetComponent<ResourceMapEntity>();
				GameObject.Find("point-rock").GetComponent<PathPoint>().objectLinks.Add(new GameObject("log"));
				Console("maxresources");
				Assert.Equal(10, Count(Resource.eType.GOLD));
				ClickMap("rock");
				Assert.Null(Service<TaskService>().GetTaskForTarget(rock));
				Console("cheat");
				ClickMap("rock");
				Assert.NotNull(Service<TaskService>().GetTaskForTarget(rock));
			}
			finally
			{
				DebugService.ignorepath = false;
				File.Delete(file);
			}
		}

		// In the editor (no console file needed) "ai true" plays the level to a win at five times the speed, then
		// stops; DebugService records the ordered targets at a three-star win, and "guide" shows them again.
		[Fact]
		public void TheBotWinsLevel0ByItselfAndItsRecordReplaysInTheGuideWizard()
		{
			var record = Path.Combine(Application.streamingAssetsPath, "../../Rec/0.txt");
			EngineLoop.InEditor = true;
			try
			{
				StartLevel();
				var won = 0;
				uFrameKernel.EventAggregator.GetEvent<LevelGameWin>().Subscribe(_ => won++);
				Console("ai true");
				Assert.Equal(5f, Time.timeScale);
				for (int i = 0; i < 300 && !File.Exists(record); i++)
					EngineLoop.Run(1f);
				Assert.Equal(1, won);
				// The bot leaves the achievements shown on the way to the win panel to the player.
				for (int i = 0; i < 60 && Time.timeScale != 1f; i++)
				{
					var close = GameObject.Find("achievements-close");
					if (close != null && close.activeInHierarchy) EventSystem.SimulateClick(close);
					EngineLoop.Run(1f);
				}
				Assert.Equal(1f, Time.timeScale);

				var first = ((Vector3Serializable[])BinarySerializer.Deserialize(record))[0].ToVector3();
				PreloaderService.instance.LoadScene("level0");
				EngineLoop.Run(1f);
				// The Return that runs "guide" starts the first page at once; the next Return saves it.
				Console("guide");
				Program.Line("key Return");
				Assert.True(File.Exists(Path.Combine(Application.streamingAssetsPath, "../../Guides/0_0.png")));
				Input.PressKey(KeyCode.RightArrow);
				EngineLoop.Run(0.5f);
				var marker = GameObject.FindObjectsOfType<TaskMarkerEntity>().Single(m => m.gameObject.activeInHierarchy && m.target != null);
				Assert.Equal(first, marker.target.GetGameObject().transform.position);
			}
			finally
			{
				File.Delete(record);
			}
		}

		[Fact]
		public void LevelStartAndSkipAreSentToAnalytics()
		{
			Analytics.RecordedEvents.Clear();
			StartLevel();
			EventSystem.SimulateClick(GameObject.Find("ui-menu-button"));
			EngineLoop.Run(0.5f);
			EventSystem.SimulateClick(GameObject.Find("pause-skip"));
			EngineLoop.Run(0.5f);
			var events = Analytics.RecordedEvents.SkipWhile(e => e.name != "level_start").ToArray();
			Assert.Equal(new[] { "level_start", "LevelStarted", "level_skip", "LevelSkipped" }, events.Select(e => e.name).Take(4));
			Assert.Equal("UNKNOWN", events[0].parameters["gamemode"]);
			Assert.Equal("0", events[1].parameters["level"]);
			Assert.Equal(0, events[2].parameters["level_index"]);
		}
	}
}
