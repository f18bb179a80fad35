/*
 * Plays 2D (non-positional) sounds on AudioSources of one hidden object kept across scenes: one-shot
 * sounds on a small ring of sources, looping sounds on one source per id.
 */
using System.Collections.Generic;
using UnityEngine;

public static class SoundManager2D
{
	const int oneShotSourceCount = 8;

	static GameObject host;
	static AudioSource[] oneShotSources;
	static int nextOneShotSource;
	static Dictionary<string, AudioSource> loopingSources = new Dictionary<string, AudioSource>();

	public static void Initialize()
	{
		if (host != null) {
			return;
		}
		host = new GameObject("SoundManager2D");
		host.hideFlags = HideFlags.HideInHierarchy;
		Object.DontDestroyOnLoad(host);
		oneShotSources = new AudioSource[oneShotSourceCount];
		for (int i = 0; i < oneShotSourceCount; i++) {
			oneShotSources[i] = newSource();
		}
		nextOneShotSource = 0;
		loopingSources.Clear();
	}

	static AudioSource newSource()
	{
		AudioSource source = host.AddComponent<AudioSource>();
		source.playOnAwake = false;
		source.spatialBlend = 0f;
		return source;
	}

	/// <summary>Plays the clip once; the source is returned so the caller can route it.</summary>
	public static AudioSource playOneShotSoundPitch_GetSource(AudioClip clip, float pitch, float volume)
	{
		Initialize();
		AudioSource source = oneShotSources[nextOneShotSource];
		nextOneShotSource = (nextOneShotSource + 1) % oneShotSourceCount;
		source.Stop();
		source.outputAudioMixerGroup = null;
		source.loop = false;
		source.clip = clip;
		source.pitch = pitch;
		source.volume = volume;
		source.Play();
		return source;
	}

	/// <summary>Starts the loop with this id, or only sets its clip and volume if it already plays.</summary>
	public static AudioSource playLoopingSound(AudioClip clip, string id, int priority, float volume)
	{
		Initialize();
		AudioSource source;
		if (!loopingSources.TryGetValue(id, out source) || source == null) {
			source = newSource();
			loopingSources[id] = source;
		}
		source.loop = true;
		source.priority = priority;
		source.volume = volume;
		if (source.clip != clip || !source.isPlaying) {
			source.clip = clip;
			source.Play();
		}
		return source;
	}

	public static void stopLoopingSound(string id)
	{
		AudioSource source;
		if (loopingSources.TryGetValue(id, out source)) {
			loopingSources.Remove(id);
			if (source != null) {
				source.Stop();
				Object.Destroy(source);
			}
		}
	}
}
