/*
 * Sound player that does nothing: PlayAudioUnit ignores every unit.
 */
using Garvetra.Unity.Audio;

public struct EntitySoundPlayerDummy : IEntitySoundPlayer
{
  public void PlayAudioUnit(AudioUnit unit)
  {
  }
}
