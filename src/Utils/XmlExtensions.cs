/*
 * XmlNode extension helpers for building and reading elements. AppendChildFast creates an element
 * in the node's owner document, attaches it, then adds the given attributes. Each Get*Attribute
 * reader returns the attribute's value converted to its type, or the supplied default when the
 * attribute is absent. An attribute that is present but malformed throws instead of using the
 * default.
 */
using System.Collections.Generic;
using System.Xml;
using UnityEngine;

namespace GartaLin.Utils
{
	public static class XmlExtensions
	{
		public static XmlNode AppendChildFast(this XmlNode self, string name, Dictionary<string, string> attributes)
		{
			// The element is created with an empty namespace URI.
			var node = self.OwnerDocument.CreateNode(XmlNodeType.Element, name, string.Empty);
			self.AppendChild (node);

			// A null dictionary yields an element without attributes.
			if (attributes != null) 
			{
				foreach (var kp in attributes) 
				{
					var xmlAttribute = self.OwnerDocument.CreateAttribute (kp.Key);
					xmlAttribute.InnerText = kp.Value;
					node.Attributes.Append (xmlAttribute);	
				}
			}

			return node;
		}

		public static void AppendAttribute(this XmlNode self, string key, string value)
		{
			var xmlAttribute = self.OwnerDocument.CreateAttribute (key);
			xmlAttribute.InnerText = value;
			self.Attributes.Append (xmlAttribute);	
		}

		public static string GetStringAttribute(this XmlNode self, string name, string defaultValue = "")
		{
			if (self.Attributes [name] != null) 
			{
				return self.Attributes [name].Value;
			}

			return defaultValue;
		}

		public static float GetFloatAttribute(this XmlNode self, string name, float defaultValue = 0f)
		{
			if (self.Attributes [name] != null) 
			{
				// Invariant culture makes "1.5" parse the same in every locale.
				return float.Parse (self.Attributes [name].Value, System.Globalization.CultureInfo.InvariantCulture);
			}

			return defaultValue;
		}

		public static bool GetBoolAttribute(this XmlNode self, string name, bool defaultValue = false)
		{
			if (self.Attributes [name] != null) 
			{
				// bool.Parse accepts "true" or "false" in any letter case, while a value such as
				// "1" throws.
				return bool.Parse (self.Attributes [name].Value);
			}

			return defaultValue;
		}

		public static Vector3 GetVector3Attribute(this XmlNode self, string name, Vector3 defaultValue)
		{
			Vector3 result = defaultValue;

			// Each component reads the name plus a suffix, so "pos" reads posx, posy and posz, and
			// a missing one keeps the default's component.
			result.x = self.GetFloatAttribute (name + "x", result.x);
			result.y = self.GetFloatAttribute (name + "y", result.y);
			result.z = self.GetFloatAttribute (name + "z", result.z);

			return result;
		}
	}
}
