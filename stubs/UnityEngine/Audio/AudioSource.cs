// Stand-in for Unity's UnityEngine.AudioSource, AudioClip and AudioListener: plain state, no sound (engine not available here).
using UnityEngine.Audio;

namespace UnityEngine
{
	public sealed class AudioClip : Object
	{
		float m_Length = 1f;

		/// <summary>A blank clip (Resources placeholder) lasts 1 s.</summary>
		public AudioClip() {}

		public float length { get { return m_Length; } }

		public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
		{
			var clip = new AudioClip();
			clip.name = name;
			clip.m_Length = frequency > 0 ? (float)lengthSamples / frequency : 0f;
			return clip;
		}
	}

	/// <summary>
	/// isPlaying stays true for clip.length / |pitch| seconds of engine time after Play (for ever
	/// when looping) unless stopped.
	/// </summary>
	public sealed class AudioSource : Behaviour
	{
		AudioClip m_Clip;
		bool m_Playing;
		float m_StartTime;

		public AudioClip clip
		{
			get { return m_Clip; }
			set { m_Clip = value; }
		}

		public float volume { get; set; } = 1f;
		public float pitch { get; set; } = 1f;
		public bool loop { get; set; }
		public bool playOnAwake { get; set; } = true;
		public float spatialBlend { get; set; }
		public int priority { get; set; } = 128;
		public AudioMixerGroup outputAudioMixerGroup { get; set; }

		float Duration
		{
			get
			{
				float p = Mathf.Abs(pitch);
				return m_Clip == null ? 0f : (p > 0f ? m_Clip.length / p : float.PositiveInfinity);
			}
		}

		public bool isPlaying
		{
			get
			{
				if (!m_Playing || m_Clip == null)
					return false;
				if (loop)
					return true;
				if (Time.time - m_StartTime >= Duration)
					m_Playing = false;
				return m_Playing;
			}
		}

		public void Play()
		{
			m_Playing = m_Clip != null;
			m_StartTime = Time.time;
		}

		public void Stop()
		{
			m_Playing = false;
		}

		void Awake()
		{
			if (playOnAwake && m_Clip != null)
				Play();
		}
	}

	public sealed class AudioListener : Behaviour
	{
	}
}
