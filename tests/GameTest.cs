using System;
using System.IO;
using GartaLin.Classes;
using UnityEngine;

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
			TranslationsDataBase.lang = null;
		}

		public void Dispose()
		{
			EngineLoop.Reset();
			Directory.Delete(saveHome, true);
		}
	}
}
