using UnityEngine;
using UnityEngine.UI;

namespace GartaLin.Host.Scenes
{
	// "splash": SplashPlayer shows StreamingAssets/splash/*.png on the "splash" Image, tints the main camera, then loads "init".
	public static class SplashScene
	{
		public static void Build()
		{
			var camera = new GameObject("Main Camera");
			camera.tag = "MainCamera";
			camera.AddComponent<Camera>();

			var canvas = new GameObject("Canvas");
			canvas.AddComponent<Canvas>();
			SceneKit.Child<Image>(canvas, "splash");

			var player = new GameObject("SplashPlayer");
			player.AddComponent<SplashPlayer>();
		}
	}
}
