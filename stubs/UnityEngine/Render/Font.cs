// Stand-in for UnityEngine's Font, FontStyle and TextMesh (Unity engine is not available here).
namespace UnityEngine
{
	/// <summary>
	/// No BoldAndItalic, which Unity's FontStyle has.
	/// </summary>
	public enum FontStyle { Normal = 0, Bold = 1, Italic = 2 }

	public sealed class Font : Object
	{
		public Font(string name) { this.name = name; }
	}

	public sealed class TextMesh : Component
	{
		public string text { get; set; } = "";
	}
}
