/*
 * An asset that holds the gameplay sounds. Roll start, roll end, win and death are one-shot
 * AudioUnits. Fire is a looping GameAudio, and its volume is read from VolumeCurve after the
 * entity count is mapped from the VolumeMinEntityCount–VolumeMaxEntityCount range onto 0–1.
 */
using System;
using Garvetra.Unity.Audio;
using UnityEngine;

[CreateAssetMenu]
public class GameSoundManagerData : ScriptableObject
{
    public AudioUnit RollStart;
    public AudioUnit RollEnd;
    public AudioUnit WinEat;
    public AudioUnit Die;
    public GameAudio Fire;

    [Serializable]
    public class GameAudio
    {
        public AudioClip Clip;
        [Tooltip("X axis of this curve corresponds to VolumeMinEntityCount-VolumeMaxEntityCount range.")]
        public AnimationCurve VolumeCurve = new AnimationCurve(new Keyframe[] { new Keyframe(0f, 0.5f), new Keyframe(1f, 1f) });
        public int VolumeMaxEntityCount = 8;
        public int VolumeMinEntityCount = 1;
    }
}
