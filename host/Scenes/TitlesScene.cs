using GartaLin.Classes;
using UnityEngine.UI;

namespace GartaLin.Host.Scenes
{
	// "titles", the credits that the main menu opens: TitlesController on the text it fills.
	public static class TitlesScene
	{
		public static void Build()
		{
			var canvas = SceneKit.Canvas();
			SceneKit.Child<Text>(canvas, "titles").gameObject.AddComponent<TitlesController>();
		}
	}
}
