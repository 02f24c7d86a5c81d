// Stand-in for UnityEngine's Material and Shader: they keep the properties the game sets (Unity engine is not available here).
using System.Collections.Generic;

namespace UnityEngine
{
	public sealed class Shader : Object
	{
		static readonly Dictionary<string, Shader> found = new Dictionary<string, Shader>();
		Shader() { }

		public static Shader Find(string name)
		{
			Shader s;
			if (!found.TryGetValue(name ?? "", out s) || s == null) found[name ?? ""] = s = new Shader { name = name };
			return s;
		}
	}

	public class Material : Object
	{
		Dictionary<string, object> props;
		Dictionary<string, object> Props { get { return props ?? (props = new Dictionary<string, object>()); } }

		public Material(Shader shader) { this.shader = shader; }

		public Shader shader { get; set; }

		// Without shader sources, a material has the properties that were set on it.
		public bool HasProperty(string name) { return props != null && props.ContainsKey(name); }

		public void SetFloat(string name, float value) { Props[name] = value; }
		public float GetFloat(string name) { object v; return props != null && props.TryGetValue(name, out v) && v is float ? (float)v : 0f; }
		public void SetVector(string name, Vector4 value) { Props[name] = value; }
		public Vector4 GetVector(string name) { object v; return props != null && props.TryGetValue(name, out v) && v is Vector4 ? (Vector4)v : Vector4.zero; }
		public void SetTexture(string name, Texture value) { Props[name] = value; }
	}
}
