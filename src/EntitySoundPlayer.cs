/*
 * Plays each audio unit on the game's shared mixer group.
 */
using UnityEngine;
using Garvetra.Unity.Audio;

public class  EntitySoundPlayer : IEntitySoundPlayer
{
	public  void PlayAudioUnit(AudioUnit unit)
	{
		unit.Play (GameAudioMixerGroupsData.Instance.GroupGame);
	}

}
