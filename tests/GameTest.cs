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
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace GartaLin.Tests
{
	// Each test starts from an empty engine, fresh game singletons and its own save folder
	// (Mono puts LocalApplicationData under XDG_DATA_HOME), never the real one.
	public abstract class GameTest : IDisposable
	{
		protected readonly string saveHome;

		protected GameTest()
		{
			// A new folder per test; pointing XDG_DATA_HOME at it keeps saves away from the real
			// profile. Dispose deletes it.
			saveHome = Path.Combine(Path.GetTempPath(), "gartalin-test-" + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(saveHome);
			Environment.SetEnvironmentVariable("XDG_DATA_HOME", saveHome);
			// Every singleton and static flag a test can change is reset here. Otherwise the
			// previous test's profiles, options or language would carry over, which is also why
			// parallel runs are off.
			EngineLoop.Reset();
			ConfigDatabase.instance = null;
			UserProfileManager.instance = null;
			UserProfileManager.storage = new System.Collections.Hashtable();
			OptionsManager.isLoaded = false;
			TranslationsDataBase.lang = null;
			DebugService.ignorepath = false;
		}

		// The game started at that scene as the host starts it (at "splash"), up to the main menu.
		protected static void StartGame(string scene = "splash")
		{
			SceneKit.RegisterAll();
			SceneManager.LoadScene(scene);
			// At most 600 frames are spent waiting for the main menu. Then half a second more lets
			// it settle. No failure is raised here if it never loads.
			for (int i = 0; i < 600 && Application.loadedLevelName != "mainmenu"; i++)
				EngineLoop.Frame();
			EngineLoop.Run(0.5f);
		}

		// A profile "Anna" playing in that mode, the start through init up to the main menu.
		protected static UserProfile Begin(eGameMode mode = eGameMode.UNKNOWN)
		{
			var profiles = UserProfileManager.GetInstance();
			profiles.CreateProfile("Anna");
			// Created as "Anna" but looked up as "anna".
			profiles.SelectProfile(profiles.GetProfile("anna"));
			// The mode is set on the profile before the game starts from init.
			Profile.SetGameMode(mode);
			StartGame("init");
			return Profile;
		}

		// A scene opened as the game opens it (a level with its briefing shown).
		protected static void Open(string scene)
		{
			PreloaderService.instance.LoadScene(scene);
			EngineLoop.Run(0.3f);
		}

		// Then the briefing and the spell tutorial (when shown) closed and the start panel clicked: the level runs. Its
		// opening dialogue is clicked through unless asked to stay; the Tutorial option is off unless asked for.
		protected static void StartOpenedLevel(bool tutorial = false, bool dialogue = false)
		{
			Click("briefing-start");
			if (Active("spell-tutorial-close")) Click("spell-tutorial-close");
			// Set after the briefing and before the start click, so the level starts with this
			// value.
			OptionsManager.Tutorial = tutorial;
			Click("ui-start-panel");
			if (!dialogue)
				CloseDialogue();
		}

		protected static void StartLevel(eGameMode mode = eGameMode.UNKNOWN, int level = 0, bool tutorial = false, bool dialogue = false)
		{
			Begin(mode);
			Open("level" + level);
			StartOpenedLevel(tutorial, dialogue);
		}

		// The win sequence shows the unlocked achievements one by one before the win panel.
		protected static void RunToWinPanel()
		{
			// This gives at most 40 seconds of game time, closing each achievement window that
			// appears. The final 20 seconds let the win panel finish showing.
			for (int i = 0; i < 40 && !Active("ui-win-panel"); i++)
			{
				if (Active("ui-achievements")) Click("achievements-close");
				EngineLoop.Run(1f);
			}
			EngineLoop.Run(20f);
		}

		// The dialogue window (low in the middle) clicked until its last line is gone, then the pointer moved away.
		protected static void CloseDialogue()
		{
			// Each press runs 0.2 s. Five presses are the most a dialogue gets, at a point 300 px
			// below the centre.
			for (int i = 0; i < 5 && GameObject.Find("dialogues-panel") != null; i++)
				Press(new Vector3(Screen.width / 2f, Screen.height / 2f - 300f));
			Input.SetMousePosition(Vector3.zero);
			EngineLoop.Frame();
		}

		// A mouse click at that place on the screen.
		protected static void Press(Vector3 screen)
		{
			Input.SetMousePosition(screen);
			Input.PressMouseButton(0);
			EngineLoop.Run(0.2f);
		}

		// A person's click on the active object of that name or path end, as typed into the host.
		protected static void Click(string name) { Program.Line("click " + name); }

		// What the game printed while doing that.
		protected static string Printed(Action act)
		{
			var output = new StringWriter();
			var stdout = Console.Out;
			Console.SetOut(output);
			act();
			Console.SetOut(stdout);
			return output.ToString();
		}

		protected static void RunUntil(Func<bool> done, float seconds = 30f)
		{
			// Polled in 0.25 s steps, so the default 30 s allows up to 120 checks before the final
			// assert.
			for (float t = 0; t < seconds && !done(); t += 0.25f)
				EngineLoop.Run(0.25f);
			Assert.True(done());
		}

		protected static bool Active(string name)
		{
			var go = GameObject.Find(name);
			// A panel faded out through its CanvasGroup (alpha 0) counts as hidden, even while
			// active.
			return go != null && go.activeInHierarchy && (go.GetComponent<CanvasGroup>() == null || go.GetComponent<CanvasGroup>().alpha > 0);
		}

		/// <summary>
		/// Reads the first Text under the object. A wrong path throws rather than returning null.
		/// </summary>
		protected static string Text(string path) { return GameObject.Find(path).GetComponentInChildren<Text>().text; }

		protected static T Kernel<T>() where T : class { return uFrameKernel.Container.Resolve<T>(); }

		protected static void Publish(object message) { uFrameKernel.EventAggregator.Publish(message); }

		protected static void Subscribe<T>(Action<T> handle) { uFrameKernel.EventAggregator.GetEvent<T>().Subscribe(handle); }

		protected static UserProfile Profile { get { return UserProfileManager.GetInstance().GetCurrentProfile(); } }

		protected static int Count(Resource.eType type) { return Kernel<ResourceManager>().GetCount(type); }

		protected static void Give(Resource.eType type, int count) { Publish(new PushResourcesCmd { resources = new[] { new Resource(type, count) } }); }

		// A map object of the running level by name.
		protected static T Map<T>(string name) where T : Component { return GameObject.Find("root/" + name).GetComponent<T>(); }

		// The objects of that type that are on screen.
		protected static T[] Shown<T>() where T : Component { return UnityEngine.Object.FindObjectsOfType<T>().Where(x => x.gameObject.activeInHierarchy).ToArray(); }

		/// <summary>
		/// Only x and y are compared; z is ignored.
		/// </summary>
		protected static bool Near(Component c, GameObject place) { return Vector2.Distance(c.transform.position, place.transform.position) < 0.1f; }

		public void Dispose()
		{
			// The engine is reset before the save folder is removed recursively.
			EngineLoop.Reset();
			Directory.Delete(saveHome, true);
		}
	}
}
