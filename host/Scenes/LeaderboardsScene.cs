using GartaLin.Components;
using UnityEngine;
using UnityEngine.UI;

namespace GartaLin.Host.Scenes
{
	// "leaderboards": UILeaderboardWindow with its header, columns of five names, times and scores, the time column
	// (hidden on the overall board), and the previous, next and map buttons.
	public static class LeaderboardsScene
	{
		public static void Build()
		{
			var canvas = SceneKit.Canvas();
			var root = SceneKit.Child(canvas, "leaderboard");
			var board = root.AddComponent<UILeaderboardWindow>();
			board.boardHeader = SceneKit.Child<Text>(root, "header");
			board.profileColumn = Column(root, "names");
			board.timeColumn = Column(root, "times");
			board.scoreColumn = Column(root, "scores");
			board.timeColumnFull = board.timeColumn[0].transform.parent.gameObject;
			SceneKit.Button(root, "previous", board.PreviousLevel, "ui.leaderboard.previous");
			SceneKit.Button(root, "next", board.NextLevel, "ui.leaderboard.next");
			SceneKit.Button(root, "map", board.Map, "ui.leaderboard.map");
		}

		public static Text[] Column(GameObject root, string name)
		{
			var column = SceneKit.Child(root, name);
			var texts = new Text[5];
			for (int i = 0; i < 5; i++)
				texts[i] = SceneKit.Child<Text>(column, (i + 1).ToString());
			return texts;
		}
	}
}
