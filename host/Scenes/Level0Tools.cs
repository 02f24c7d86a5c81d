using GartaLin.Services;
using UnityEngine;
using UnityEngine.UI;

namespace GartaLin.Host.Scenes
{
	// level0's developer tools and analytics under the kernel: DebugService (its status text in the HUD, the guide
	// editor's panel with the rectangle it copies), the autoplay BotService, and ServiceAnalytics (sends the game's
	// SendAnalyticsEvent messages on). Their order in the kernel does not matter: they only subscribe in Setup.
	public static class Level0Tools
	{
		public static void Build()
		{
			var kernel = GameObject.Find("Kernel");
			var canvas = GameObject.Find("Canvas");
			var debug = SceneKit.Child<DebugService>(kernel, "DebugService");
			debug.statusText = SceneKit.Child<Text>(canvas, "debug-status");
			debug.guideEditor = SceneKit.Rect(canvas, "guide-editor");
			debug.guideRect = SceneKit.Child<Image>(debug.guideEditor, "guide-rect").gameObject;
			debug.guideRect.SetActive(false);
			debug.guideEditor.SetActive(false);
			SceneKit.Child<BotService>(kernel, "BotService");
			SceneKit.Child<ServiceAnalytics>(kernel, "ServiceAnalytics");
		}
	}
}
