using System.IO;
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
			// A fresh save folder opens the create window on the main menu.
			Assert.True(Active("profile-create-window"));

			Program.Line("type Anna");
			Click("create-button");
			Assert.Contains("Anna", Text("Canvas/menu/profile"));

			// Resetting the engine and the profile singleton makes the restart read the saved
			// profile.
			EngineLoop.Reset();
			UserProfileManager.instance = null;
			StartGame();
			Assert.Contains("Anna", Text("Canvas/menu/profile"));
			Assert.Null(GameObject.Find("profile-create-window"));
		}

		// A config table not loaded has no sections, is found once loaded and loses on a reload what its file no longer holds.
		[Fact]
		public void AConfigTableIsFoundOnceLoadedAndAReloadDropsWhatItsFileNoLongerHolds()
		{
			var config = ConfigDatabase.GetProjectInstance();
			var file = PathUtils.GetPath("config/extra.ini");
			Assert.False(config.HaveSection("extra", "global"));
			// A table that was never loaded has no sections.
			Assert.Null(config.GetSection("extra"));
			try
			{
				File.WriteAllText(file, "[global]\nkey = 1\n");
				config.Load(file);
				Assert.Equal(1, config.GetSection("extra").GetInt("key", 0));
				File.WriteAllText(file, "[global]\n");
				// A reload reads the loaded files again; the removed key falls back to the default
				// 0.
				config.ReloadDatabase(null);
				Assert.Equal(0, config.GetSection("extra").GetInt("key", 0));
			}
			finally
			{
				// Removed even after a failure, so other tests never see the extra table.
				File.Delete(file);
			}
		}
	}
}
