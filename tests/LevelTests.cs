/*
 * Drives level0, and level1 for one click test, through the GameTest helpers. Each test builds a
 * profile, opens the level through the preloader and clicks past the briefing and start panel. It
 * then advances EngineLoop by simulated seconds and checks HUD texts, services resolved from the
 * uFrame kernel, and the profile's saved storage. Some tests edit the levelbalance config table
 * between Begin and Open, so the change is in place before the level is loaded.
 */
using System.IO;
using System.Linq;
using GartaLin.Classes;
using GartaLin.Components;
using GartaLin.Host;
using GartaLin.Services;
using UnityEngine;
using UnityEngine.UI;
using UnityStandardAssets.ImageEffects;
using Xunit;

namespace GartaLin.Tests
{
	// C1-C8, D12, H1: level0 opened as the map opens it, played through its HUD, services and console (level1 for a proxy collider).
	public class LevelTests : GameTest
	{
		[Fact]
		public void BriefingThenSpellTutorialThenAClickStartsTheClockWhoseTimeGivesTheStars()
		{
			// The counter is subscribed before the game starts, so no LevelGameStart publish is
			// missed; it must read 1 only after the start panel is clicked.
			var started = 0;
			Subscribe<LevelGameStart>(_ => started++);
			Begin();
			Open("level0");
			Assert.Equal("The first village", Text("header_text"));
			Assert.Equal("Gather food: 2/10", Text("goals/goal0/Text"));
			Assert.Equal("Repair the well", Text("goals/goal1/Text"));
			Assert.False(Active("goals/goal2"));
			Click("briefing-start");
			Assert.Equal("New spell!", Text("ui-spell-tutorial/window/header"));
			Click("spell-tutorial-close");
			Assert.True(Active("ui-start-panel"));
			// Five seconds pass with the start panel still shown, and the level time must still be
			// 0, so the clock only starts with the click.
			EngineLoop.Run(5f);
			var time = Kernel<LevelTimeService>();
			Assert.Equal(0, time.GetLevelTime());
			Click("ui-start-panel");
			Assert.Equal(1, started);
			Assert.False(Active("ui-start-panel"));
			CloseDialogue();

			// Worked example: after 150 s of play the time reads 150 to 151 and the bar is about
			// half full, so the bar spans roughly 300 s. The third star is still held at 150 s but
			// gone by 190 s.
			EngineLoop.Run(150f, 0.5f);
			Assert.InRange(time.GetLevelTime(), 150, 151);
			Assert.InRange(GameObject.Find("level-time-panel/fill").GetComponent<Image>().fillAmount, 0.49f, 0.51f);
			Assert.Equal(3, time.GetStarsCount());
			// A daytime fill below 1 shows the day cycle has advanced alongside the level clock.
			Assert.True(GameObject.Find("ui-daytime/fill").GetComponent<Image>().fillAmount < 1f);
			EngineLoop.Run(40f, 0.5f);
			Assert.Equal(2, time.GetStarsCount());
			// A later briefing with more goals shows the rows an earlier one hid.
			Object.FindObjectOfType<UIBriefingPanel>().ShowWithCallback(null, "", "", new[] { "a", "b", "c" });
			Assert.True(Active("goals/goal2"));
		}

		// A star's day time pushed past the day's end is taken off the next day.
		[Fact]
		public void DayTimePushedPastTheDaysEndShortensTheNextDay()
		{
			StartLevel();
			// The day timer is read from the time service itself, so the pushed time and the
			// remaining time are measured on the same object.
			var day = Kernel<LevelTimeService>().dayTimer;
			// Worked example: the rest plus 5 s overshoots the day's end by 5 s. The expected rest
			// of about 15 s implies a 20 s day, cut by those 5 s.
			Publish(new PushDayTimeCmd { time = day.GetRest() + 5f });
			// One frame lets the command be handled before the rest is read.
			EngineLoop.Frame();
			Assert.InRange(day.GetRest(), 14.9f, 15f);
		}

		[Fact]
		public void RelaxHidesTheClockAndChallengeGivesMoreTime()
		{
			StartLevel(eGameMode.RELAX);
			Assert.False(Active("level-time-panel"));
			// Only the engine is reset between the two starts; the profile singletons that the
			// test constructor clears are kept.
			EngineLoop.Reset();
			StartLevel(eGameMode.CHALLENGE);
			EngineLoop.Run(200f, 0.5f);
			// Challenge still holds three stars at 200 s, whereas the default mode had dropped to
			// two at 190 s.
			Assert.Equal(3, Kernel<LevelTimeService>().GetStarsCount());
		}

		[Fact]
		public void CompletedGoalsWinTheLevelSaveTheScoreAndUnlockTheNextLevel()
		{
			StartLevel();
			// Worked example: the level starts with 2 food, and 8 more reach the goal's 10. After
			// 6 s the food row is gone and only the well and hut goals remain.
			Give(Resource.eType.FOOD, 8);
			EngineLoop.Run(6f);
			var goals = GameObject.Find("goals-panel").GetComponentsInChildren<UIGoalEntity>().Select(g => g.transform.Find("Text").GetComponent<Text>().text);
			Assert.Equal(new[] { "Repair the well", "Upgrade the hut" }, goals.OrderBy(t => t));
			var won = 0;
			Subscribe<LevelGameWin>(_ => won++);
			Publish(new GoalEventCmd { ev = "TASK_FINISHED", data = new object[] { "well" } });
			// The storage is not a goal, so finishing it must not win; the win count is read right
			// after each publish, so the handling is synchronous.
			Publish(new GoalEventCmd { ev = "TASK_FINISHED_1", data = new object[] { "storage" } });
			Assert.Equal(0, won);
			// The hut is the last open goal, and its event produces exactly one LevelGameWin.
			Publish(new GoalEventCmd { ev = "TASK_FINISHED_1", data = new object[] { "hut" } });
			Assert.Equal(1, won);

			RunToWinPanel();
			var time = Kernel<LevelTimeService>();
			// Stars on the win panel are counted as child images whose names start with "star".
			Assert.Equal(3, GameObject.Find("ui-win-panel").GetComponentsInChildren<Image>().Count(i => i.name.StartsWith("star")));
			// The shown total must equal the time points plus the resource points taken from the
			// same service.
			Assert.Equal((time.GetTimePoints() + time.GetResourcesPoints()).ToString(), Text("all-points"));
			var profile = Profile;
			// Scores are stored under the mode-prefixed "level_0" key as an array, with one record
			// for this first win.
			var scores = profile.GetStorageObject<ScoreData[]>(profile.MODE_PREFIX("level_0"));
			Assert.Equal(3, scores.Single().starsCount);
			Assert.Equal(3, profile.GetStars(0));
			// The unlock flag is read with the key spelled as the game stores it.
			Assert.True((bool)profile.storage[profile.MODE_PREFIX("level_1_avalible")]);
		}

		// A hidden goal has no entry in the panel: done, it still shows the goal it activates.
		[Fact]
		public void AHiddenGoalDoneShowsTheGoalItActivates()
		{
			Begin();
			var well = ConfigDatabase.instance.GetTable("levelbalance").GetData()["level_0_well"];
			// Marking the well goal hidden and pointing its activate field at "house" is done
			// before Open, so the level builds its goals from the edited row.
			well["hidden"] = "1";
			well["activate"] = "house";
			Open("level0");
			StartOpenedLevel();
			Publish(new GoalEventCmd { ev = "TASK_FINISHED", data = new object[] { "well" } });
			EngineLoop.Run(6f);
			var goals = GameObject.Find("goals-panel").GetComponentsInChildren<UIGoalEntity>().Select(g => g.transform.Find("Text").GetComponent<Text>().text);
			// The well goal had no row to remove; finishing it adds "Upgrade the hut", which was
			// not shown before, next to the food goal.
			Assert.Equal(new[] { "Gather food: 2/10", "Upgrade the hut" }, goals.OrderBy(t => t));
		}

		// A goal over two objects counts each once, however often it is reported done.
		[Fact]
		public void AGoalOverTwoObjectsNeedsBothOfThem()
		{
			Begin();
			// The param lists two names with a space after the comma, and the test expects both
			// names to be matched.
			ConfigDatabase.instance.GetTable("levelbalance").GetData()["level_0_well"]["param"] = "well, bush";
			Open("level0");
			StartOpenedLevel();
			var goals = Kernel<GoalService>();
			Publish(new GoalEventCmd { ev = "TASK_FINISHED", data = new object[] { "well" } });
			// Reporting the well twice still leaves the goal open, because one object counts only
			// once.
			Publish(new GoalEventCmd { ev = "TASK_FINISHED", data = new object[] { "well" } });
			Assert.Contains("Repair the well", goals.GetStringGoals());
			Publish(new GoalEventCmd { ev = "TASK_FINISHED", data = new object[] { "bush" } });
			Assert.DoesNotContain("Repair the well", goals.GetStringGoals());
		}

		[Fact]
		public void BestResultsKeepTheMostStarsAndPointsAndTheShortestTime()
		{
			var profile = Begin();
			Open("level0");
			// Both results are published straight onto the event aggregator with the level open
			// but not started.
			Publish(new ScoreData { starsCount = 3, time = 100, pointsCount = 500 });
			Publish(new ScoreData { starsCount = 1, time = 80, pointsCount = 700 });
			// Each publish appends a record numbered 1, then 2.
			Assert.Equal(new[] { 1, 2 }, profile.GetStorageObject<ScoreData[]>(profile.MODE_PREFIX("level_0")).Select(s => s.record));
			// Worked example: stars keep 3 from the first run, while time 80 and points 700 come
			// from the second, so each best is kept field by field.
			Assert.Equal(3, profile.GetStars(0));
			Assert.Equal(80, profile.GetTime(0));
			Assert.Equal(700, profile.GetScore(0));
		}

		[Fact]
		public void PauseStopsTheLevelAndItsButtonsContinueRestartOrSkip()
		{
			StartLevel();
			var time = Kernel<LevelTimeService>();
			// The workers' animators stop while a window is open (the start panel was the last).
			var worker = Kernel<WorkerManager>().GetAllWorkers().First(w => w.workerType == WorkerEntity.eWorkerType.WORKER).animator;
			// The worker animator runs at speed 1 while the level plays and is the gauge for the
			// pause checks below.
			Assert.Equal(1f, worker.speed);
			Program.Line("key Escape");
			EngineLoop.Run(5f);
			Assert.True(Active("ui-pause-panel"));
			Assert.True(Camera.main.GetComponent<Blur>().enabled);
			Assert.False(Active("goals-panel"));
			// The level time is still 0 after 5 s in the pause, so the pause stops the clock.
			Assert.Equal(0, time.GetLevelTime());
			Click("pause-options");
			// Discarding the options returns to the pause panel; the animators are still stopped
			// there.
			Click("discard");
			Assert.Equal(0f, worker.speed);
			Click("pause-continue");
			Assert.False(Active("ui-pause-panel"));
			Assert.True(Active("goals-panel"));
			Assert.Equal(1f, worker.speed);

			Click("ui-menu-button");
			Click("pause-restart");
			Click("prompt-ok");
			EngineLoop.Run(1f);
			// A restart goes through a prompt and reloads the level: the briefing shows again, and
			// a new LevelTimeService instance replaces the old one.
			Assert.True(Active("ui-briefing"));
			Assert.NotSame(time, Kernel<LevelTimeService>());

			Click("ui-menu-button");
			Click("pause-skip");
			EngineLoop.Run(1f);
			Assert.Equal("map", Application.loadedLevelName);
			// Skipping the level both returns to the map and unlocks the next level for the
			// current mode.
			Assert.True((bool)Profile.storage[Profile.MODE_PREFIX("level_1_avalible")]);
		}

		[Fact]
		public void A10_TheLevelsAmbientLoopPlaysFromTheStartAndABackgroundSoundNowAndThen()
		{
			StartLevel();
			var sound = GameObject.Find("SoundManager");
			// The ambient loop must already be playing right after the start, with loop set.
			Assert.Contains(sound.GetComponentsInChildren<AudioSource>(), s => s.isPlaying && s.loop && s.clip.name == "ambient_village");
			bool played = false;
			// Polls every quarter second for up to 21 s until a birds or wind clip plays.
			for (float t = 0; t < 21f && !played; t += 0.25f)
			{
				EngineLoop.Run(0.25f);
				played = sound.GetComponentsInChildren<AudioSource>().Any(s => s.isPlaying && (s.clip.name == "birds" || s.clip.name == "wind"));
			}
			Assert.True(played);
		}

		[Fact]
		public void ClicksReachTheMapObjectUnderTheMouseOrItsProxyOwnerUnlessAWindowIsOpen()
		{
			StartLevel(level: 1);
			var snowdrift = GameObject.Find("snowdrift");
			InputHitObjectEvent hit = null;
			Subscribe<InputHitObjectEvent>(e => hit = e);
			// The right click lands on the child "top", and the event must name its owner,
			// snowdrift, with the alternate input type.
			Program.Line("rclick snowdrift/top");
			Assert.Same(snowdrift, hit.gameObject);
			Assert.Equal(eInputType.ALTERNATE, hit.inputType);

			hit = null;
			// The menu button opens a window, and a click on the snowdrift then publishes no hit.
			Click("ui-menu-button");
			Click("snowdrift");
			Assert.Null(hit);
		}

		[Fact]
		public void WhenTheClockRunsOutTheLosePanelTellsAndTheLevelGoesOnForOneStar()
		{
			StartLevel();
			// 301 simulated seconds run past the level clock.
			EngineLoop.Run(301f, 0.5f);
			Assert.True(Active("ui-lose-panel"));
			// While the lose panel shows, the input service reports "ui-start-panel" as its
			// current frame; clicking the panel clears it.
			Assert.Equal("ui-start-panel", Kernel<InputService>().GetCurrentFrame());
			Click("ui-lose-panel");
			Assert.Null(Kernel<InputService>().GetCurrentFrame());
			Assert.Equal(1, Kernel<LevelTimeService>().GetStarsCount());
		}

		[Fact]
		public void ResourceSlotsShowTheStockAsItIsPushedAndPopped()
		{
			Begin();
			// The additional resource is set on the level's balance row before Open, so the level
			// adds a slot for it.
			ConfigDatabase.GetProjectInstance().GetTable("levelbalance").GetData()["level_0"]["additionalresource"] = "key";
			Open("level0");
			StartOpenedLevel();
			Assert.Equal("2", Text("resources/slot0/Text"));
			Give(Resource.eType.FOOD, 5);
			// Worked example: 2 + 5 - 3 = 4 food, so the food pop is applied even though the same
			// command also pops a gold.
			Publish(new PopResourcesCmd { resources = new[] { new Resource(Resource.eType.FOOD, 3), new Resource(Resource.eType.GOLD, 1) } });
			Assert.Equal("4", Text("resources/slot0/Text"));
			Assert.Equal("0", Text("resources/slot2/Text"));
			// The level's additional resource has its own slot, which is punched when it comes in.
			Give(Resource.eType.KEY, 1);
			EngineLoop.Run(0.1f);
			Assert.Equal("1", Text("resources/slot3/Text"));
			// 0.1 s after the key arrives, its slot is still mid-punch, so its scale is not one.
			Assert.NotEqual(Vector3.one, GameObject.Find("resources/slot3").transform.localScale);
		}

		[Fact]
		public void TheConsoleCallsMethodsSetsFieldsAndWinsTheLevel()
		{
			var file = Path.Combine(Application.streamingAssetsPath, "console.txt");
			// An empty console.txt is put into the streaming assets for this test and deleted in
			// finally, even when an assertion fails.
			File.WriteAllText(file, "");
			try
			{
				StartLevel();
				// Opened with the back quote, typed into and run with Return, as a person does; the answer is shown.
				foreach (var line in new[] { "key BackQuote", "type help", "key Return" })
					Program.Line(line);
				// The help answer is the first GUI text drawn; closing the console with a second
				// back quote leaves nothing drawn.
				Assert.Contains("Win level", EngineLoop.GuiDrawn.First());
				Program.Line("key BackQuote");
				Assert.Empty(EngineLoop.GuiDrawn);
				// Console lines set a field by its short name and call a static method; the
				// resulting timeScale of 2.5 and the food at 10 are then checked.
				Program.Line("bs.timeScale=2.5");
				Program.Line("ResourceManager.SetMax()");
				Assert.Equal(2.5f, Kernel<BotService>().timeScale);
				Assert.Equal("10", Text("resources/slot0/Text"));
				// The console's win command sends the level through the full win sequence to its
				// panel.
				Program.Line("win");
				RunToWinPanel();
				Assert.True(Active("ui-win-panel"));
			}
			finally
			{
				File.Delete(file);
			}
		}
	}
}
