// Stand-in for UnityEngine's Renderer, SpriteRenderer, ParticleSystemRenderer, TrailRenderer and SortingLayer: they keep what the game sets; nothing is drawn (Unity engine is not available here).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public struct SortingLayer
	{
		static readonly List<string> names = new List<string> { "Default" };

		// Ids are handed out by name on first use; "Default" is 0.
		public static int NameToID(string name)
		{
			int i = names.IndexOf(name ?? "Default");
			if (i < 0) { names.Add(name); i = names.Count - 1; }
			return i;
		}

		public static string IDToName(int id) { return id >= 0 && id < names.Count ? names[id] : null; }
	}

	public class Renderer : Component
	{
		Material m_Material;
		bool m_Instanced;

		public bool enabled { get; set; } = true;
		public int sortingLayerID { get; set; }
		public string sortingLayerName { get { return SortingLayer.IDToName(sortingLayerID); } set { sortingLayerID = SortingLayer.NameToID(value); } }

		// As in Unity, reading material gives this renderer its own instance.
		public Material material
		{
			get
			{
				if (!m_Instanced)
				{
					m_Material = new Material(Shader.Find("Sprites/Default")) { name = "Default (Instance)" };
					m_Instanced = true;
				}
				return m_Material;
			}
			set { m_Material = value; m_Instanced = true; }
		}

		public virtual Bounds bounds { get { return new Bounds(transform.position, Vector3.zero); } }
	}

	public class SpriteRenderer : Renderer
	{
		public Sprite sprite { get; set; }
		public Color color { get; set; } = Color.white;

		public override Bounds bounds
		{
			get
			{
				if (sprite == null) return base.bounds;
				var b = sprite.bounds;
				var s = transform.lossyScale;
				var c = b.center;
				return new Bounds(transform.position + Vector3.Scale(c, s), new Vector3(Math.Abs(b.size.x * s.x), Math.Abs(b.size.y * s.y), 0f));
			}
		}
	}

	public class ParticleSystemRenderer : Renderer { }

	public class TrailRenderer : Renderer
	{
		public void Clear() { }
	}
}
