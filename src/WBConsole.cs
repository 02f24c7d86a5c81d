/*
 * An in-game text console drawn with IMGUI that the backquote key toggles and that runs commands
 * found through reflection. Awake keeps only the first instance, and only in the editor or when
 * StreamingAssets/console.txt exists; that instance survives scene loads and collects the public
 * methods marked with WBCommand. Enter calls Execute, which matches the first word against plain
 * command names and then tries pattern commands as regexes. Log writes to a static list shared by
 * all callers.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using UnityEngine;
using Object = UnityEngine.Object;

public class WBConsole : MonoBehaviour
{
	internal static WBConsole _instance;
	static List<string> messages = new List<string>();

	string currentInput = string.Empty;
	internal MethodInfo[] methods;
	static Vector2 scrollPosition;

	private const int c_width = 500;
	private const int c_height = 500;

	private bool isShow = false;

	private List<string> cmdhistory = new List<string>();
	private int currenthistoryentry = 0;

	public GUISkin skin;

	public void Awake()
	{
		bool success = true;

		// A second console destroys itself, so _instance always refers to the first one.
		if (_instance != null)
			success = false;

		if (!(Application.isEditor || IsTestMode()))
			success = false;

		if (success)
		{
			_instance = this;

			DontDestroyOnLoad(gameObject);
			Init();
		}
		else
		{
			Destroy(gameObject);
		}
	}

	public bool IsTestMode()
	{
		return File.Exists(PathUtils.GetPath("console.txt"));
	}

	internal static Type FindType(string typeName)
	{
		// Matches class names case-insensitively first, then falls back to a WBClassAlias name
		// compared the same way.
		var applicationType = Assembly.GetExecutingAssembly().GetTypes().Where(x => x.Name.ToLower() == typeName.ToLower()).FirstOrDefault();

		if(applicationType == null)
		{
			applicationType = Assembly.GetExecutingAssembly().GetTypes().Where(t => { WBClassAlias[] aliases = t.GetCustomAttributes(typeof(WBClassAlias), false) as WBClassAlias[]; if (aliases.Length > 0 && aliases[0].name.ToLower() == typeName.ToLower()) return true; return false; }).FirstOrDefault();
		}

		return applicationType;
	}

	private void Init()
	{
		{
			// GetMethods returns public members only, so a command must be public to be found.
			methods = Assembly.GetExecutingAssembly().GetTypes()
				.SelectMany(t => t.GetMethods())
					.Where(m => m.GetCustomAttributes(typeof(WBCommand), false).Length > 0)
					.ToArray();
		}
	}

	public void OnGUI()
	{
		if (Event.current.isKey && Event.current.keyCode == KeyCode.BackQuote && Event.current.type == EventType.KeyDown)
		{
			// The key is consumed so the same press does not reach other controls.
			Event.current.Use();
			isShow = !isShow;
			return;
		}

		if (Event.current.isKey && Event.current.keyCode == KeyCode.UpArrow && Event.current.type == EventType.KeyDown)
		{
			// After Execute the entry is -1, so the first Up shows index 0, the newest command; at
			// Count no entry matches and the input is left unchanged.
			currenthistoryentry++;
			if (currenthistoryentry >= cmdhistory.Count)
				currenthistoryentry = cmdhistory.Count;
			if (cmdhistory.Count > currenthistoryentry)
				currentInput = cmdhistory[currenthistoryentry];

		}

		if (Event.current.isKey && Event.current.keyCode == KeyCode.DownArrow && Event.current.type == EventType.KeyDown)
		{
			currenthistoryentry--;
			// Stepping below the newest entry clears the input.
			if (currenthistoryentry < 0)
			{
				currenthistoryentry = 0;
				currentInput = string.Empty;
			}
			else if (cmdhistory.Count > currenthistoryentry)
			{
				currentInput = cmdhistory[currenthistoryentry];
			}
			return;
		}

		// History keys are handled before this check, so they act even while the console is
		// hidden.
		if(!isShow)
		{
			return;
		}

		if(skin != null)
		{
			GUI.skin = skin;
		}

		GUI.Box(new Rect(0, 0, c_width, c_height), string.Empty);

		scrollPosition = GUILayout.BeginScrollView(scrollPosition, false, false, GUILayout.Width(c_width), GUILayout.Height(c_height));

		GUILayout.BeginVertical();

		GUILayout.Label(string.Join("\n", messages.ToArray()), GUILayout.MinHeight(c_height));

		if (Event.current.isKey && Event.current.keyCode == KeyCode.Return && Event.current.type == EventType.KeyDown)
		{
			// Blank input is cleared without consuming the event or running anything.
			if (!string.IsNullOrEmpty(currentInput.Trim()))
			{
				Event.current.Use();
				Execute();
			}
			else
				currentInput = string.Empty;
		}

		GUILayout.EndVertical();

		GUILayout.EndScrollView();

		GUI.SetNextControlName("currentInput");
		// Removes the backquote so toggling the console does not type it into the field.
		currentInput = GUILayout.TextField(currentInput).Replace("`", string.Empty);
		
		// The control is named above so focus can return to it on every GUI pass.
		GUI.FocusControl("currentInput");
	}

	private void Execute()
	{
		currentInput = currentInput.Trim();

		bool handled = false;

		for(int i = 0; i < methods.Length; ++i)
		{
			// Splits on single spaces, and the first word must equal the command name exactly,
			// including case.
			var words = currentInput.Split(' ');

			WBCommand attribute = methods[i].GetCustomAttributes(typeof(WBCommand), false)[0] as WBCommand;

			if(!attribute.pattern && words[0] == attribute.name)
			{
				Log("<b>><color=green>" + currentInput + "</color></b>");

				// Plain commands receive the word array as their only argument and are invoked
				// without an instance.
				methods[i].Invoke(null, new object[] { words });

				handled = true;

				break;
			}
		}

		if(!handled)
		{
			for(int i = 0; i < methods.Length; ++i)
			{
				WBCommand attribute = methods[i].GetCustomAttributes(typeof(WBCommand), false)[0] as WBCommand;

				if(attribute.pattern)
				{
					// The regex is not anchored, so it can match anywhere in the input, and the
					// first pattern method to match wins.
					Match regexMatch = Regex.Match(currentInput, attribute.name);

					if(regexMatch.Success)
					{
						Log("<b>><color=green>" + currentInput + "</color></b>");

						methods[i].Invoke(null, new object[] { regexMatch });

						handled = true;

						break;
					}
				}
			}
		}

		if(!handled)
		{
			Log("<b>><color=green>" + currentInput + "</color></b>");
			Log("<b><color=red>Command not found</color></b>");
		}

		// Every input is stored, unknown ones included, with the newest at index 0.
		cmdhistory.Insert(0, currentInput);

		currenthistoryentry = -1;
		currentInput = string.Empty;
	}

	public static void LogError(string message)
	{
		Log("<b><color=red>" + message + "</color></b>");
	}

	public static void Log(string message)
	{
		// Trims only past 50 entries, so at most 51 messages are kept.
		if (messages.Count > 50)
			messages.RemoveAt (0);

		messages.Add (message);
		// Maximal offset makes the next draw scroll to the bottom.
		scrollPosition.y = int.MaxValue;
	}
}
