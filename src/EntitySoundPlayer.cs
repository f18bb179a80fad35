using UnityEngine;
using Garvetra.Unity.Audio;
using Garvetra.Unity.Controllers;

public class  EntitySoundPlayer : IEntitySoundPlayer
{
	public  void PlayAudioUnit(AudioUnit unit)
	{
		unit.Play (GameAudioMixerGroupsData.Instance.GroupGame);
	}

}
