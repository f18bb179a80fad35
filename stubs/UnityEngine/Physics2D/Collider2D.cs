// Stand-in for Unity's UnityEngine.Collider2D, BoxCollider2D, CircleCollider2D and RaycastHit2D: axis-aligned bounds only (engine not available here).
namespace UnityEngine
{
	public abstract class Collider2D : Behaviour
	{
		public bool isTrigger { get; set; }
		public Vector2 offset { get; set; }

		public Rigidbody2D attachedRigidbody { get { return GetComponentInParent<Rigidbody2D>(); } }

		/// <summary>World-space axis-aligned bounds of the shape.</summary>
		public Bounds bounds
		{
			get
			{
				// Rotation is ignored, so a rotated box keeps its unrotated extent, unlike Unity,
				// whose bounds enclose the rotated shape.
				Vector3 center = transform.TransformPoint(new Vector3(offset.x, offset.y, 0f));
				Vector3 s = transform.lossyScale;
				Vector2 size = LocalSize;
				return new Bounds(center, new Vector3(Mathf.Abs(size.x * s.x), Mathf.Abs(size.y * s.y), 0f));
			}
		}

		internal abstract Vector2 LocalSize { get; }

		public bool IsTouching(Collider2D collider)
		{
			return collider != null && Physics2D.Overlaps(this, collider, 0.01f);
		}
	}

	public sealed class BoxCollider2D : Collider2D
	{
		public Vector2 size { get; set; } = Vector2.one;
		internal override Vector2 LocalSize { get { return size; } }
	}

	public sealed class CircleCollider2D : Collider2D
	{
		public float radius { get; set; } = 0.5f;
		internal override Vector2 LocalSize { get { return new Vector2(radius * 2f, radius * 2f); } }
	}

	public struct RaycastHit2D
	{
		public Vector2 point { get; set; }
		public Collider2D collider { get; set; }
		public float distance { get; set; }

		public static implicit operator bool(RaycastHit2D hit) { return hit.collider != null; }
	}
}
