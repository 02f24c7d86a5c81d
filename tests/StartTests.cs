using System.Linq;
using GartaLin.Classes;
using GartaLin.Host.Scenes;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

namespace GartaLin.Tests
{
	// A1: splash -> init -> mainmenu, as the host starts the game.
	public class StartTests : GameTest
	{
		static void StartGame()
		{
			SceneKit.RegisterAll();
			SceneManager.LoadScene("splash");
			for (int i = 0; i < 600 && Application.loadedLevelName != "mainmenu"; i++)
				EngineLoop.Frame();
			EngineLoop.Run(0.5f);
		}

		static string ProfileText()
		{
			return GameObject.Find("Canvas/menu/profile").GetComponentInChildren<Text>().text;
		}

		[Fact]
		public void FreshSaveFolderOpensTheCreateWindowAndACreatedProfileIsShownAfterARestart()
		{
			StartGame();
			Assert.Equal("mainmenu", Application.loadedLevelName);
			Assert.NotNull(GameObject.Find("PreloaderService"));
			var create = GameObject.Find("profile-create-window");
			Assert.True(create != null && create.activeInHierarchy);

			GameObject.Find("name-input").GetComponent<InputField>().SimulateTyping("Anna");
			EventSystem.SimulateClick(GameObject.Find("create-button"));
			EngineLoop.Run(0.5f);
			Assert.Contains("Anna", ProfileText());

			EngineLoop.Reset();
			UserProfileManager.instance = null;
			StartGame();
			Assert.Contains("Anna", ProfileText());
			Assert.Null(GameObject.Find("profile-create-window"));
		}
	}
}
