// Stand-in for UnityEngine's Sprite (Unity engine is not available here).
namespace UnityEngine
{
	public enum SpriteMeshType { Tight = 1 }

	public sealed class Sprite : Object
	{
		Texture2D m_Texture;
		Rect m_Rect;
		Vector2 m_Pivot;   // in pixels from the rect's bottom-left corner
		float m_PixelsPerUnit = 100f;

		// A blank sprite (a missing asset): 100 x 100 clear pixels, pivot in the centre.
		Sprite()
		{
			m_Texture = new Texture2D(100, 100);
			m_Rect = new Rect(0, 0, 100, 100);
			m_Pivot = new Vector2(50, 50);
		}

		public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) { return Create(texture, rect, pivot, 100f, 0, SpriteMeshType.Tight, Vector4.zero); }
		/// <summary>
		/// Ignores extrude, meshType and border, which Unity uses.
		/// </summary>
		public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit, uint extrude, SpriteMeshType meshType, Vector4 border)
		{
			if (texture == null) return null;
			return new Sprite
			{
				m_Texture = texture,
				m_Rect = rect,
				m_Pivot = new Vector2(pivot.x * rect.width, pivot.y * rect.height),
				m_PixelsPerUnit = pixelsPerUnit,
				name = texture.name
			};
		}

		public Texture2D texture { get { return m_Texture; } }
		public Rect textureRect { get { return m_Rect; } }
		public Vector2 pivot { get { return m_Pivot; } }

		// Local bounds in world units around the pivot.
		public Bounds bounds
		{
			get
			{
				var size = new Vector3(m_Rect.width / m_PixelsPerUnit, m_Rect.height / m_PixelsPerUnit, 0f);
				var center = new Vector3((m_Rect.width * 0.5f - m_Pivot.x) / m_PixelsPerUnit, (m_Rect.height * 0.5f - m_Pivot.y) / m_PixelsPerUnit, 0f);
				return new Bounds(center, size);
			}
		}
	}
}
