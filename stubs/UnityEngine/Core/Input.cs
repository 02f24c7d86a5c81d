// Stand-in for UnityEngine's Input, fed by the host one frame at a time (Unity engine is not available here).
using System.Collections.Generic;

namespace UnityEngine
{
	public class Input
	{
		static readonly HashSet<int> mouseDown = new HashSet<int>(), mouseHeld = new HashSet<int>(), mouseUp = new HashSet<int>();
		static readonly HashSet<KeyCode> keyDown = new HashSet<KeyCode>(), keyHeld = new HashSet<KeyCode>(), keyUp = new HashSet<KeyCode>();
		static string typed = "";

		/// <summary>
		/// Stays where the host last set it, zero after Clear, unlike Unity, which follows the
		/// pointer each frame.
		/// </summary>
		public static Vector3 mousePosition { get; private set; }
		public static bool GetMouseButton(int button) { return mouseHeld.Contains(button); }
		public static bool GetMouseButtonDown(int button) { return mouseDown.Contains(button); }
		public static bool GetMouseButtonUp(int button) { return mouseUp.Contains(button) && !mouseHeld.Contains(button); }
		public static bool GetKey(KeyCode key) { return keyHeld.Contains(key); }
		public static bool GetKeyDown(KeyCode key) { return keyDown.Contains(key); }
		public static bool GetKeyUp(KeyCode key) { return keyUp.Contains(key) && !keyHeld.Contains(key); }
		public static bool anyKey { get { return keyHeld.Count > 0 || mouseHeld.Count > 0; } }
		public static bool anyKeyDown { get { return keyDown.Count > 0 || mouseDown.Count > 0; } }
		public static string inputString { get { return typed; } }
		internal static IEnumerable<KeyCode> KeysDown { get { return keyDown; } }

		// Host feeding: a press (down and held) lasts the next frame; Hold keeps it held one more frame (a drag);
		// the button/key is "up" on the first frame after that.
		public static void SetMousePosition(Vector3 position) { mousePosition = position; }
		public static void PressMouseButton(int button) { mouseDown.Add(button); mouseHeld.Add(button); }
		public static void HoldMouseButton(int button) { mouseHeld.Add(button); }
		public static void PressKey(KeyCode key) { keyDown.Add(key); keyHeld.Add(key); }
		public static void HoldKey(KeyCode key) { keyHeld.Add(key); }
		public static void TypeString(string text)
		{
			typed += text;
			foreach (var ch in text)
			{
				char c = char.ToLowerInvariant(ch);
				if ((c >= 'a' && c <= 'z') || (c >= '0' && c <= '9') || c == ' ') PressKey((KeyCode)c);
				else if (c == '\n' || c == '\r') PressKey(KeyCode.Return);
				else if (c == '\b') PressKey(KeyCode.Backspace);
			}
		}

		internal static void EndFrame()
		{
			mouseUp.Clear(); mouseUp.UnionWith(mouseHeld); mouseDown.Clear(); mouseHeld.Clear();
			keyUp.Clear(); keyUp.UnionWith(keyHeld); keyDown.Clear(); keyHeld.Clear();
			typed = "";
		}

		internal static void Clear()
		{
			mouseDown.Clear(); mouseHeld.Clear(); mouseUp.Clear(); keyDown.Clear(); keyHeld.Clear(); keyUp.Clear();
			typed = "";
			mousePosition = Vector3.zero;
		}
	}
}
