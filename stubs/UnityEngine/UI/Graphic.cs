// Stand-in for UnityEngine.UI's Graphic and MaskableGraphic (Unity engine is not available here).
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	[RequireComponent(typeof(RectTransform))]
	public abstract class Graphic : UIBehaviour
	{
		static Material defaultMat;
		protected Material m_Material;
		Color m_Color = Color.white;
		bool m_RaycastTarget = true;

		public static Material defaultGraphicMaterial
		{
			get { if (defaultMat == null) defaultMat = new Material(Shader.Find("UI/Default")) { name = "Default UI Material" }; return defaultMat; }
		}

		public virtual Material defaultMaterial { get { return defaultGraphicMaterial; } }
		public virtual Material material
		{
			get { return m_Material != null ? m_Material : defaultMaterial; }
			set { m_Material = value; }
		}
		/// <summary>
		/// Setting the color only stores it; Unity's Graphic also marks its vertices dirty.
		/// </summary>
		public virtual Color color { get { return m_Color; } set { m_Color = value; } }
		public virtual bool raycastTarget { get { return m_RaycastTarget; } set { m_RaycastTarget = value; } }
		public RectTransform rectTransform { get { return transform as RectTransform; } }
		public Canvas canvas { get { return GetComponentInParent<Canvas>(); } }

		// Nothing is drawn.
		public virtual void CrossFadeAlpha(float alpha, float duration, bool ignoreTimeScale) { }
	}

	public abstract class MaskableGraphic : Graphic { }
}
