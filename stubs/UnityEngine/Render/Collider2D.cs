// Stand-in for UnityEngine's Collider2D and BoxCollider2D: world bounds from the transform, used by Physics2D (Unity engine is not available here).
using System;

namespace UnityEngine
{
	public class Collider2D : Behaviour
	{
		public Vector2 offset { get; set; }

		protected Vector3 WorldCenter
		{
			get
			{
				var s = transform.lossyScale;
				return transform.position + new Vector3(offset.x * s.x, offset.y * s.y, 0f);
			}
		}

		protected Vector2 WorldScale { get { var s = transform.lossyScale; return new Vector2(Math.Abs(s.x), Math.Abs(s.y)); } }

		public virtual Bounds bounds { get { return new Bounds(WorldCenter, Vector3.zero); } }

		public virtual bool OverlapPoint(Vector2 point)
		{
			var b = bounds;
			return point.x >= b.min.x && point.x <= b.max.x && point.y >= b.min.y && point.y <= b.max.y;
		}
	}

	public class BoxCollider2D : Collider2D
	{
		public Vector2 size { get; set; } = Vector2.one;

		public override Bounds bounds
		{
			get { var s = WorldScale; return new Bounds(WorldCenter, new Vector3(size.x * s.x, size.y * s.y, 0f)); }
		}
	}
}
