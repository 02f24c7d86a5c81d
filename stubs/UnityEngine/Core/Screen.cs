// Stand-in for UnityEngine's Screen, Resolution, Display and Cursor (Unity engine is not available here).
namespace UnityEngine
{
	public struct Resolution
	{
		public int width { get; set; }
		public int height { get; set; }
		public int refreshRate { get; set; }
		public override string ToString() { return width + " x " + height + " @ " + refreshRate + "Hz"; }
	}

	public class Screen
	{
		const int DesktopWidth = 1920, DesktopHeight = 1080;

		public static int width { get; private set; } = DesktopWidth;
		public static int height { get; private set; } = DesktopHeight;
		public static bool fullScreen { get; set; } = true;
		public static Resolution currentResolution
		{
			get { return fullScreen ? new Resolution { width = width, height = height, refreshRate = 60 } : new Resolution { width = DesktopWidth, height = DesktopHeight, refreshRate = 60 }; }
		}
		public static Resolution[] resolutions
		{
			get
			{
				// A fixed list at 60 Hz; Unity lists the monitor's supported modes.
				int[,] sizes = { { 800, 600 }, { 1024, 768 }, { 1280, 720 }, { 1280, 800 }, { 1280, 1024 }, { 1366, 768 }, { 1600, 900 }, { 1680, 1050 }, { 1920, 1080 } };
				var list = new Resolution[sizes.GetLength(0)];
				for (int i = 0; i < list.Length; i++) list[i] = new Resolution { width = sizes[i, 0], height = sizes[i, 1], refreshRate = 60 };
				return list;
			}
		}

		public static void SetResolution(int width, int height, bool fullscreen)
		{
			// Takes effect at once; Unity switches when the current frame ends.
			Screen.width = width;
			Screen.height = height;
			fullScreen = fullscreen;
		}
	}

	public class Display
	{
		public static Display[] displays { get; } = { new Display() };
		public int systemWidth { get { return 1920; } }
		public int systemHeight { get { return 1080; } }
	}

	public enum CursorMode { Auto = 0, ForceSoftware = 2 }

	public class Cursor
	{
		public static bool visible { get; set; } = true;
		public static Texture2D texture { get; private set; }

		public static void SetCursor(Texture2D texture, Vector2 hotspot, CursorMode cursorMode) { Cursor.texture = texture; }
	}
}
