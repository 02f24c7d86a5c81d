/*
 * Attributes that the console finds through reflection. WBCommand marks a command method with its
 * name and usage text, and when pattern is set the name is a regular expression. WBClassAlias
 * gives a class another name for type lookup.
 */
using System;
using UnityEngine;

[AttributeUsage(AttributeTargets.Method)]
public class WBCommand : Attribute
{
	public string name;
	public string usage;
	public bool pattern;

	public WBCommand(string name, string usage, bool pattern = false)
	{
		this.name = name;
		this.usage = usage;
		this.pattern = pattern;
	}
}

[AttributeUsage(AttributeTargets.Class)]
public class WBClassAlias : Attribute
{
	public string name;

	public WBClassAlias(string name)
	{
		this.name = name;
	}
}
