// Stand-in for UnityEngine.EventSystems' BaseEventData and PointerEventData (Unity engine is not available here).
using System.Collections.Generic;

namespace UnityEngine.EventSystems
{
	public class BaseEventData
	{
		readonly EventSystem eventSystem;
		public BaseEventData(EventSystem eventSystem) { this.eventSystem = eventSystem; }
		public bool used { get; private set; }
		public void Use() { used = true; }
		public void Reset() { used = false; }
		public GameObject selectedObject
		{
			get { return eventSystem != null ? eventSystem.currentSelectedGameObject : null; }
			set { if (eventSystem != null) eventSystem.SetSelectedGameObject(value, this); }
		}
	}

	public class PointerEventData : BaseEventData
	{
		public enum InputButton { Left = 0, Right = 1, Middle = 2 }

		public PointerEventData(EventSystem eventSystem) : base(eventSystem) { }

		public Vector2 position { get; set; }
		public Vector2 delta { get; set; }
		public Vector2 pressPosition { get; set; }
		public InputButton button { get; set; }
		public int pointerId { get; set; }
		public int clickCount { get; set; }
		public bool eligibleForClick { get; set; }
		public GameObject pointerEnter { get; set; }
		public GameObject pointerPress { get; set; }
		public RaycastResult pointerCurrentRaycast { get; set; }
		public List<GameObject> hovered = new List<GameObject>();
	}
}
