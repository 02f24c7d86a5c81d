// Stand-in for UnityEngine.UI's layout components (LayoutElement, ContentSizeFitter, layout groups, AspectRatioFitter): they keep their settings, nothing is laid out (Unity engine is not available here).
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	public class LayoutElement : UIBehaviour
	{
		public virtual float preferredWidth { get; set; } = -1f;
	}

	public class ContentSizeFitter : UIBehaviour { }

	public abstract class LayoutGroup : UIBehaviour { }

	public abstract class HorizontalOrVerticalLayoutGroup : LayoutGroup { }

	public class VerticalLayoutGroup : HorizontalOrVerticalLayoutGroup { }

	public class AspectRatioFitter : UIBehaviour
	{
		public float aspectRatio { get; set; } = 1f;
	}
}
