// Stand-in for UnityEngine.EventSystems' BaseEventData and PointerEventData (Unity engine is not available here).
namespace UnityEngine.EventSystems
{
	public class BaseEventData
	{
		/// <summary>
		/// The event system argument is ignored, whereas Unity's BaseEventData keeps it.
		/// </summary>
		public BaseEventData(EventSystem eventSystem) { }
	}

	public class PointerEventData : BaseEventData
	{
		public enum InputButton { Left = 0 }

		public PointerEventData(EventSystem eventSystem) : base(eventSystem) { }

		public Vector2 position { get; set; }
		public Vector2 pressPosition { get; set; }
		public InputButton button { get; set; }
		public int pointerId { get; set; }
		public int clickCount { get; set; }
		public bool eligibleForClick { get; set; }
		public GameObject pointerEnter { get; set; }
		public GameObject pointerPress { get; set; }
	}
}
