// Stand-in for Unity's UnityEngine.Physics2D: the fixed-step simulation of the 2D stand-in (engine not available here).
using System.Collections.Generic;

namespace UnityEngine
{
	/// <summary>
	/// After each fixed step (EngineStandIn.FixedStepHook): springs, then bodies move; a dynamic
	/// body's solid collider is pushed out of solid colliders of other objects (its velocity
	/// along that axis stops); then OnTriggerEnter2D / OnTriggerExit2D (Collider2D argument) are
	/// sent to both objects when a trigger's bounds start / stop overlapping another collider,
	/// at least one of the two having a Rigidbody2D.
	/// </summary>
	public static class Physics2D
	{
		static bool s_Hooked;
		static readonly HashSet<KeyValuePair<Collider2D, Collider2D>> s_Overlaps = new HashSet<KeyValuePair<Collider2D, Collider2D>>();

		public static Vector2 gravity { get; set; } = new Vector2(0f, -9.81f);

		internal static void EnsureHooked()
		{
			if (s_Hooked) return;
			s_Hooked = true;
			EngineStandIn.FixedStepHook += Step;
		}

		internal static bool Overlaps(Collider2D a, Collider2D b, float slop)
		{
			Bounds ba = a.bounds, bb = b.bounds;
			// Tests only axis-aligned bounds, so circles count as squares and two circles meeting
			// at their box corners overlap, unlike Unity, which tests the true shapes.
			return ba.min.x <= bb.max.x + slop && bb.min.x <= ba.max.x + slop
				&& ba.min.y <= bb.max.y + slop && bb.min.y <= ba.max.y + slop;
		}

		static List<T> Live<T>() where T : Object
		{
			var list = new List<T>();
			foreach (Object o in EngineStandIn.FindLiveObjects(typeof(T)))
				list.Add((T)o);
			return list;
		}

		static void Step()
		{
			float dt = Time.fixedDeltaTime;
			foreach (SpringJoint2D j in Live<SpringJoint2D>())
				if (j.enabled) j.Apply();
			List<Rigidbody2D> bodies = Live<Rigidbody2D>();
			foreach (Rigidbody2D rb in bodies)
				rb.Step(dt);

			List<Collider2D> colliders = Live<Collider2D>();
			colliders.RemoveAll(c => !c.enabled);
			foreach (Rigidbody2D rb in bodies)
				if (!rb.isKinematic)
					Resolve(rb, colliders);
			SendTriggers(colliders);
		}

		/// <summary>
		/// Pushes the body out and stops it along one axis but sends no OnCollisionEnter2D,
		/// OnCollisionStay2D or OnCollisionExit2D messages, unlike Unity.
		/// </summary>
		static void Resolve(Rigidbody2D rb, List<Collider2D> colliders)
		{
			foreach (Collider2D own in rb.GetComponentsInChildren<Collider2D>())
			{
				if (own.isTrigger || !own.enabled) continue;
				foreach (Collider2D other in colliders)
				{
					if (other.isTrigger || other.attachedRigidbody == rb || !Overlaps(own, other, 0f)) continue;
					Bounds a = own.bounds, b = other.bounds;
					float pushX = a.center.x < b.center.x ? b.min.x - a.max.x : b.max.x - a.min.x;
					float pushY = a.center.y < b.center.y ? b.min.y - a.max.y : b.max.y - a.min.y;
					Vector2 v = rb.velocity;
					if (Mathf.Abs(pushX) < Mathf.Abs(pushY))
					{
						rb.position += new Vector2(pushX, 0f);
						if (v.x * pushX < 0f) v.x = 0f;
					}
					else
					{
						rb.position += new Vector2(0f, pushY);
						if (v.y * pushY < 0f) v.y = 0f;
					}
					rb.velocity = v;
				}
			}
		}

		static void SendTriggers(List<Collider2D> colliders)
		{
			var now = new HashSet<KeyValuePair<Collider2D, Collider2D>>();
			for (int i = 0; i < colliders.Count; i++)
				for (int k = i + 1; k < colliders.Count; k++)
				{
					Collider2D a = colliders[i], b = colliders[k];
					if (!a.isTrigger && !b.isTrigger) continue;
					if (a.gameObject == b.gameObject) continue;
					Rigidbody2D ra = a.attachedRigidbody, rb = b.attachedRigidbody;
					if ((ra == null && rb == null) || ra == rb) continue;
					if (Overlaps(a, b, 0f))
						now.Add(new KeyValuePair<Collider2D, Collider2D>(a, b));
				}

			foreach (var pair in now)
				if (!Has(s_Overlaps, pair))
					Send(pair, "OnTriggerEnter2D");
			foreach (var pair in s_Overlaps)
				if (!Has(now, pair))
					Send(pair, "OnTriggerExit2D");
			s_Overlaps.Clear();
			s_Overlaps.UnionWith(now);
		}

		static bool Has(HashSet<KeyValuePair<Collider2D, Collider2D>> set, KeyValuePair<Collider2D, Collider2D> pair)
		{
			return set.Contains(pair) || set.Contains(new KeyValuePair<Collider2D, Collider2D>(pair.Value, pair.Key));
		}

		static void Send(KeyValuePair<Collider2D, Collider2D> pair, string message)
		{
			if (pair.Key != null && pair.Value != null)
				EngineStandIn.SendToGameObject(pair.Key.gameObject, message, pair.Value);
			if (pair.Key != null && pair.Value != null)
				EngineStandIn.SendToGameObject(pair.Value.gameObject, message, pair.Key);
		}
	}
}
