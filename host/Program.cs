using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using GartaLin.Host.Scenes;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace GartaLin.Host
{
	// Does Unity's part: runs frames, starts at "splash", and plays typed lines from stdin (see README).
	public static class Program
	{
		const int SettleFrames = 10;

		// "--editor": as in the editor's play mode (Application.isEditor), where the game's developer tools work.
		public static void Main(string[] args)
		{
			EngineLoop.InEditor = args.Contains("--editor");
			SceneKit.RegisterAll();
			SceneManager.LoadScene("splash");
			for (float t = 0; t < 60f && Application.loadedLevelName != "mainmenu" && !EngineLoop.QuitRequested; t += 1f / 30f)
				EngineLoop.Frame();
			Settle();

			string line;
			while (!EngineLoop.QuitRequested && (line = Console.ReadLine()) != null)
			{
				line = line.Trim();
				if (line.Length == 0) continue;
				Console.WriteLine("> " + line);
				if (line == "quit") break;
				try { Line(line); }
				catch (Exception e) { Console.WriteLine("error: " + (e is ArgumentException ? e.Message : e.ToString())); }
			}
		}

		// One typed line (see README), then a few frames for the game to answer it.
		public static void Line(string line)
		{
			try
			{
				int space = line.IndexOf(' ');
				Command(space < 0 ? line : line.Substring(0, space), space < 0 ? "" : line.Substring(space + 1).Trim(), line);
			}
			finally { Settle(); }
		}

		static void Settle()
		{
			for (int i = 0; i < SettleFrames && !EngineLoop.QuitRequested; i++)
				EngineLoop.Frame();
		}

		static void Command(string verb, string arg, string line)
		{
			switch (verb)
			{
				case "click": Click(Find(arg)); break;
				case "rclick": Click(Find(arg), 1); break;
				case "hover": Click(Find(arg), -1); break;
				case "drag": Drag(Find(arg.Substring(0, arg.LastIndexOf(' '))), Find(arg.Substring(arg.LastIndexOf(' ') + 1))); break;
				case "key": Input.PressKey((KeyCode)Enum.Parse(typeof(KeyCode), arg, true)); break;
				case "type": TypeText(arg); break;
				case "slide": Slide(arg); break;
				case "wait": EngineLoop.Run(float.Parse(arg, System.Globalization.CultureInfo.InvariantCulture)); break;
				case "show":
					foreach (var root in EngineLoop.RootObjects) Show(root, 0).ForEach(Console.WriteLine);
					foreach (var drawn in EngineLoop.GuiDrawn) Console.WriteLine("GUI: " + Regex.Replace(drawn, "<[^>]*>", "").Replace("\n", "\n     "));
					break;
				default: ConsoleCommand(line); break;
			}
		}

		// An active object by name, or by the end of its path ("window/create-button").
		static GameObject Find(string name)
		{
			var found = EngineLoop.RootObjects.SelectMany(Active).FirstOrDefault(g => ("/" + Path(g)).EndsWith("/" + name));
			if (found == null) throw new ArgumentException("no active object named " + name);
			return found;
		}

		static IEnumerable<GameObject> Active(GameObject go)
		{
			if (!go.activeInHierarchy) yield break;
			yield return go;
			foreach (Transform child in go.transform)
				foreach (var g in Active(child.gameObject)) yield return g;
		}

		static string Path(GameObject go)
		{
			return go.transform.parent == null ? go.name : Path(go.transform.parent.gameObject) + "/" + go.name;
		}

		// UI objects get the pointer events; anything else a mouse click at its place on screen (button 0 left,
		// 1 right, -1 the mouse only moves there): the pointer moves there, a frame runs, then the button is pressed.
		static void Click(GameObject go, int button = 0)
		{
			if (button == 0 && (go.GetComponentInParent<IPointerClickHandler>() != null || go.GetComponentInParent<IPointerDownHandler>() != null))
			{
				EventSystem.SimulateClick(go);
				return;
			}
			if (button < 0 && go.GetComponentInParent<IPointerEnterHandler>() != null)
			{
				EventSystem.SimulatePointerEnter(go);
				return;
			}
			Input.SetMousePosition(ScreenPoint(go));
			EngineLoop.Frame();
			if (button >= 0) Input.PressMouseButton(button);
		}

		static Vector3 ScreenPoint(GameObject go)
		{
			var rect = go.transform as RectTransform;
			if (rect == null) return Camera.main.WorldToScreenPoint(go.transform.position);
			var corners = new Vector3[4];
			rect.GetWorldCorners(corners);
			return (corners[0] + corners[2]) / 2;
		}

		// "drag NAME TARGET": the pointer moves onto NAME, the left button is pressed, the pointer moves onto TARGET
		// over a few frames with the button held, and lets go there.
		static void Drag(GameObject from, GameObject to)
		{
			Vector3 start = ScreenPoint(from), end = ScreenPoint(to);
			Input.SetMousePosition(start);
			EngineLoop.Frame();
			Input.PressMouseButton(0);
			EngineLoop.Frame();
			for (int i = 1; i <= 5; i++)
			{
				Input.SetMousePosition(Vector3.Lerp(start, end, i / 5f));
				Input.HoldMouseButton(0);
				EngineLoop.Frame();
			}
		}

		// "slide NAME VALUE": drags a slider to that value and lets go of it.
		static void Slide(string arg)
		{
			int space = arg.LastIndexOf(' ');
			var go = Find(space < 0 ? arg : arg.Substring(0, space));
			EventSystem.SimulatePointerDown(go);
			go.GetComponent<Slider>().value = float.Parse(arg.Substring(space + 1), System.Globalization.CultureInfo.InvariantCulture);
			EventSystem.SimulatePointerUp(go);
		}

		// Into the selected input field, else the first active one.
		static void TypeText(string text)
		{
			var selected = EventSystem.current != null ? EventSystem.current.currentSelectedGameObject : null;
			var field = selected != null ? selected.GetComponent<InputField>() : null;
			if (field == null)
				field = EngineLoop.RootObjects.SelectMany(Active).Select(g => g.GetComponent<InputField>()).FirstOrDefault(f => f != null);
			if (field != null)
				field.SimulateTyping(text);
			Input.TypeString(text);
		}

		// One line an active object, indented by depth: name, then its text and values. Runs of like siblings
		// (the sound pool) are printed once, with their count.
		static List<string> Show(GameObject go, int depth)
		{
			var lines = new List<string>();
			if (!go.activeInHierarchy) return lines;
			var line = new StringBuilder(new string(' ', depth * 2)).Append(go.name);
			var text = go.GetComponent<Text>();
			if (text != null) line.Append(" \"").Append(text.text).Append('"');
			if (text != null && text.color == Color.red) line.Append(" (red)");
			var mesh = go.GetComponent<TextMesh>();
			if (mesh != null && !string.IsNullOrEmpty(mesh.text)) line.Append(" \"").Append(mesh.text).Append('"');
			var image = go.GetComponent<Image>();
			if (image != null && image.sprite != null && !string.IsNullOrEmpty(image.sprite.name)) line.Append(" <").Append(image.sprite.name).Append('>');
			if (image != null && image.fillAmount < 1f) line.Append(" fill ").Append(image.fillAmount.ToString("0.00", System.Globalization.CultureInfo.InvariantCulture));
			if (image != null && (!image.enabled || image.color.a < 1)) line.Append(image.enabled && image.color.a > 0 ? " (faded)" : " (hidden)");
			var sprite = go.GetComponent<SpriteRenderer>();
			if (sprite != null && (!sprite.enabled || sprite.color.a < 1)) line.Append(sprite.enabled && sprite.color.a > 0 ? " (faded)" : " (hidden)");
			var night = go.GetComponent<GartaLin.Classes.NightEffect>();
			if (night != null && night.brightness < 1) line.Append(" night ").Append(night.brightness.ToString("0.00", System.Globalization.CultureInfo.InvariantCulture));
			var input = go.GetComponent<InputField>();
			if (input != null) line.Append(" [").Append(input.text).Append(']');
			var toggle = go.GetComponent<Toggle>();
			if (toggle != null) line.Append(toggle.isOn ? " (on)" : " (off)");
			var slider = go.GetComponent<Slider>();
			if (slider != null) line.Append(" = ").Append(slider.value);
			var source = go.GetComponent<AudioSource>();
			if (source != null && source.isPlaying) line.Append(" playing ").Append(source.clip.name);
			var group = go.GetComponent<CanvasGroup>();
			if (group != null && group.alpha <= 0) line.Append(" (hidden)");
			var selectable = go.GetComponent<Selectable>();
			if (selectable != null && !selectable.interactable) line.Append(" (disabled)");
			lines.Add(line.ToString());
			List<string> last = null;
			int count = 0;
			foreach (Transform child in go.transform)
			{
				var block = Show(child.gameObject, depth + 1);
				if (last != null && block.SequenceEqual(last)) { count++; continue; }
				Flush(lines, last, count);
				last = block;
				count = 1;
			}
			Flush(lines, last, count);
			return lines;
		}

		static void Flush(List<string> lines, List<string> block, int count)
		{
			if (block == null || block.Count == 0) return;
			lines.Add(count > 1 ? block[0] + " x" + count : block[0]);
			lines.AddRange(block.Skip(1));
		}

		// Anything else goes to the game's developer console (WBConsole, present when StreamingAssets/console.txt
		// exists or with --editor), typed there as a person does: BackQuote opens it, the line is typed, Return runs it,
		// what the console then shows after the line is printed, and BackQuote closes it again.
		static void ConsoleCommand(string line)
		{
			bool open = ConsoleOpen();
			if (!open) Key(KeyCode.BackQuote);
			if (!ConsoleOpen())
			{
				Console.WriteLine("unknown command (the game's console is off: StreamingAssets/console.txt is missing)");
				return;
			}
			Input.TypeString(line);
			EngineLoop.Frame();
			Key(KeyCode.Return);
			EngineLoop.Frame();
			var shown = Regex.Replace(EngineLoop.GuiDrawn.First(d => !d.StartsWith("[")), "<[^>]*>", "").Split('\n');
			foreach (var message in shown.Skip(Array.LastIndexOf(shown, ">" + line) + 1))
				Console.WriteLine(message);
			if (!open) Key(KeyCode.BackQuote);
		}

		// The console's text field is drawn, as "[text]".
		static bool ConsoleOpen()
		{
			return EngineLoop.GuiDrawn.Any(d => d.StartsWith("[") && d.EndsWith("]"));
		}

		static void Key(KeyCode key)
		{
			Input.PressKey(key);
			EngineLoop.Frame();
		}
	}
}
