// Stand-in for Unity's UnityEngine.Audio (AudioMixer, AudioMixerGroup, AudioMixerSnapshot): plain state (engine not available here).
using System.Collections.Generic;

namespace UnityEngine.Audio
{
	/// <summary>
	/// Keeps exposed parameter values and the snapshot last transitioned to. A snapshot is made on
	/// first lookup by name, since the stand-in has no mixer asset to read them from.
	/// </summary>
	public class AudioMixer : Object
	{
		readonly Dictionary<string, float> m_Floats = new Dictionary<string, float>();
		readonly Dictionary<string, AudioMixerSnapshot> m_Snapshots = new Dictionary<string, AudioMixerSnapshot>();

		public AudioMixer() {}

		/// <summary>The snapshot most recently transitioned to (stand-in state; not a Unity member).</summary>
		internal AudioMixerSnapshot CurrentSnapshot { get; set; }

		public bool SetFloat(string name, float value)
		{
			m_Floats[name] = value;
			return true;
		}

		public bool GetFloat(string name, out float value)
		{
			return m_Floats.TryGetValue(name, out value);
		}

		public AudioMixerSnapshot FindSnapshot(string name)
		{
			if (name == null)
				return null;
			AudioMixerSnapshot snapshot;
			if (!m_Snapshots.TryGetValue(name, out snapshot) || snapshot == null)
			{
				snapshot = new AudioMixerSnapshot();
				snapshot.name = name;
				snapshot.audioMixer = this;
				m_Snapshots[name] = snapshot;
			}
			return snapshot;
		}
	}

	public class AudioMixerGroup : Object
	{
		public AudioMixerGroup() {}

		public AudioMixer audioMixer { get; set; }
	}

	public class AudioMixerSnapshot : Object
	{
		public AudioMixerSnapshot() {}

		public AudioMixer audioMixer { get; set; }

		public void TransitionTo(float timeToReach)
		{
			if (audioMixer != null)
				audioMixer.CurrentSnapshot = this;
		}
	}
}
