/*
 * Plays background music on two AudioSources that take turns. A new clip fades in on the idle
 * source while the playing one fades out, and then the two swap roles. Each clip that starts also
 * sets a timer that fires one crossfade-length before the clip ends and asks OnRequestClip for the
 * next clip, or repeats the current clip. A request that arrives during a crossfade is held in
 * nextTransition and runs when that crossfade finishes, but only if it came from PlayMusic.
 */
using UnityEngine;
using System.Collections;
using DG.Tweening;
using Garvetra.Unity;

/// <summary>
/// Manages music crossfades.
/// </summary>
public class MusicManager : GarvetraBehaviourSingleton<MusicManager>
{

    #region Inner Types
    /// <summary>
    /// A queued crossfade request: the target clip, the fade length in seconds, and whether the
    /// end-of-track timer made it.
    /// </summary>
    private struct Transition
    {
        public float CrossfadeTime;
        public AudioClip Clip;
        public bool InternalCall;

        public Transition(AudioClip clip, float crossfadeTime, bool internalCall)
        {
            this.CrossfadeTime = crossfadeTime;
            this.Clip = clip;
            this.InternalCall = internalCall;
        }
    }

    #endregion

    #region Public Members
    /// <summary>
    /// Called when a track nears its end to choose the next clip; when it is null, the current clip
    /// plays again.
    /// </summary>
    public OnRequestClipHandler OnRequestClip;
    #endregion

    #region Private Members
    /// <summary>
    /// The audible source, always source1 or source2; it is null before the first play and after
    /// StopMusic.
    /// </summary>
    private AudioSource currentSource;
    private AudioSource source1;
    private AudioSource source2;
    /// <summary>
    /// True from the start of crossfade until the incoming source reaches full volume; while true,
    /// playClip queues requests instead of starting another fade.
    /// </summary>
    private bool crossfading = false;
    private float defaultCrossfadeTime = 2;
    /// <summary>
    /// Set when PlayMusic is called during a crossfade, so the completion handler goes straight on
    /// to nextTransition.
    /// </summary>
    private bool forceCrossfade;
    private Coroutine internalCrossfadeCoroutine;

    /// <summary>
    /// Each request overwrites this, so only the newest one waiting behind a crossfade survives.
    /// </summary>
    private Transition? nextTransition;
    #endregion

    #region MonoBehaviour
    private void Awake()
    {
        this.source1 = this.gameObject.AddComponent<AudioSource>();
        this.source2 = this.gameObject.AddComponent<AudioSource>();
        this.source1.outputAudioMixerGroup = GameAudioMixerGroupsData.Instance.GroupMusic;
        this.source2.outputAudioMixerGroup = GameAudioMixerGroupsData.Instance.GroupMusic;
        this.source1.spatialBlend = 0;
        this.source2.spatialBlend = 0;
        // source2 starts silent so the first crossfade into it fades up from zero.
        source2.volume = 0;
    }
    #endregion

    #region Internal Crossfade Methods
    private void playClip(AudioClip clip, bool internalCall, float crossfadeTime)
    {
        // When nothing is playing, the clip starts at once on source1 with no fade.
        if (currentSource == null || !this.currentSource.isPlaying)
        {
            if (currentSource == null)
            {
                // After StopMusic source1 may be faded out or still fading: it plays at full volume.
                source1.DOKill();
                source1.volume = 1;
            }
            source1.clip = clip;
            source1.Play();
            currentSource = source1;
            // With a 60 s clip and the 2 s default, the next crossfade begins after 58 s.
            this.internalCrossfadeCoroutine = StartCoroutine(waitForTrackEndAndCrossfade(this.source1.clip.length - defaultCrossfadeTime));
        }
        else
        {
            nextTransition = new Transition(clip, crossfadeTime, internalCall);
            if (!crossfading)
            {
                crossfade(nextTransition.Value);
            }
            else if (!internalCall)
            {
                // Requests from the timer just replace nextTransition, but a PlayMusic request
                // must also play once the current fade ends.
                forceCrossfade = true;
            }
        }
    }

    public AudioClip GetCurrentClip()
    {
        if (currentSource == null)
        {
            return null;
        }
        return currentSource.clip;
    }
    
    private void crossfade(Transition transition)
    {
        // The incoming clip always goes on whichever source is not current.
        var newSource = currentSource == source1 ? source2 : source1;
        newSource.clip = transition.Clip;
        crossfading = true;
        newSource.Play();

        if (this.internalCrossfadeCoroutine != null)
        {
            // Cancels the previous clip's timer so that only the new clip's end triggers the next
            // change.
            this.StopCoroutine(this.internalCrossfadeCoroutine);
        }

        // For a 30 s clip and a 3 s fade, the timer waits 27 s.
        this.internalCrossfadeCoroutine = StartCoroutine(waitForTrackEndAndCrossfade(newSource.clip.length - transition.CrossfadeTime));

        // Killing the tweens in flight keeps two fades from driving the same volume at once.
        currentSource.DOKill();
        currentSource.DOFade(0, transition.CrossfadeTime).SetEase(Ease.Linear);

        newSource.DOKill();
        newSource.DOFade(1, transition.CrossfadeTime).SetEase(Ease.Linear).OnComplete(() =>
        {
            crossfading = false;
            // currentSource still refers to the outgoing source here, so that source is stopped
            // before the swap.
            currentSource.Stop();
            currentSource = newSource;
            if (forceCrossfade)
            {
                forceCrossfade = false;
                if (nextTransition.HasValue)
                {
                    crossfade(nextTransition.Value);
                }
            }
        });
    }

    private IEnumerator waitForTrackEndAndCrossfade(float waitTime)
    {
        yield return new WaitForSeconds(waitTime);
        AudioClip clip;
        if (OnRequestClip != null)
        {
            clip = OnRequestClip();
        }
        else
        {
            clip = currentSource.clip;
        }
        // Passed as an internal call, so it never sets forceCrossfade.
        playClip(clip, true, defaultCrossfadeTime);
    }

    /// <summary>
    /// Plays the Music.
    /// </summary>
    /// <param name="clip">The AudioClip to be played</param>
    public void PlayMusic(AudioClip clip)
    {
        playClip(clip, false, defaultCrossfadeTime);
    }

    /// <summary>
    /// Plays the Music.
    /// </summary>
    /// <param name="clip">The AudioClip to be played.</param>
    /// <param name="crossfadeTime">The crossfade time.</param>
    public void PlayMusic(AudioClip clip, float crossfadeTime)
    {
        playClip(clip, false, crossfadeTime);
    }

    /// <summary>
    /// Stops the current music.
    /// </summary>
    public void StopMusic()
	{
		if (currentSource != null)
		{
			// Both sources fade out and stop, and the end-of-track crossfade and any crossfade under
			// way end, so the music stays stopped until it is played again.
			if (this.internalCrossfadeCoroutine != null)
			{
				this.StopCoroutine(this.internalCrossfadeCoroutine);
			}
			foreach (AudioSource source in new[] { source1, source2 })
			{
				source.DOKill();
				source.DOFade(0, defaultCrossfadeTime).SetEase(Ease.Linear).OnComplete(source.Stop);
			}
			// Clearing both flags lets the next playClip call start fresh on source1.
			crossfading = forceCrossfade = false;
			currentSource = null;
		}
	}
    #endregion

    #region Delegates
    public delegate AudioClip OnRequestClipHandler();
    #endregion
}
