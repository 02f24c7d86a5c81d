using UnityEngine;
using UnityEngine.UI;

namespace GartaLin.Host.Scenes
{
	// "splash": SplashPlayer shows StreamingAssets/splash/*.png on the "splash" Image, tints the main camera, then loads "init".
	public static class SplashScene
	{
		public static void Build()
		{
			SceneKit.MainCamera(eventSystem: false);
			var canvas = SceneKit.Canvas();
			SceneKit.Child<Image>(canvas, "splash");

			new GameObject("SplashPlayer").AddComponent<SplashPlayer>();
		}
	}
}
