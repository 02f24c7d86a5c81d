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

		Material() { }
		public Material(Shader shader) { this.shader = shader; }
		public Material(Material source)
		{
			shader = source.shader;
			name = source.name;
			if (source.props != null) props = new Dictionary<string, object>(source.props);
		}

		public Shader shader { get; set; }
		public Color color { get { return props != null && props.ContainsKey("_Color") ? GetColor("_Color") : Color.white; } set { SetColor("_Color", value); } }
		public Texture mainTexture { get { return GetTexture("_MainTex"); } set { SetTexture("_MainTex", value); } }

		// Without shader sources, a material has the properties that were set on it.
		public bool HasProperty(string name) { return props != null && props.ContainsKey(name); }

		public void SetFloat(string name, float value) { Props[name] = value; }
		public float GetFloat(string name) { object v; return props != null && props.TryGetValue(name, out v) && v is float ? (float)v : 0f; }
		public void SetInt(string name, int value) { Props[name] = (float)value; }
		public int GetInt(string name) { return (int)GetFloat(name); }
		public void SetVector(string name, Vector4 value) { Props[name] = value; }
		public Vector4 GetVector(string name) { object v; return props != null && props.TryGetValue(name, out v) ? (v is Vector4 ? (Vector4)v : v is Color ? (Vector4)(Color)v : Vector4.zero) : Vector4.zero; }
		public void SetColor(string name, Color value) { Props[name] = value; }
		public Color GetColor(string name) { object v; return props != null && props.TryGetValue(name, out v) ? (v is Color ? (Color)v : v is Vector4 ? (Color)(Vector4)v : new Color(0, 0, 0, 0)) : new Color(0, 0, 0, 0); }
		public void SetTexture(string name, Texture value) { Props[name] = value; }
		public Texture GetTexture(string name) { object v; return props != null && props.TryGetValue(name, out v) ? v as Texture : null; }
	}
}
