/*
 * Built-in console commands. help lists every non-pattern command with its usage text. The two
 * pattern commands parse text such as "Player.Heal(5, fire)" or "Player.speed=2", resolve the
 * class with WBConsole.FindType, and locate a live object of that type. They then invoke a method
 * or set a public field on it and log the result, while any exception is caught and logged as an
 * error.
 */
using System;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using UnityEngine;

public static class WBDefaultCommands
{
	[WBCommand("help", "print all available commands")]
	public static void Help(object[] data)
	{
		// Reads the method list of the console instance.
		for (int i = 0; i < WBConsole._instance.methods.Length; ++i)
		{
			WBCommand attribute = WBConsole._instance.methods[i].GetCustomAttributes(typeof(WBCommand), false)[0] as WBCommand;
			// Pattern commands are skipped, so Call and Set do not appear in the list.
			if (!attribute.pattern)
			{
				string title = attribute.name;
				string usage = attribute.usage;

				WBConsole.Log("<b><color=yellow>" + title + "</color></b>");

				if (!string.IsNullOrEmpty(usage))
					WBConsole.Log("<b><color=white>" + usage + "</color></b>");
			}
		}
	}

	/// <summary>
	/// "Player.Heal(5, fire)" yields class "Player", method "Heal" and args "5, fire".
	/// </summary>
	[WBCommand(@"(?<class>[a-zA-Z0-9_]+)\.(?<method>[a-zA-Z0-9_]+)\((?<args>.*)\)", "Call method\ncall class.function arg1 arg2", true)]
	public static void Call(Match regexMatch)
	{
		try
		{
			var classname = regexMatch.Groups["class"].Value;
			var methodName = regexMatch.Groups["method"].Value;
			var args = regexMatch.Groups["args"].Value;
			// Splitting on commas with empty entries removed makes "()" produce no arguments, and
			// an argument cannot itself contain a comma.
			var callArgs = args.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries)
				.Select(x => x.Trim()).ToArray();

			var type = WBConsole.FindType(classname);

			if (type != null)
			{
				// FindObjectOfType returns null when no such object is loaded, which still lets a
				// static method run.
				var getobject = UnityEngine.Object.FindObjectOfType(type);
				// The first public method whose name matches, ignoring case, is used.
				var method = type.GetMethods().Where(x => x.Name.ToLower() == methodName.ToLower()).FirstOrDefault();
				var parameters = method.GetParameters();

				object[] deserializeArgs = new object[parameters.Length];

				for(int i = 0; i < parameters.Length; ++i)
				{
					if (i < callArgs.Length)
					{
						if (parameters[i].ParameterType.IsEnum)
						{
							// Enum arguments parse by member name, ignoring case.
							deserializeArgs[i] = Enum.Parse(parameters[i].ParameterType, callArgs[i], true);
						}
						else
						{
							deserializeArgs[i] = Convert.ChangeType(callArgs[i], parameters[i].ParameterType);
						}
					}
					else
					{
						// Arguments left out take the parameter's declared default.
						deserializeArgs[i] = parameters[i].DefaultValue;
					}
				}

				var retrunValue = method.Invoke(getobject, deserializeArgs);

				if (retrunValue != null)
				{
					WBConsole.Log(retrunValue.ToString());
				}
				else
				{
					// A null return, including from void methods, is logged as "void".
					WBConsole.Log("void");
				}
			}
		}
		catch (Exception e)
		{
			WBConsole.LogError("Incorrect call: " + e.Message);
		}
	}

	[WBCommand(@"((?<class>[a-zA-Z0-9_]+)\.)?(?<variable>[a-zA-Z0-9_]+)\=(?<value>.*)", "Setup variable\nset class.variable=true", true)]
	public static void Set(Match regexMatch)
	{
		try
		{
			// An unmatched optional class group has an empty Value, which the next check catches.
			var classname = regexMatch.Groups["class"] != null ? regexMatch.Groups["class"].Value : null;
			var variableName = regexMatch.Groups["variable"].Value;
			var value = regexMatch.Groups["value"].Value;

			if (string.IsNullOrEmpty(classname))
			{
				// "debugservice" is resolved by FindType, which ignores case, when no class is
				// given, so "speed=2" targets that type.
				classname = "debugservice";
			}

			var type = WBConsole.FindType(classname);
			var getobject = UnityEngine.Object.FindObjectOfType(type);
			var field = type.GetFields().Where(x => x.Name.ToLower() == variableName.ToLower()).FirstOrDefault();
			var fieldData = Convert.ChangeType(value, field.FieldType);

			field.SetValue(getobject, fieldData);

			// Logs the value read back from the field after setting it.
			WBConsole.Log(field.GetValue(getobject).ToString());
		}
		catch (Exception e)
		{
			WBConsole.LogError("Incorrect arguments: " + e.Message);
		}
	}
}
