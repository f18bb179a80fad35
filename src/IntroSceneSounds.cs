/*
 * Plays configured clips for intro-scene animation steps. Each public method plays one
 * AnimationAudio, routed to the UI mixer group.
 */
using UnityEngine;
using System;

public class IntroSceneSounds : MonoBehaviour
{
  [Serializable]
  public class AnimationAudio
  {
    public AudioClip Clip;
    [Range(0, 1)]
    public float Volume = 1;

    public void Play()
    {
      // The source returned by SoundManager2D is routed to the UI mixer group right after playback
      // starts.
      var mapPlayerSource = SoundManager2D.playOneShotSoundPitch_GetSource(Clip, 1, Volume);
      mapPlayerSource.outputAudioMixerGroup = GameAudioMixerGroupsData.Instance.GroupUI;
    }
  }

  public AnimationAudio FadeOut;
  public AnimationAudio LogoFadeIn;
  public AnimationAudio LogoRingFadeIn;

  public void PlayFadeOut()
  {
    FadeOut.Play();
  }

  public void PlayLogoFadeIn()
  {
    LogoFadeIn.Play();
  }

  public void PlayLogoRingFadeIn()
  {
    LogoRingFadeIn.Play();
  }
}
