// Stand-in for UnityEngine's Application (Unity engine is not available here).
using System;
using System.IO;

namespace UnityEngine
{
	public class Application
	{
		static string Dir { get { return Path.GetDirectoryName(typeof(Application).Assembly.Location); } }

		public static string loadedLevelName { get; internal set; } = "";
		public static void LoadLevel(string name) { SceneManagement.SceneManager.LoadScene(name); }

		public static string streamingAssetsPath
		{
			get
			{
				var p = Path.Combine(Dir, "StreamingAssets");
				var b = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "StreamingAssets");
				return Directory.Exists(p) || !Directory.Exists(b) ? p : b;
			}
		}
		public static string persistentDataPath
		{
			get { return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "GartaLin"); }
		}

		public static bool isEditor { get { return EngineLoop.InEditor; } }
		public static bool isPlaying { get { return true; } }

		public static void OpenURL(string url)
		{
			// Unlike Unity, this only records and prints the link.
			EngineLoop.openedUrls.Add(url);
			Console.WriteLine("OpenURL: " + url);
		}

		/// <summary>
		/// Unlike Unity, this sets a flag instead of closing the player.
		/// </summary>
		public static void Quit() { EngineLoop.QuitRequested = true; }
	}
}
