using System;
using System.IO;
using GartaLin.Classes;
using GartaLin.Host.Scenes;
using GartaLin.Services;
using uFrame.Kernel;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;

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
			saveHome = Path.Combine(Path.GetTempPath(), "gartalin-test-" + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(saveHome);
			Environment.SetEnvironmentVariable("XDG_DATA_HOME", saveHome);
			EngineLoop.Reset();
			ConfigDatabase.instance = null;
			UserProfileManager.instance = null;
			UserProfileManager.storage = new System.Collections.Hashtable();
			OptionsManager.isLoaded = false;
			TranslationsDataBase.lang = null;
		}

		// A profile "Anna" playing in that mode, the start through init, then the level opened as the map opens it (briefing shown).
		protected static void OpenLevel(eGameMode mode = eGameMode.UNKNOWN, int level = 0)
		{
			SceneKit.RegisterAll();
			var profiles = UserProfileManager.GetInstance();
			profiles.CreateProfile("Anna");
			profiles.SelectProfile(profiles.GetProfile("anna"));
			profiles.GetCurrentProfile().storage["gamemode"] = (int)mode;
			SceneManager.LoadScene("init");
			for (int i = 0; i < 100 && Application.loadedLevelName != "mainmenu"; i++)
				EngineLoop.Frame();
			PreloaderService.instance.LoadScene("level" + level);
			EngineLoop.Run(1f);
		}

		// Then the briefing and the spell tutorial closed and the start panel clicked: the level runs. Its opening
		// dialogue is clicked through unless asked to stay; the Tutorial option is off unless asked for.
		protected static void StartLevel(eGameMode mode = eGameMode.UNKNOWN, int level = 0, bool tutorial = false, bool dialogue = false)
		{
			OpenLevel(mode, level);
			foreach (var name in new[] { "briefing-start", "spell-tutorial-close" })
			{
				EventSystem.SimulateClick(GameObject.Find(name));
				EngineLoop.Run(0.5f);
			}
			OptionsManager.Tutorial = tutorial;
			Input.PressMouseButton(0);
			EngineLoop.Run(0.5f);
			if (!dialogue)
				CloseDialogue();
		}

		// The dialogue window (low in the middle) clicked until its last line is gone, then the pointer moved away.
		protected static void CloseDialogue()
		{
			for (int i = 0; i < 5 && GameObject.Find("dialogues-panel") != null; i++)
			{
				Input.SetMousePosition(new Vector3(Screen.width / 2f, Screen.height / 2f - 300f));
				Input.PressMouseButton(0);
				EngineLoop.Run(0.2f);
			}
			Input.SetMousePosition(Vector3.zero);
			EngineLoop.Frame();
		}

		protected static T Kernel<T>() where T : class { return uFrameKernel.Container.Resolve<T>(); }

		// A map object of the running level by name.
		protected static T Map<T>(string name) where T : Component { return GameObject.Find("root/" + name).GetComponent<T>(); }

		public void Dispose()
		{
			EngineLoop.Reset();
			Directory.Delete(saveHome, true);
		}
	}
}
