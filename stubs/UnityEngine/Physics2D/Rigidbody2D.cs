// Stand-in for Unity's UnityEngine.Rigidbody2D, SpringJoint2D and their enums: velocity, forces and springs integrated each fixed step (engine not available here).
namespace UnityEngine
{
	public enum ForceMode2D { Force = 0, Impulse = 1 }

	[System.Flags]
	public enum RigidbodyConstraints2D { None = 0, FreezePositionX = 1, FreezePositionY = 2, FreezeRotation = 4, FreezePosition = 3, FreezeAll = 7 }

	public enum RigidbodyInterpolation2D { None = 0, Interpolate = 1, Extrapolate = 2 }

	/// <summary>
	/// Each fixed step (see Physics2D): gravity, forces and springs change the velocity, drag slows
	/// it, and it moves the transform; a kinematic or sleeping body is not moved.
	/// </summary>
	public sealed class Rigidbody2D : Component
	{
		internal Vector2 m_Force;
		bool m_Sleeping;

		public Vector2 velocity { get; set; }
		public float gravityScale { get; set; } = 1f;
		public float mass { get; set; } = 1f;
		public float drag { get; set; }
		public bool isKinematic { get; set; }
		public RigidbodyConstraints2D constraints { get; set; }
		public RigidbodyInterpolation2D interpolation { get; set; }

		public Vector2 position
		{
			get { return new Vector2(transform.position.x, transform.position.y); }
			set { transform.position = new Vector3(value.x, value.y, transform.position.z); }
		}

		public void AddForce(Vector2 force) { AddForce(force, ForceMode2D.Force); }

		public void AddForce(Vector2 force, ForceMode2D mode)
		{
			if (isKinematic) return;
			m_Sleeping = false;
			if (mode == ForceMode2D.Impulse)
				velocity += force / mass;
			else
				m_Force += force;
		}

		public void Sleep() { m_Sleeping = true; }
		public void WakeUp() { m_Sleeping = false; }

		static Rigidbody2D() { Physics2D.EnsureHooked(); }

		internal void Step(float dt)
		{
			if (isKinematic || m_Sleeping)
			{
				m_Force = Vector2.zero;
				return;
			}
			Vector2 v = velocity + (Physics2D.gravity * gravityScale + m_Force / mass) * dt;
			m_Force = Vector2.zero;
			v *= 1f / (1f + dt * drag);
			if ((constraints & RigidbodyConstraints2D.FreezePositionX) != 0) v.x = 0f;
			if ((constraints & RigidbodyConstraints2D.FreezePositionY) != 0) v.y = 0f;
			velocity = v;
			position += v * dt;
		}
	}

	public abstract class Joint2D : Behaviour
	{
		public Rigidbody2D connectedBody { get; set; }
	}

	public abstract class AnchoredJoint2D : Joint2D
	{
		public Vector2 anchor { get; set; }
		public Vector2 connectedAnchor { get; set; }
	}

	/// <summary>A damped spring between the anchor and the connected anchor (a world point when no body is connected).</summary>
	public sealed class SpringJoint2D : AnchoredJoint2D
	{
		public float distance { get; set; } = 1f;
		public float dampingRatio { get; set; }
		public float frequency { get; set; } = 1f;

		internal void Apply()
		{
			Rigidbody2D body = GetComponent<Rigidbody2D>();
			if (body == null) return;
			Vector2 a = (Vector2)transform.TransformPoint(anchor);
			Vector2 b = connectedBody != null ? (Vector2)connectedBody.transform.TransformPoint(connectedAnchor) : connectedAnchor;
			Vector2 d = b - a;
			float len = d.magnitude;
			if (len < 1e-6f) return;
			Vector2 dir = d / len;
			float omega = 2f * Mathf.PI * frequency;
			Vector2 relVel = (connectedBody != null ? connectedBody.velocity : Vector2.zero) - body.velocity;
			float stiffness = body.mass * omega * omega;
			float damping = 2f * body.mass * dampingRatio * omega;
			Vector2 force = dir * (stiffness * (len - distance) + damping * Vector2.Dot(relVel, dir));
			body.AddForce(force);
			if (connectedBody != null)
				connectedBody.AddForce(-force);
		}
	}
}
