// Stand-in for UnityEngine.UI's ScrollRect: keeps its normalized scroll positions (Unity engine is not available here).
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	public class ScrollRect : UIBehaviour
	{
		Vector2 m_Position = new Vector2(0f, 1f);
		public RectTransform content { get; set; }
		public Vector2 normalizedPosition { get { return m_Position; } set { m_Position = value; } }
		public float horizontalNormalizedPosition { get { return m_Position.x; } set { m_Position.x = value; } }
		public float verticalNormalizedPosition { get { return m_Position.y; } set { m_Position.y = value; } }
	}
}
