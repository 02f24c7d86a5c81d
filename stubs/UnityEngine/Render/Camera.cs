// Stand-in for UnityEngine's Camera: a plain orthographic mapping between screen, viewport and world; nothing is drawn (Unity engine is not available here).
using System.Linq;

namespace UnityEngine
{
	public class Camera : Behaviour
	{
		public float orthographicSize { get; set; } = 5f;
		public Color backgroundColor { get; set; } = new Color(0.19215687f, 0.3019608f, 0.4745098f, 0f);

		// The first enabled camera on an active object tagged "MainCamera", else the first enabled camera.
		public static Camera main
		{
			get
			{
				var all = FindObjectsOfType<Camera>().Where(c => c.enabled).ToArray();
				return all.FirstOrDefault(c => c.CompareTag("MainCamera")) ?? all.FirstOrDefault();
			}
		}

		float UnitsPerPixel { get { return Screen.height > 0 ? orthographicSize * 2f / Screen.height : 0f; } }

		public Vector3 ScreenToWorldPoint(Vector3 p)
		{
			var c = transform.position;
			float u = UnitsPerPixel;
			return new Vector3(c.x + (p.x - Screen.width * 0.5f) * u, c.y + (p.y - Screen.height * 0.5f) * u, c.z + p.z);
		}

		public Vector3 WorldToScreenPoint(Vector3 p)
		{
			var c = transform.position;
			float u = UnitsPerPixel;
			if (u == 0f) return new Vector3(0f, 0f, p.z - c.z);
			return new Vector3((p.x - c.x) / u + Screen.width * 0.5f, (p.y - c.y) / u + Screen.height * 0.5f, p.z - c.z);
		}

		public Vector3 ScreenToViewportPoint(Vector3 p) { return new Vector3(Div(p.x, Screen.width), Div(p.y, Screen.height), p.z); }
		public Vector3 WorldToViewportPoint(Vector3 p) { return ScreenToViewportPoint(WorldToScreenPoint(p)); }

		static float Div(float a, float b) { return b == 0f ? 0f : a / b; }
	}
}
