// Stand-in for Unity's UnityEngine.ParticleSystem and ParticleSystemRenderer: plain state, no particles are simulated (engine not available here).
namespace UnityEngine
{
	/// <summary>
	/// Alive from Play until duration seconds of engine time have passed (for ever when looping)
	/// while emission is on; it counts one particle while alive.
	/// </summary>
	public sealed class ParticleSystem : Component
	{
		bool m_Playing;
		float m_StartTime;

		public float duration { get; set; } = 5f;
		public bool loop { get; set; } = true;
		public bool playOnAwake { get; set; } = true;
		public bool enableEmission { get; set; } = true;

		public bool isPlaying
		{
			get
			{
				if (m_Playing && !loop && Time.time - m_StartTime >= duration)
					m_Playing = false;
				return m_Playing;
			}
		}

		public int particleCount { get { return IsAlive() ? 1 : 0; } }

		public void Play() { Play(true); }

		public void Play(bool withChildren)
		{
			m_Playing = true;
			m_StartTime = Time.time;
			if (withChildren)
				foreach (ParticleSystem child in GetComponentsInChildren<ParticleSystem>())
					if (child != this) child.Play(false);
		}

		public void Stop()
		{
			m_Playing = false;
		}

		public bool IsAlive()
		{
			return isPlaying && enableEmission;
		}

		void Awake()
		{
			if (playOnAwake)
				Play(false);
		}
	}

	public sealed class ParticleSystemRenderer : Renderer {}
}
