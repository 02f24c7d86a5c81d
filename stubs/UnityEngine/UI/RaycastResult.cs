// Stand-in for UnityEngine.EventSystems' RaycastResult (Unity engine is not available here).
namespace UnityEngine.EventSystems
{
	public struct RaycastResult
	{
		public GameObject gameObject { get; set; }
		public int index;
		public int depth;
		public int sortingOrder;
		public Vector3 worldPosition;
		public Vector2 screenPosition;
		public override string ToString() { return "Name: " + (gameObject != null ? gameObject.name : "null") + " index: " + index; }
	}
}
