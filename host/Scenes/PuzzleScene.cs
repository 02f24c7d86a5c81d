using GartaLin.Classes;
using uFrame.Kernel;
using UnityEngine;

namespace GartaLin.Host.Scenes
{
	// "puzzle_0": the jigsaw of the first ten levels' pieces. Each JigsawPart ("0_0"…"0_9", the ids that PuzzlePartEntity
	// saves) lies loose below the board and has a JigsawPartSlot at each neighbour's place in the solved 5×2 picture;
	// the full picture (JigsawFullImage) shows once it is done. The title and back button (UIPuzzleCanvas), and a kernel
	// with the InputService that picks up and drags the pieces.
	public static class PuzzleScene
	{
		public const int Columns = 5, Rows = 2;

		public static Vector3 Solved(int part)
		{
			return new Vector3(-4 + 2 * (part % Columns), 2 - 2 * (part / Columns), 0);
		}

		public static void Build()
		{
			SceneKit.MainCamera(eventSystem: true);
			var kernel = new GameObject("Kernel");
			SceneKit.Child<InputService>(kernel, "InputService");
			kernel.AddComponent<uFrameKernel>();

			var full = new GameObject("full-image");
			full.AddComponent<SpriteRenderer>().sprite = SceneKit.Sprite("puzzle_0");
			SceneKit.AddByName(full, "GartaLin.Classes.JigsawFullImage");

			var parts = new JigsawPart[Columns * Rows];
			for (int i = 0; i < parts.Length; i++)
			{
				var go = new GameObject("0_" + i);
				go.transform.position = new Vector3(-7 + 1.5f * i, -4, 0);
				go.AddComponent<SpriteRenderer>().sprite = SceneKit.Sprite("puzzle_0_" + i);
				go.AddComponent<BoxCollider2D>().size = new Vector2(1.4f, 1.4f);
				parts[i] = go.AddComponent<JigsawPart>();
				parts[i].defaultPosition = Solved(i);
			}
			for (int i = 0; i < parts.Length; i++)
				for (int j = 0; j < parts.Length; j++)
					if ((Solved(i) - Solved(j)).magnitude == 2)
					{
						var slot = SceneKit.Child<JigsawPartSlot>(parts[i].gameObject, "slot-" + j);
						slot.transform.localPosition = Solved(j) - Solved(i);
						slot.slotObject = parts[j];
					}

			var canvas = SceneKit.Canvas();
			var title = new GameObject("title");
			var puzzle = canvas.AddComponent<UIPuzzleCanvas>();
			puzzle.textMesh = title.AddComponent<TextMesh>();
			SceneKit.Button(canvas, "back", puzzle.Back, "ui.puzzle.back");
		}
	}
}
