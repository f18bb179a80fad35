/*
 * Lets entities play an AudioUnit through a shared sound player.
 */
using Garvetra.Unity.Audio;
using UnityEngine;

public interface IEntitySoundPlayer
{
    void PlayAudioUnit( AudioUnit unit );
}
