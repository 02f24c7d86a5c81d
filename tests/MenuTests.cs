/*
 * Exercises the main menu after the splash-to-menu start that the constructor runs before each
 * test, typing names and clicking buttons through the host's command lines. Profiles are checked
 * on screen and also after dropping UserProfileManager.instance, and in one test its storage, so
 * the next GetInstance reads back what was saved in the test's own folder. Sound and option checks
 * read exposed parameters of the music mixer in decibels.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using GartaLin.Classes;
using GartaLin.Components;
using GartaLin.Host;
using GartaLin.Services;
using GartaLin.Utils;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace GartaLin.Tests
{
	// A2-A10: the main menu, run from a fresh start with a first profile, as a person clicks and types.
	public class MenuTests : GameTest
	{
		/// <summary>
		/// Runs after the base constructor, so each test starts at the main menu with a fresh save
		/// folder and no profile.
		/// </summary>
		public MenuTests()
		{
			StartGame();
		}

		/// <summary>
		/// Types the name, then clicks create, which takes the typed text as the new profile's
		/// name.
		/// </summary>
		static void Create(string name)
		{
			Program.Line("type " + name);
			Click("create-button");
		}

		/// <summary>
		/// Creates Anna and answers the mode window that opens after creation with normal.
		/// </summary>
		static void FirstProfile()
		{
			Create("Anna");
			Click("normal");
		}

		static UserProfileManager Profiles { get { return UserProfileManager.GetInstance(); } }

		/// <summary>
		/// Reads the mode from the sprite name on the difficulty button; relax shows "easy".
		/// </summary>
		static string Difficulty() { return GameObject.Find("difficulty").GetComponent<Image>().sprite.name; }

		[Fact]
		public void A2_NamesAreFilteredEmptyAndTakenNamesRefusedAGoodOneSavedAndTheModeWindowOpens()
		{
			// Creating with nothing typed is refused with the wrong-name message.
			Click("create-button");
			Assert.Equal(TR._("ui.message.wrongprofilename"), Text("message-window/window/list"));
			Click("message-ok");
			// "An na!" is saved as "Anna": the space and the exclamation mark are dropped.
			Create("An na!");
			Assert.Equal("Anna", Profiles.GetCurrentProfile(false).name);
			// The profile file lies in a folder named by the name's hash inside the save
			// directory.
			Assert.True(File.Exists(UserProfileManager.GetSaveDirectory() + UserProfileManager.GetHash("Anna") + "/profile.dat"));
			Assert.NotNull(GameObject.Find("mode-select-window"));
			Click("normal");
			Click("profile");
			Click("new-profile");
			Create("Anna");
			Assert.Equal(TR._("ui.message.alreadyexistsprofile"), Text("message-window/window/list"));
			// The duplicate is refused and only one profile exists.
			Assert.Single(Profiles.profiles);
			// Enter held down refuses the name once, not every frame; OK runs the message's follow-up.
			EngineLoop.Run(1.5f);
			Input.PressKey(KeyCode.Return);
			EngineLoop.Frame();
			// Return is pressed in one frame and held in the next, but only one "assign" sound
			// plays.
			Input.HoldKey(KeyCode.Return);
			EngineLoop.Frame();
			Assert.Single(GameObject.Find("SoundManager").GetComponentsInChildren<AudioSource>(), s => s.isPlaying && s.clip?.name == "assign");
			var done = false;
			// The callback given to ShowDialog runs when OK is clicked.
			UIMessageWindow.instance.ShowDialog("", () => done = true);
			Click("message-ok");
			Assert.True(done);
		}

		// A slot is picked by a mouse click at its place (the window raycasts); deleting the current profile selects the first.
		[Fact]
		public void A3_AClickedSlotIsSelectedAndSavedAndDeletingAsksThenRemovesTheFolderAndSelectsTheFirstWithItsDifficulty()
		{
			FirstProfile();
			Click("profile");
			Click("new-profile");
			Create("Bob");
			Click("hard");
			Click("profile");
			// The first slot is Anna, even though Bob was created last and is current.
			Click("slot0");
			Click("select-profile");
			Assert.Equal("Player: Anna", Text("Canvas/menu/profile"));
			Assert.Equal("normal", Difficulty());
			// Dropping the instance makes the next read come from the saved data, which must name
			// Anna.
			UserProfileManager.instance = null;
			Assert.Equal("Anna", Profiles.GetCurrentProfile(false).name);

			Click("profile");
			Assert.True(GameObject.Find("remove-profile").GetComponent<Button>().interactable);
			Click("remove-profile");
			// Remove only asks at first, and both profiles are still there until the prompt is
			// confirmed.
			Assert.Equal(2, Profiles.profiles.Length);
			Click("prompt-ok");
			Assert.Equal(new[] { "Bob" }, Profiles.profiles.Select(p => p.name));
			Assert.False(Directory.Exists(UserProfileManager.GetSaveDirectory() + UserProfileManager.GetHash("Anna")));
			Assert.Equal("Player: Bob", Text("Canvas/menu/profile"));
			Assert.Equal("hard", Difficulty());
			// With one profile left, the remove button is disabled.
			Assert.False(GameObject.Find("remove-profile").GetComponent<Button>().interactable);
			Click("select-profile");
			Assert.Equal("Player: Bob", Text("Canvas/menu/profile"));
		}

		[Fact]
		public void A4_TheChosenModeIsSavedInTheProfileAndShownOnTheButton()
		{
			Create("Anna");
			Click("hard");
			Assert.Equal("hard", Difficulty());
			Click("difficulty");
			// Choosing relax shows "easy" on the button and, read back after dropping the
			// instance, is stored as RELAX.
			Click("relax");
			UserProfileManager.instance = null;
			Assert.Equal(eGameMode.RELAX, Profiles.GetCurrentProfile(false).GetGameMode());
			Assert.Equal("easy", Difficulty());
		}

		static float Mixer(string name)
		{
			// GetFloat fills value with the exposed parameter of that name in the music mixer's
			// AudioMixer.
			SoundManager.GetInstance().musicMixer.audioMixer.GetFloat(name, out var value);
			return value;
		}

		[Fact]
		public void A5_OptionsAreAppliedToTheMixerAndSavedAndDiscardPutsThemBack()
		{
			FirstProfile();
			Click("options");
			Program.Line("slide music 60");
			var test = Shown<AudioPoolable>().Single(s => s.GetSource().isPlaying && s.GetSource().clip.name == "test");
			// Worked example: the music slider at 60 sets both the test and the music volume to
			// -20 dB, and the test clip plays.
			Assert.Equal(-20f, Mixer("TestVolume"), 3);
			Assert.Equal(-20f, Mixer("MusicVolume"), 3);
			// The volume test's sound goes back to the pool when it ends: the toggle's click sound plays on it.
			EngineLoop.Run(2f);
			Click("tutorial");
			Assert.Equal("assign", test.GetSource().clip.name);
			Click("apply");
			// Dropping both storage and instance makes GetInstance reload the applied options from
			// disk.
			UserProfileManager.storage = null;
			UserProfileManager.instance = null;
			UserProfileManager.GetInstance();
			Assert.Equal(60f, OptionsManager.MusicVolume);
			// Tutorial reads false after the toggle was clicked and applied.
			Assert.False(OptionsManager.Tutorial);

			Click("options");
			Click("sound-on");
			Click("system-cursor");
			// The sound toggle mutes SFX to -80 dB at once, before Apply.
			Assert.Equal(-80f, Mixer("SFXVolume"));
			Click("discard");
			Assert.True(OptionsManager.SoundEnabled);
			Assert.False(OptionsManager.SystemCursor);
			// Discard restores the saved options: sound on, system cursor off and music at the
			// applied -20 dB.
			Assert.Equal(-20f, Mixer("MusicVolume"), 3);
		}

		[Fact]
		public void A6_PlayOpensTheComicsFirstThenTheMapCreditsTheTitlesAndExitQuitsAfterAsking()
		{
			FirstProfile();
			Click("exit");
			Click("prompt-cancel");
			Assert.False(EngineLoop.QuitRequested);
			Click("play");
			// The first Play opens the comic, and a second Play goes straight to the map.
			Assert.Equal("comics1", Application.loadedLevelName);
			Open("mainmenu");
			Click("play");
			Assert.Equal("map", Application.loadedLevelName);
			Open("mainmenu");
			Click("credits");
			Assert.Equal("Kids of Hellas", Text("titles").Split('\n')[0]);
			Program.Line("key Escape");
			// Escape in the credits returns to the main menu.
			Assert.Equal("mainmenu", Application.loadedLevelName);
			Click("exit");
			Click("prompt-ok");
			Assert.True(EngineLoop.QuitRequested);
		}

		// Setting the wallpaper needs Windows (registry, user32): here the chosen file is copied for it, then the
		// registry step fails and logs.
		[Fact]
		public void A7_AWallpaperIsHandedToWin32AfterAsking()
		{
			FirstProfile();
			Click("wallpapers");
			Click("wallpaper2");
			Assert.Equal(TR._("ui.wallpaper.prompt"), Text("prompt-window/window/list"));
			var before = Directory.GetFiles(Path.GetTempPath(), "*.jpg");
			Click("prompt-ok");
			// Confirming the prompt copies the chosen image as exactly one new jpg in the temp
			// folder, byte for byte the same as the source.
			var copy = Directory.GetFiles(Path.GetTempPath(), "*.jpg").Except(before).Single();
			Assert.Equal(File.ReadAllBytes(PathUtils.GetPath("wallpapers/2.jpg")), File.ReadAllBytes(copy));
			File.Delete(copy);
			// No extensionless file is left beside the copy.
			Assert.False(File.Exists(Path.ChangeExtension(copy, null)));
		}

		[Fact]
		public void A8_MoreGamesListsThePromotedGamesAndAClickOpensTheLink()
		{
			FirstProfile();
			// The more-games button is visible, with an alpha of 1.
			Assert.Equal(1f, GameObject.Find("more-games").GetComponent<CanvasGroup>().alpha);
			Click("more-games");
			Assert.Equal(new[] { "game1", "game2" }, GameObject.Find("more-games-window/window").GetComponentsInChildren<UIGameLinkButton>().Select(b => b.name));
			Click("game2");
			// Clicking the second entry opens only the second definition's link.
			Assert.Equal(new[] { PromoService.instance.gameDefinitions[1].link }, EngineLoop.OpenedUrls);
		}

		[Fact]
		public void A9_TextsAreTranslatedInTheLanguagesFontAndTemplatesFilled()
		{
			Assert.Equal("Play", Text("Canvas/menu/play"));
			// The menu text uses the font named "latin".
			Assert.Equal("latin", GameObject.Find("Canvas/menu/play/Text").GetComponent<Text>().font.name);
			// A missing key comes back unchanged.
			Assert.Equal("ui.no.such.key", TR._("ui.no.such.key"));
			// A language without a translations folder leaves the current one in place.
			Assert.Throws<DirectoryNotFoundException>(() => TranslationsDataBase.SelectLanguage("xx"));
			// The second call throws the same way, so the failed first call changed nothing, and
			// the current language still translates Play.
			Assert.Throws<DirectoryNotFoundException>(() => TranslationsDataBase.SelectLanguage("xx"));
			Assert.Equal("Play", TR._("ui.mainmenu.play"));
			// Only keys given in the dictionary are filled; {{n}} stays as written.
			Assert.Equal("Level 3 of {{n}}", "Level {{level}} of {{n}}"._(new Dictionary<string, string> { { "level", "3" } }));
		}

		[Fact]
		public void A10_SoundsArePooledByNameMusicLoopsAndSoundOffMutes()
		{
			var sound = SoundManager.GetInstance();
			Create("Anna");
			// Creating a profile plays "assign" from the pool of playing sounds.
			Assert.Contains(sound.playingSounds, s => s.GetSource().isPlaying && s.GetSource().clip.name == "assign");
			EngineLoop.Run(2f);
			// After 2 s the finished sound has left the playing list.
			Assert.Empty(sound.playingSounds);
			sound.PlayMusic("track_win");
			EngineLoop.Run(2f);
			Assert.Equal("track_win", sound.musicTrack.GetSource().clip.name);
			Assert.True(sound.musicTrack.GetSource().isPlaying);
			OptionsManager.SoundEnabled = false;
			Assert.Equal(-80f, Mixer("MusicVolume"));
			Assert.Equal(-80f, Mixer("SFXVolume"));
			OptionsManager.SoundEnabled = true;
			// Worked example: with sound back on, both buses return to -10 dB, their default
			// level; the music slider at 60 gave -20 dB in the A5 test.
			Assert.Equal(-10f, Mixer("MusicVolume"), 3);
			Assert.Equal(-10f, Mixer("SFXVolume"), 3);
		}
	}
}
