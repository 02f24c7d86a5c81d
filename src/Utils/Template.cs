/*
 * Fills {{name}} placeholders: "Hi {{n}}" with n mapped to "x" gives "Hi x", unknown placeholders
 * stay as written, and a null template returns null.
 */
using System.Collections.Generic;
using UnityEngine;

namespace GartaLin.Utils
{
	public static class Template
	{
		public static string _(this string template, Dictionary<string, string> values)
		{
			if (template == null) 
				return template;

			foreach (var kp in values) 
			{
				template = template.Replace ("{{" + kp.Key + "}}", kp.Value);
			}

			return template;
		}
	}
}
