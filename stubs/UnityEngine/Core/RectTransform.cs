// Stand-in for UnityEngine's RectTransform (Unity engine is not available here).
namespace UnityEngine
{
	// Plain model: anchors and pivot at the centre, anchoredPosition is the local x/y, sizeDelta is the size.
	public sealed class RectTransform : Transform
	{
		public enum Axis { Horizontal, Vertical }

		Vector2 size = new Vector2(100f, 100f);
		Vector2 pivotPoint = new Vector2(0.5f, 0.5f);

		internal override void CopyLocal(Transform from)
		{
			base.CopyLocal(from);
			var r = from as RectTransform;
			if (r != null) { size = r.size; pivotPoint = r.pivotPoint; }
		}

		public Vector2 anchoredPosition
		{
			get { return new Vector2(lpos.x, lpos.y); }
			set { lpos = new Vector3(value.x, value.y, lpos.z); }
		}
		public Vector2 sizeDelta { get { return size; } set { size = value; } }
		public Rect rect { get { return new Rect(-pivotPoint.x * size.x, -pivotPoint.y * size.y, size.x, size.y); } }

		public void SetSizeWithCurrentAnchors(Axis axis, float value)
		{
			if (axis == Axis.Horizontal) size.x = value; else size.y = value;
		}

		public void GetWorldCorners(Vector3[] corners)
		{
			float x0 = -pivotPoint.x * size.x, y0 = -pivotPoint.y * size.y, x1 = x0 + size.x, y1 = y0 + size.y;
			corners[0] = TransformPoint(new Vector3(x0, y0, 0f));
			corners[1] = TransformPoint(new Vector3(x0, y1, 0f));
			corners[2] = TransformPoint(new Vector3(x1, y1, 0f));
			corners[3] = TransformPoint(new Vector3(x1, y0, 0f));
		}

		public void ForceUpdateRectTransforms() { }
	}
}
