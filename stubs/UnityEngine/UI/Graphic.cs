// Stand-in for UnityEngine.UI's Graphic and MaskableGraphic, with the CanvasRenderer alpha they cross-fade (Unity engine is not available here).
using UnityEngine.EventSystems;

namespace UnityEngine
{
	// Not a component here: a view of the alpha that Graphic.CrossFadeAlpha sets.
	public class CanvasRenderer
	{
		readonly UI.Graphic graphic;
		internal CanvasRenderer(UI.Graphic graphic) { this.graphic = graphic; }
		public float GetAlpha() { return graphic.rendererAlpha; }
		public void SetAlpha(float alpha) { graphic.rendererAlpha = alpha; }
	}
}

namespace UnityEngine.UI
{
	[RequireComponent(typeof(RectTransform))]
	public abstract class Graphic : UIBehaviour
	{
		static Material defaultMat;
		protected Material m_Material;
		Color m_Color = Color.white;
		bool m_RaycastTarget = true;
		[System.NonSerialized] internal float rendererAlpha = 1f;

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
		public virtual Color color { get { return m_Color; } set { m_Color = value; } }
		public virtual bool raycastTarget { get { return m_RaycastTarget; } set { m_RaycastTarget = value; } }
		public RectTransform rectTransform { get { return transform as RectTransform; } }
		public Canvas canvas { get { return GetComponentInParent<Canvas>(); } }
		public CanvasRenderer canvasRenderer { get { return new CanvasRenderer(this); } }

		// Nothing is drawn: the target alpha is set at once.
		public virtual void CrossFadeAlpha(float alpha, float duration, bool ignoreTimeScale) { rendererAlpha = alpha; }
	}

	public abstract class MaskableGraphic : Graphic
	{
		public bool maskable { get; set; } = true;
	}
}
