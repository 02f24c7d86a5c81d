// Stand-in for UnityEngine's RectTransformUtility (Unity engine is not available here).
namespace UnityEngine
{
	public class RectTransformUtility
	{
		// The screen point on the rect's plane (z of the rect), through the camera's orthographic mapping (no camera: screen space).
		public static bool ScreenPointToWorldPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector3 worldPoint)
		{
			float z = rect != null ? rect.position.z : 0f;
			var p = cam != null ? cam.ScreenToWorldPoint(new Vector3(screenPoint.x, screenPoint.y, 0f)) : (Vector3)screenPoint;
			worldPoint = new Vector3(p.x, p.y, z);
			return true;
		}
	}
}
