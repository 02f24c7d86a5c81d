// Stand-in for UnityEngine's Physics2D and RaycastHit2D: queries against the bounds of active, enabled Collider2Ds (Unity engine is not available here).
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public struct RaycastHit2D
	{
		public Collider2D collider { get; set; }
		public Vector2 point { get; set; }
		public Vector2 normal { get; set; }
		public float distance { get; set; }
		public float fraction { get; set; }
		public Transform transform { get { return collider != null ? collider.transform : null; } }
	}

	public class Physics2D
	{
		public const int DefaultRaycastLayers = -5;

		static IEnumerable<Collider2D> Colliders(int layerMask)
		{
			return Object.FindObjectsOfType<Collider2D>().Where(c => c.enabled && ((1 << c.gameObject.layer) & layerMask) != 0);
		}

		public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
		{
			return RaycastAll(origin, direction, distance, layerMask).FirstOrDefault();
		}

		// A zero direction tests the origin point only; otherwise the ray is clipped against each collider's bounds (nearest first, then lower z).
		public static RaycastHit2D[] RaycastAll(Vector2 origin, Vector2 direction, float distance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
		{
			var hits = new List<KeyValuePair<float, RaycastHit2D>>();
			float len = direction.magnitude;
			foreach (var c in Colliders(layerMask))
			{
				if (c.OverlapPoint(origin))
				{
					hits.Add(new KeyValuePair<float, RaycastHit2D>(c.transform.position.z, new RaycastHit2D { collider = c, point = origin, distance = 0f }));
					continue;
				}
				if (len == 0f) continue;
				var dir = direction / len;
				var b = c.bounds;
				float tmin = 0f, tmax = distance;
				// Each ray is tested against the collider's axis-aligned bounds box, whereas Unity
				// tests the collider's actual shape.
				if (!Slab(origin.x, dir.x, b.min.x, b.max.x, ref tmin, ref tmax) || !Slab(origin.y, dir.y, b.min.y, b.max.y, ref tmin, ref tmax)) continue;
				var p = origin + dir * tmin;
				// The normal is set to the reversed ray direction, not to the surface normal at
				// the hit point that Unity reports.
				hits.Add(new KeyValuePair<float, RaycastHit2D>(c.transform.position.z, new RaycastHit2D
				{
					collider = c, point = p, distance = tmin, normal = -dir,
					fraction = float.IsInfinity(distance) ? 0f : tmin / distance
				}));
			}
			return hits.OrderBy(h => h.Value.distance).ThenBy(h => h.Key).Select(h => h.Value).ToArray();
		}

		static bool Slab(float o, float d, float min, float max, ref float tmin, ref float tmax)
		{
			if (Math.Abs(d) < 1e-9f) return o >= min && o <= max;
			float t1 = (min - o) / d, t2 = (max - o) / d;
			if (t1 > t2) { var t = t1; t1 = t2; t2 = t; }
			tmin = Math.Max(tmin, t1);
			tmax = Math.Min(tmax, t2);
			return tmin <= tmax;
		}
	}
}
