/*
 * Plays the meta scenes: comics, map, castle, leaderboards, jigsaw, guide and achievements. Each
 * test starts a profile with Begin or StartLevel, writes progress straight into profile.storage,
 * opens a scene and advances game time with EngineLoop.Run. It then checks scene objects by their
 * paths and the saved keys. Best and Counter are the shared helpers: one seeds best results, the
 * other feeds achievement counters one hit at a time.
 */
using System.Collections;
using System.Linq;
using Assets.Game.Components;
using GartaLin.Classes;
using GartaLin.Host;
using GartaLin.Host.Scenes;
using GartaLin.Services;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

namespace GartaLin.Tests
{
	// B1-B7: comics, global map, castle, leaderboards, jigsaw, guides and achievements.
	public class MetaTests : GameTest
	{
		/// <summary>
		/// Writes through MODE_PREFIX so the stars and points sit under the same mode-prefixed keys
		/// the tests expect map, castle and leaderboards to read.
		/// </summary>
		static void Best(UserProfile profile, int level, int stars, int points)
		{
			profile.storage[profile.MODE_PREFIX(ScoreService.GetKeyBestStarsRecord(level))] = stars;
			profile.storage[profile.MODE_PREFIX(ScoreService.GetKeyBestPointsRecord(level))] = points;
		}

		[Fact]
		public void FirstComicsIsSavedAsSeenAndLeadsToTheFirstLevelOnlyTheFirstTime()
		{
			var profile = Begin();
			Open("comics1");
			Assert.Equal("Winter is coming to the village.", Text("Canvas/text"));
			// A fifth of a second is enough for the comic to move to its second line of text.
			EngineLoop.Run(0.2f);
			Assert.Equal("The river freezes and the fields lie bare.", Text("Canvas/text"));
			// Four more seconds finish the comic, which saves comics1_open and goes on to level0.
			EngineLoop.Run(4f);
			Assert.True(profile.GetStorageBool("comics1_open"));
			Assert.Equal("level0", Application.loadedLevelName);

			// With comics1_open already true, the same comic now ends on the map instead.
			Open("comics1");
			EngineLoop.Run(4f);
			Assert.Equal("map", Application.loadedLevelName);
		}

		[Fact]
		public void MapOpensLevelsByProgressShowsStarsScoreAndHintsAndPlaysOnDoubleClick()
		{
			var profile = Begin();
			Best(profile, 0, 3, 750);
			// Marks level1 as opened without a win, so it shows as open but has no stars.
			profile.storage[profile.MODE_PREFIX(UILevelMapAdvancedButton.GetLevelKey(1))] = true;
			profile.storage["latest_map_button"] = 9;
			Open("map");
			Assert.NotNull(GameObject.Find("level0/stars3"));
			Assert.NotNull(GameObject.Find("level1/open"));
			Assert.NotNull(GameObject.Find("level2/locked"));
			Assert.Null(GameObject.Find("comics1"));
			Assert.Equal("Score: 750", Text("score"));
			// The latest button is scrolled to the middle of the view.
			Assert.InRange(GameObject.Find("scroll").GetComponent<ScrollRect>().horizontalNormalizedPosition, 0.92f, 0.925f);

			Program.Line("hover level1");
			Assert.Equal("The frozen river", Text("hint/header"));
			Assert.Equal("Not completed yet.", Text("hint/description"));
			EventSystem.SimulatePointerExit(GameObject.Find("level1"));
			Assert.Equal(0f, GameObject.Find("hint").GetComponent<CanvasGroup>().alpha);

			// Each level takes two clicks: on locked level2 they leave the map in place, while on
			// open level1 they load it and save 1 as latest_map_button.
			Click("level2");
			Click("level2");
			Assert.Equal("map", Application.loadedLevelName);
			Click("level1");
			Click("level1");
			Assert.Equal("level1", Application.loadedLevelName);
			Assert.Equal(1, profile.GetStorageInt("latest_map_button"));
		}

		[Fact]
		public void CastleSpendsEarnedStarsOnAnAffordableItemAfterThePromptAndKeepsIt()
		{
			var profile = Begin();
			Best(profile, 0, 3, 750);
			Open("castle");
			Assert.Equal("3", Text("stars/Text"));
			// Three stars do not afford the gate, so its button is off from the start.
			Assert.False(GameObject.Find("items/gate").GetComponent<Button>().interactable);

			// Nothing is spent until prompt-ok; the click only opens the prompt for the tower.
			Click("items/tower");
			Assert.Equal("Tower", Text("prompt-window/window/list/Text"));
			Assert.Equal("3", Text("StarsRest/Text"));
			Click("prompt-ok");
			// One second lets the purchase and the sprite fade complete before the checks.
			EngineLoop.Run(1f);
			Assert.True(profile.GetStorageBool("is_unlocked_tower"));
			// castle_spend keeps the 3 stars spent, so the shown balance is 3 - 3 = 0 and the flag
			// is no longer affordable.
			Assert.Equal(3, profile.GetStorageInt("castle_spend"));
			Assert.Equal("0", Text("stars/Text"));
			Assert.False(GameObject.Find("items/flag").GetComponent<Button>().interactable);
			Assert.Null(GameObject.Find("items/tower"));
			// SpriteFader: the built tower fades in over its ruin.
			Assert.Equal(1f, GameObject.Find("tower-built").GetComponent<SpriteRenderer>().color.a);
			Assert.Equal(0f, GameObject.Find("_tower-ruin").GetComponent<SpriteRenderer>().color.a);
		}

		[Fact]
		public void LeaderboardRanksLocalProfilesAmongFakeUsersOverallAndPerLevel()
		{
			var profile = Begin();
			Best(profile, 0, 3, 700);
			// A best time of 150 seconds is shown on the level board as 02:30 (2 * 60 + 30).
			profile.storage[profile.MODE_PREFIX(ScoreService.GetKeyBestTimeRecord(0))] = 150;
			Open("leaderboards");
			Assert.Equal("Overall", Text("header"));
			Assert.Equal("Ariadne", Text("names/1"));
			Assert.Equal("8250", Text("scores/1"));
			// Only per-level boards have a times column.
			Assert.Null(GameObject.Find("times"));

			Click("next");
			Assert.Equal("Level 1", Text("header"));
			// On Level 1 the local profile with 700 comes first, shown in italics, ahead of the
			// fake users' scores such as Ariadne's 600.
			Assert.Equal(new[] { "Anna", "Ariadne", "Nikos", "Eleni", "Yannis" }, Enumerable.Range(1, 5).Select(i => Text("names/" + i)));
			Assert.Equal("02:30", Text("times/1"));
			Assert.Equal(FontStyle.Italic, GameObject.Find("names/1").GetComponent<Text>().fontStyle);
			Assert.Equal("600", Text("scores/2"));
			// Back past the overall board to the last level's board.
			Click("previous");
			// The first previous goes from Level 1 to Overall, the second wraps round to Level 56.
			Click("previous");
			Assert.Equal("Level 56", Text("header"));
		}

		[Fact]
		public void PuzzlePieceDraggedNextToItsNeighbourSnapsJoinsTheGroupAndCompletesThePuzzle()
		{
			var profile = Begin();
			// All ten pieces of puzzle 0 are collected, but only nine get a saved place below.
			for (int i = 0; i < 10; i++)
				profile.SetPuzzleCollected("0_" + i);
			// Nine pieces already joined in their places.
			for (int i = 0; i < 9; i++)
			{
				var at = PuzzleScene.Solved(i);
				// Each saved piece holds its solved position and a group listing the other eight
				// pieces.
				profile.storage["puzzle_0_jigsaw_0_" + i] = new Hashtable
					{ { "x", at.x }, { "y", at.y }, { "z", 0f }, { "group", Enumerable.Range(0, 9).Where(j => j != i).Select(j => "0_" + j).ToArray() } };
			}
			Open("puzzle_0");
			Assert.Equal(0f, GameObject.Find("full-image").GetComponent<SpriteRenderer>().color.a);

			var last = GameObject.Find("0_9");
			// Dropping 0_9 on 0_8's slot-9 snaps it to its solved position and joins the tenth
			// piece to the group.
			Program.Line("drag 0_9 0_8/slot-9");
			Assert.Equal((Vector2)PuzzleScene.Solved(9), (Vector2)last.transform.position);
			Assert.True(profile.IsPuzzleCompleted(0));
			// After the join, piece 0_9's group lists the other nine pieces.
			Assert.Equal(9, ((string[])((Hashtable)profile.storage["puzzle_0_jigsaw_0_9"])["group"]).Length);
			// The full image is hidden while pieces are loose and fades in within 1.5 seconds of
			// completion.
			EngineLoop.Run(1.5f);
			Assert.Equal(1f, GameObject.Find("full-image").GetComponent<SpriteRenderer>().color.a);
		}

		[Fact]
		public void GuideShowsTheLevelsPagesWithTheirTexts()
		{
			Begin();
			Open("level0");
			Click("guide-help/Button");
			Assert.Equal("The first village", Text("ui-guide/window/header"));
			Assert.Equal("Click a bush to send a worker for food.", Text("ui-guide/window/description"));
			// page-last jumps to the final page, whose image is guide_0_1.
			Click("page-last");
			Assert.Equal("guide_0_1", GameObject.Find("ui-guide/window/image").GetComponent<Image>().sprite.name);
			Assert.Equal("Repair the well. Then upgrade the house.", Text("ui-guide/window/description"));
		}

		[Fact]
		public void PieceFoundInALevelIsSavedAndItsCounterUnlocksAnAchievement()
		{
			StartLevel();
			Click("puzzle-part");
			Assert.True(Profile.IsPuzzleCollected("0_0"));
			// Collecting one piece is enough for the puzzle achievement, but the level achievement
			// still needs a win.
			Assert.True(Profile.IsAchievementUnlocked("achievement_puzzle"));
			Assert.False(Profile.IsAchievementUnlocked("achievement_level_0"));
		}

		[Fact]
		public void WinUnlocksTheLevelsAchievementShownAfterTheWinAndOnTheMap()
		{
			var profile = Begin();
			Open("level0");
			// Twelve seconds carry the win through to the first achievement window.
			LevelRuleController.Win(null);
			EngineLoop.Run(12f);
			Assert.True(profile.IsAchievementUnlocked("achievement_level_0"));
			Assert.Equal("First winter", Text("ui-achievements/window/title"));
			Assert.Equal("Win the first level", Text("ui-achievements/window/description"));
			// A win at once is a gold win too: its achievement follows, then the win panel.
			Click("achievements-close");
			EngineLoop.Run(1f);
			Assert.Equal("Golden", Text("ui-achievements/window/title"));
			Click("achievements-close");
			EngineLoop.Run(1f);
			Assert.NotNull(GameObject.Find("ui-win-panel"));

			UserProfileManager.instance = null;
			Open("map");
			// On the map, unlocked achievements are drawn at full alpha and locked ones at half.
			Assert.Equal(1f, GameObject.Find("achievement_level_0").GetComponent<Image>().color.a);
			Assert.Equal(0.5f, GameObject.Find("achievement_puzzle").GetComponent<Image>().color.a);
		}

		/// <summary>
		/// Publishes separate events of count 1, so each call adds as many distinct hits as times.
		/// </summary>
		static void Counter(string ev, int times = 1)
		{
			for (int i = 0; i < times; i++)
				Publish(new AchievementCounterEvent { ev = ev, count = 1 });
		}

		[Fact]
		public void TimerCountsOnlyHitsInsideItsWindowAndAResetRuleZeroesItsCounter()
		{
			var profile = Begin();
			Open("level0");
			// Three orders two seconds apart: the five-second window closes before five.
			for (int i = 0; i < 3; i++)
			{
				Counter("TASK_CREATED");
				// The three orders land at 0, 2 and 4 seconds, and the loop ends at 6.
				EngineLoop.Run(2f);
			}
			// Four more hits at once still leave the achievement locked; the next one unlocks it.
			Counter("TASK_CREATED", 4);
			Assert.False(profile.IsAchievementUnlocked("achievement_fast_orders"));
			Counter("TASK_CREATED");
			Assert.True(profile.IsAchievementUnlocked("achievement_fast_orders"));

			// Eight orders so far; a cancel starts the twenty again.
			Counter("TASK_CANCEL");
			// After the cancel, 19 new orders are not enough and the 20th unlocks the achievement.
			Counter("TASK_CREATED", 19);
			Assert.False(profile.IsAchievementUnlocked("achievement_no_cancel"));
			Counter("TASK_CREATED");
			Assert.True(profile.IsAchievementUnlocked("achievement_no_cancel"));
		}
	}
}
