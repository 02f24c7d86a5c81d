// Stand-in for UnityEngine.UI's ScrollRect: keeps its horizontal scroll position (Unity engine is not available here).
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	public class ScrollRect : UIBehaviour
	{
		public RectTransform content { get; set; }
		public float horizontalNormalizedPosition { get; set; }
	}
}
