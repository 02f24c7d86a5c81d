// Stand-in for UnityEngine's Canvas and CanvasGroup: they keep their settings (Unity engine is not available here).
namespace UnityEngine
{
	public enum RenderMode { ScreenSpaceOverlay = 0 }

	[RequireComponent(typeof(RectTransform))]
	public class Canvas : Behaviour
	{
		public RenderMode renderMode { get; set; }
		public Camera worldCamera { get; set; }
		public int sortingOrder { get; set; }
		public bool isRootCanvas { get { var p = transform.parent; return p == null || p.GetComponentInParent<Canvas>() == null; } }
		public static void ForceUpdateCanvases() { }

		// As in Unity, a root screen-space-overlay canvas covers the screen: centred on it, screen-sized, so world = screen pixels below it.
		void FitScreen()
		{
			var rt = transform as RectTransform;
			if (rt == null || renderMode != RenderMode.ScreenSpaceOverlay || !isRootCanvas) return;
			rt.position = new Vector3(Screen.width * 0.5f, Screen.height * 0.5f, 0f);
			rt.sizeDelta = new Vector2(Screen.width, Screen.height);
		}

		void OnEnable() { FitScreen(); }
		void LateUpdate() { FitScreen(); }
	}

	public class CanvasGroup : Behaviour
	{
		float m_Alpha = 1f;
		public float alpha { get { return m_Alpha; } set { m_Alpha = Mathf.Clamp01(value); } }
		public bool interactable { get; set; } = true;
		public bool blocksRaycasts { get; set; } = true;
		public bool ignoreParentGroups { get; set; }
	}
}
