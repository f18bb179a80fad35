/*
 * A sound asset: one of its clips, picked at random, played at its volume and a pitch within its
 * range through SoundManager2D, into its mixer group unless the caller names another.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.Audio;

namespace Garvetra.Unity.Audio
{
	[CreateAssetMenu]
	public class AudioUnit : ScriptableObject
	{
		public AudioClip[] Clips = new AudioClip[0];
		[Range(0, 1)]
		public float Volume = 1f;
		public float PitchMin = 1f;
		public float PitchMax = 1f;
		public AudioMixerGroup Group;

		/// <summary>Plays one clip; pitch multiplies the unit's own pitch.</summary>
		public void Play(AudioMixerGroup group = null, float pitch = 1f)
		{
			if (Clips == null || Clips.Length == 0) {
				return;
			}
			AudioClip clip = Clips[Random.Range(0, Clips.Length)];
			AudioSource source = SoundManager2D.playOneShotSoundPitch_GetSource(clip, pitch * Random.Range(PitchMin, PitchMax), Volume);
			source.outputAudioMixerGroup = group != null ? group : Group;
		}

		/// <summary>Plays after delay seconds, on a coroutine of host.</summary>
		public void PlayWithDelay(MonoBehaviour host, float delay)
		{
			host.StartCoroutine(playAfter(delay));
		}

		IEnumerator playAfter(float delay)
		{
			yield return new WaitForSeconds(delay);
			Play();
		}
	}
}
