// Stand-in for UnityEngine's immediate-mode GUI (GUI, GUILayout, GUISkin, Event, EventType) and Gizmos: nothing is drawn; the loop calls
// OnGUI with a KeyDown event for each key and character of the frame, then a Repaint, where what Box, Label and TextField draw is kept
// for the host to print; the focused GUILayout.TextField takes the typed characters (Unity engine is not available here).
using System.Collections.Generic;

namespace UnityEngine
{
	public enum EventType { MouseDown = 0, MouseUp = 1, MouseMove = 2, MouseDrag = 3, KeyDown = 4, KeyUp = 5, ScrollWheel = 6, Repaint = 7, Layout = 8, Used = 12 }

	public class Event
	{
		static Event s_Current = new Event();

		// The event being handled by OnGUI; the loop sets it before calling OnGUI.
		public static Event current { get { return s_Current; } set { s_Current = value ?? new Event(); } }

		public EventType type { get; set; } = EventType.Layout;
		public KeyCode keyCode { get; set; }
		public char character { get; set; }
		public Vector2 mousePosition { get; set; }
		public bool isKey { get { return type == EventType.KeyDown || type == EventType.KeyUp; } }
		public bool isMouse { get { return type == EventType.MouseDown || type == EventType.MouseUp || type == EventType.MouseMove || type == EventType.MouseDrag; } }
		public void Use() { type = EventType.Used; }
	}

	public sealed class GUISkin : ScriptableObject { }

	public sealed class GUILayoutOption
	{
		internal readonly string kind;
		internal readonly float value;
		internal GUILayoutOption(string kind, float value) { this.kind = kind; this.value = value; }
	}

	public class GUI
	{
		internal static readonly List<string> drawn = new List<string>();
		static string nextControlName, focusedControl;

		public static GUISkin skin { get; set; }
		public static void Box(Rect position, string text) { Draw(text); }
		public static void SetNextControlName(string name) { nextControlName = name; }
		public static void FocusControl(string name) { focusedControl = name; }

		internal static void Draw(string text)
		{
			if (Event.current.type == EventType.Repaint && !string.IsNullOrEmpty(text)) drawn.Add(text);
		}

		internal static string TextField(string text)
		{
			var e = Event.current;
			if (nextControlName != null && nextControlName == focusedControl && e.type == EventType.KeyDown && e.character != 0)
			{
				text += e.character;
				e.Use();
			}
			nextControlName = null;
			Draw("[" + text + "]");
			return text;
		}
	}

	public class GUILayout
	{
		public static GUILayoutOption Width(float width) { return new GUILayoutOption("Width", width); }
		public static GUILayoutOption Height(float height) { return new GUILayoutOption("Height", height); }
		public static GUILayoutOption MinHeight(float minHeight) { return new GUILayoutOption("MinHeight", minHeight); }
		public static void BeginArea(Rect screenRect) { }
		public static void EndArea() { }
		public static Vector2 BeginScrollView(Vector2 scrollPosition, bool alwaysShowHorizontal, bool alwaysShowVertical, params GUILayoutOption[] options) { return scrollPosition; }
		public static void EndScrollView() { }
		public static void BeginVertical(params GUILayoutOption[] options) { }
		public static void EndVertical() { }
		public static void Label(string text, params GUILayoutOption[] options) { GUI.Draw(text); }
		public static string TextField(string text, params GUILayoutOption[] options) { return GUI.TextField(text); }
	}

	public class Gizmos
	{
		public static void DrawIcon(Vector3 center, string name) { }
		public static void DrawIcon(Vector3 center, string name, bool allowScaling) { }
	}
}
