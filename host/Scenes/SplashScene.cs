using UnityEngine;
using UnityEngine.UI;

namespace GartaLin.Host.Scenes
{
	// "splash": SplashPlayer shows StreamingAssets/splash/*.png on the "splash" Image, tints the main camera, then loads "init".
	public static class SplashScene
	{
		public static void Build()
		{
			var camera = SceneKit.Root("Main Camera");
			camera.tag = "MainCamera";
			camera.AddComponent<Camera>();

			var canvas = SceneKit.Root("Canvas");
			canvas.AddComponent<Canvas>();
			SceneKit.Child<Image>(canvas, "splash");

			var player = SceneKit.Root("SplashPlayer");
			player.AddComponent<SplashPlayer>();
		}
	}
}
