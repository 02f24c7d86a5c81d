// Stand-in for UnityEngine.UI's CanvasScaler: keeps its settings (Unity engine is not available here).
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	public class CanvasScaler : UIBehaviour
	{
		public enum ScaleMode { ScaleWithScreenSize = 1 }
		public enum ScreenMatchMode { MatchWidthOrHeight }

		public ScaleMode uiScaleMode { get; set; }
		public ScreenMatchMode screenMatchMode { get; set; }
		public Vector2 referenceResolution { get; set; } = new Vector2(800f, 600f);
		public float matchWidthOrHeight { get; set; }
	}
}
