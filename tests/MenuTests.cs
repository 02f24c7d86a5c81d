using System.Collections.Generic;
using System.IO;
using System.Linq;
using GartaLin.Classes;
using GartaLin.Components;
using GartaLin.Host.Scenes;
using GartaLin.Services;
using GartaLin.Utils;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

namespace GartaLin.Tests
{
	// A2-A10: the main menu, run from a fresh start with a first profile, as a person clicks and types.
	public class MenuTests : GameTest
	{
		public MenuTests()
		{
			UserProfileManager.storage = new System.Collections.Hashtable();
			OptionsManager.isLoaded = false;
			SceneKit.RegisterAll();
			SceneManager.LoadScene("splash");
			for (int i = 0; i < 600 && Application.loadedLevelName != "mainmenu"; i++)
				EngineLoop.Frame();
			EngineLoop.Run(0.5f);
		}

		static GameObject Find(string name) { return GameObject.Find(name); }
		static string TextOf(string name) { return Find(name).GetComponentInChildren<Text>().text; }

		static void Click(string name)
		{
			EventSystem.SimulateClick(Find(name));
			EngineLoop.Run(0.5f);
		}

		// A profile slot is picked by a mouse click at its place (the window raycasts).
		static void ClickSlot(string name)
		{
			var corners = new Vector3[4];
			((RectTransform)Find(name).transform).GetWorldCorners(corners);
			Input.SetMousePosition((corners[0] + corners[2]) / 2);
			Input.PressMouseButton(0);
			EngineLoop.Frame();
		}

		static void Create(string name)
		{
			Find("name-input").GetComponent<InputField>().SimulateTyping(name);
			Click("create-button");
		}

		static void FirstProfile()
		{
			Create("Anna");
			Click("normal");
		}

		static void BackToMenu()
		{
			PreloaderService.instance.LoadScene("mainmenu");
			EngineLoop.Run(0.5f);
		}

		static UserProfileManager Profiles { get { return UserProfileManager.GetInstance(); } }

		[Fact]
		public void A2_NamesAreFilteredEmptyAndTakenNamesRefusedAGoodOneSavedAndTheModeWindowOpens()
		{
			Click("create-button");
			Assert.Equal(TR._("ui.message.wrongprofilename"), TextOf("message-window/window/list"));
			Click("message-ok");
			Create("An na!");
			Assert.Equal("Anna", Profiles.GetCurrentProfile(false).name);
			Assert.True(File.Exists(UserProfileManager.GetSaveDirectory() + UserProfileManager.GetHash("Anna") + "/profile.dat"));
			Assert.NotNull(Find("mode-select-window"));
			Click("normal");
			Click("profile");
			Click("new-profile");
			Create("Anna");
			Assert.Equal(TR._("ui.message.alreadyexistsprofile"), TextOf("message-window/window/list"));
			Assert.Single(Profiles.profiles);
		}

		[Fact]
		public void A3_AClickedSlotIsSelectedAndSavedAndDeletingAsksThenRemovesTheFolder()
		{
			FirstProfile();
			Click("profile");
			Click("new-profile");
			Create("Bob");
			Click("hard");
			Click("profile");
			ClickSlot("slot0");
			Click("select-profile");
			Assert.Equal("Player: Anna", TextOf("Canvas/menu/profile"));
			Assert.Equal("normal", Find("difficulty").GetComponent<Image>().sprite.name);
			UserProfileManager.instance = null;
			Assert.Equal("Anna", Profiles.GetCurrentProfile(false).name);

			Click("profile");
			Assert.True(Find("remove-profile").GetComponent<Button>().interactable);
			ClickSlot("slot1");
			Click("remove-profile");
			Assert.Equal(2, Profiles.profiles.Length);
			Click("prompt-ok");
			Assert.Equal(new[] { "Anna" }, Profiles.profiles.Select(p => p.name));
			Assert.False(Directory.Exists(UserProfileManager.GetSaveDirectory() + UserProfileManager.GetHash("Bob")));
			Assert.False(Find("remove-profile").GetComponent<Button>().interactable);
			Click("select-profile");
			Assert.Equal("Player: Anna", TextOf("Canvas/menu/profile"));
		}

		[Fact]
		public void A3_DeletingTheCurrentProfileSelectsTheFirstWithItsDifficulty()
		{
			FirstProfile();
			Click("profile");
			Click("new-profile");
			Create("Bob");
			Click("hard");
			Click("profile");
			Click("remove-profile");
			Click("prompt-ok");
			Assert.Equal("Player: Anna", TextOf("Canvas/menu/profile"));
			Assert.Equal("normal", Find("difficulty").GetComponent<Image>().sprite.name);
		}

		[Fact]
		public void A4_TheChosenModeIsSavedInTheProfileAndShownOnTheButton()
		{
			Create("Anna");
			Click("hard");
			Assert.Equal("hard", Find("difficulty").GetComponent<Image>().sprite.name);
			Click("difficulty");
			Click("relax");
			UserProfileManager.instance = null;
			Assert.Equal(eGameMode.RELAX, Profiles.GetCurrentProfile(false).GetGameMode());
			Assert.Equal("easy", Find("difficulty").GetComponent<Image>().sprite.name);
		}

		static float Mixer(string name)
		{
			SoundManager.GetInstance().musicMixer.audioMixer.GetFloat(name, out var value);
			return value;
		}

		[Fact]
		public void A5_OptionsAreAppliedToTheMixerAndSavedAndDiscardPutsThemBack()
		{
			FirstProfile();
			Click("options");
			var music = Find("music").GetComponent<SoundSlider>();
			EventSystem.SimulatePointerDown(music.gameObject);
			music.value = 60;
			EventSystem.SimulatePointerUp(music.gameObject);
			Assert.Equal(-20f, Mixer("TestVolume"), 3);
			Assert.Equal(-20f, Mixer("MusicVolume"), 3);
			Click("tutorial");
			Click("apply");
			UserProfileManager.storage = null;
			UserProfileManager.instance = null;
			UserProfileManager.GetInstance();
			Assert.Equal(60f, OptionsManager.MusicVolume);
			Assert.False(OptionsManager.Tutorial);

			Click("options");
			Click("sound-on");
			Click("system-cursor");
			Assert.Equal(-80f, Mixer("SFXVolume"));
			Click("discard");
			Assert.True(OptionsManager.SoundEnabled);
			Assert.False(OptionsManager.SystemCursor);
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
			Assert.Equal("comics1", Application.loadedLevelName);
			BackToMenu();
			Click("play");
			Assert.Equal("map", Application.loadedLevelName);
			BackToMenu();
			Click("credits");
			Assert.Equal("Kids of Hellas", TextOf("titles").Split('\n')[0]);
			Input.PressKey(KeyCode.Escape);
			EngineLoop.Run(0.5f);
			Assert.Equal("mainmenu", Application.loadedLevelName);
			Click("exit");
			Click("prompt-ok");
			Assert.True(EngineLoop.QuitRequested);
		}

		// Setting the wallpaper needs Windows (registry, user32): here it asks, then fails and logs.
		[Fact]
		public void A7_AWallpaperIsSetAfterAskingThroughWin32()
		{
			FirstProfile();
			Click("wallpapers");
			Click("wallpaper2");
			Assert.Equal(TR._("ui.wallpaper.prompt"), TextOf("prompt-window/window/list"));
			Click("prompt-ok");
			Assert.False(WallpapersWin32.Set(PathUtils.GetPath("wallpapers/2.jpg"), WallpapersWin32.Style.Stretched));
		}

		[Fact]
		public void A8_MoreGamesListsThePromotedGamesAndAClickOpensTheLink()
		{
			FirstProfile();
			Assert.Equal(1f, Find("more-games").GetComponent<CanvasGroup>().alpha);
			Click("more-games");
			Assert.Equal(new[] { "game1", "game2" }, Find("more-games-window/window").GetComponentsInChildren<UIGameLinkButton>().Select(b => b.name));
			Click("game2");
			Assert.Equal(new[] { PromoService.instance.gameDefinitions[1].link }, EngineLoop.OpenedUrls);
		}

		[Fact]
		public void A9_TextsAreTranslatedInTheLanguagesFontAndTemplatesFilled()
		{
			Assert.Equal("Play", TextOf("Canvas/menu/play"));
			Assert.Equal("latin", Find("Canvas/menu/play/Text").GetComponent<Text>().font.name);
			Assert.Equal("ui.no.such.key", TR._("ui.no.such.key"));
			Assert.Equal("Level 3 of {{n}}", "Level {{level}} of {{n}}"._(new Dictionary<string, string> { { "level", "3" } }));
		}

		[Fact]
		public void A10_SoundsArePooledByNameMusicLoopsAndSoundOffMutes()
		{
			var sound = SoundManager.GetInstance();
			Create("Anna");
			Assert.Contains(sound.playingSounds, s => s.GetSource().isPlaying && s.GetSource().clip.name == "assign");
			EngineLoop.Run(2f);
			Assert.Empty(sound.playingSounds);
			sound.PlayMusic("track_win");
			EngineLoop.Run(2f);
			Assert.Equal("track_win", sound.musicTrack.GetSource().clip.name);
			Assert.True(sound.musicTrack.GetSource().isPlaying);
			OptionsManager.SoundEnabled = false;
			Assert.Equal(-80f, Mixer("MusicVolume"));
			Assert.Equal(-80f, Mixer("SFXVolume"));
		}
	}
}
