using GartaLin.Classes;
using GartaLin.Host;
using UnityEngine;
using Xunit;

namespace GartaLin.Tests
{
	// A1: splash -> init -> mainmenu, as the host starts the game.
	public class StartTests : GameTest
	{
		[Fact]
		public void FreshSaveFolderOpensTheCreateWindowAndACreatedProfileIsShownAfterARestart()
		{
			StartGame();
			Assert.Equal("mainmenu", Application.loadedLevelName);
			Assert.NotNull(GameObject.Find("PreloaderService"));
			Assert.True(Active("profile-create-window"));

			Program.Line("type Anna");
			Click("create-button");
			Assert.Contains("Anna", Text("Canvas/menu/profile"));

			EngineLoop.Reset();
			UserProfileManager.instance = null;
			StartGame();
			Assert.Contains("Anna", Text("Canvas/menu/profile"));
			Assert.Null(GameObject.Find("profile-create-window"));
		}
	}
}
