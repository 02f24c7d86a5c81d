// Stand-in for UnityEngine.UI's Text (Unity engine is not available here).
namespace UnityEngine.UI
{
	public class Text : MaskableGraphic
	{
		protected string m_Text = string.Empty;
		public virtual string text { get { return m_Text; } set { m_Text = value ?? string.Empty; } }
		public Font font { get; set; }
		public FontStyle fontStyle { get; set; }
	}
}
