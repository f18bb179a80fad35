// Stand-in for Unity's UnityEngine.RectTransform and RectTransformUtility (engine not available here).
namespace UnityEngine
{
	/// <summary>
	/// A Transform with anchors, pivot and size. The rect is worked out from the parent's rect (a
	/// root RectTransform, e.g. a Canvas, is the size of the Screen); anchoredPosition is the
	/// localPosition measured from the anchor reference point, so both always agree.
	/// </summary>
	public class RectTransform : Transform
	{
		Vector2 m_AnchorMin = new Vector2(0.5f, 0.5f);
		Vector2 m_AnchorMax = new Vector2(0.5f, 0.5f);
		Vector2 m_SizeDelta = new Vector2(100f, 100f);
		Vector2 m_Pivot = new Vector2(0.5f, 0.5f);

		Vector2 ParentSize
		{
			get
			{
				RectTransform p = parent as RectTransform;
				if (p != null)
					return p.rect.size;
				return new Vector2(Screen.width, Screen.height);
			}
		}

		// The pivot-weighted point between the anchors, in the parent's local space (from its pivot).
		Vector2 AnchorReference
		{
			get
			{
				RectTransform p = parent as RectTransform;
				Vector2 ps = ParentSize;
				Vector2 parentPivot = p != null ? p.pivot : new Vector2(0.5f, 0.5f);
				return new Vector2(
					(Mathf.Lerp(m_AnchorMin.x, m_AnchorMax.x, m_Pivot.x) - parentPivot.x) * ps.x,
					(Mathf.Lerp(m_AnchorMin.y, m_AnchorMax.y, m_Pivot.y) - parentPivot.y) * ps.y);
			}
		}

		public Vector2 anchorMin { get { return m_AnchorMin; } set { Vector2 ap = anchoredPosition; m_AnchorMin = value; anchoredPosition = ap; } }
		public Vector2 anchorMax { get { return m_AnchorMax; } set { Vector2 ap = anchoredPosition; m_AnchorMax = value; anchoredPosition = ap; } }
		public Vector2 pivot { get { return m_Pivot; } set { Vector2 ap = anchoredPosition; m_Pivot = value; anchoredPosition = ap; } }
		public Vector2 sizeDelta { get { return m_SizeDelta; } set { m_SizeDelta = value; } }

		public Vector2 anchoredPosition
		{
			get { return new Vector2(m_LocalPosition.x, m_LocalPosition.y) - AnchorReference; }
			set
			{
				Vector2 p = AnchorReference + value;
				m_LocalPosition = new Vector3(p.x, p.y, m_LocalPosition.z);
			}
		}

		public Vector3 anchoredPosition3D
		{
			get { Vector2 ap = anchoredPosition; return new Vector3(ap.x, ap.y, m_LocalPosition.z); }
			set { m_LocalPosition.z = value.z; anchoredPosition = new Vector2(value.x, value.y); }
		}

		public Rect rect
		{
			get
			{
				Vector2 ps = ParentSize;
				Vector2 size = m_SizeDelta + Vector2.Scale(m_AnchorMax - m_AnchorMin, ps);
				return new Rect(-m_Pivot.x * size.x, -m_Pivot.y * size.y, size.x, size.y);
			}
		}

		public Vector2 offsetMin
		{
			get { return anchoredPosition - Vector2.Scale(m_SizeDelta, m_Pivot); }
			set
			{
				Vector2 offset = value - offsetMin;
				m_SizeDelta -= offset;
				anchoredPosition += Vector2.Scale(offset, Vector2.one - m_Pivot);
			}
		}

		public Vector2 offsetMax
		{
			get { return anchoredPosition + Vector2.Scale(m_SizeDelta, Vector2.one - m_Pivot); }
			set
			{
				Vector2 offset = value - offsetMax;
				m_SizeDelta += offset;
				anchoredPosition += Vector2.Scale(offset, m_Pivot);
			}
		}

		public void GetWorldCorners(Vector3[] fourCornersArray)
		{
			Rect r = rect;
			fourCornersArray[0] = new Vector3(r.xMin, r.yMin, 0f);
			fourCornersArray[1] = new Vector3(r.xMin, r.yMax, 0f);
			fourCornersArray[2] = new Vector3(r.xMax, r.yMax, 0f);
			fourCornersArray[3] = new Vector3(r.xMax, r.yMin, 0f);
			for (int i = 0; i < 4; i++)
				fourCornersArray[i] = TransformPoint(fourCornersArray[i]);
		}
	}

	public static class RectTransformUtility
	{
		/// <summary>
		/// Where the camera's ray through the screen point meets the rect's plane (orthographic:
		/// straight along the camera's forward axis). Without a camera the screen point itself is
		/// taken as a world point (overlay canvas).
		/// </summary>
		public static bool ScreenPointToWorldPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector3 worldPoint)
		{
			worldPoint = Vector2.zero;
			Ray ray = cam != null ? cam.ScreenPointToRay(screenPoint) : new Ray(new Vector3(screenPoint.x, screenPoint.y, -100f), Vector3.forward);
			Plane plane = new Plane(rect.rotation * Vector3.back, rect.position);
			float enter;
			if (!plane.Raycast(ray, out enter))
				return false;
			worldPoint = ray.GetPoint(enter);
			return true;
		}
	}
}
