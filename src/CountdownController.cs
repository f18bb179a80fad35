/*
 * Runs a three-second countdown on this object's Text. Awake hides the text, and Begin starts a
 * coroutine that shows 3, 2 and 1, playing the first sound on each step when it is set. It then
 * plays the second sound, hides the text and raises OnCountdownCompleted.
 */
using System;
using Garvetra.Unity;
using Garvetra.Unity.Audio;
using Garvetra.Unity.Localization;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class CountdownController : MonoBehaviour {
    public AudioUnit Audio_Countdown1;
    public AudioUnit Audio_Countdown2;
    /// <summary>
    /// Not serialized, so it is assigned from code; when null, the countdown ends without a
    /// callback.
    /// </summary>
    [NonSerialized]
    public Action OnCountdownCompleted;
    
    public void Awake()
    {
        var text = GetComponent<Text>();

        text.enabled = false;
    }

    /// <summary>
    /// Shows 3, 2, 1, a second each with the first sound, then plays the second sound, hides the
    /// text and calls OnCountdownCompleted.
    /// </summary>
    public void Begin()
    {
        StartCoroutine(countdown());
    }

    System.Collections.IEnumerator countdown()
    {
        var text = GetComponent<Text>();
        text.enabled = true;
        for (int i = 3; i > 0; i--)
        {
            text.text = i.ToString();
            if (Audio_Countdown1 != null)
                Audio_Countdown1.Play();
            yield return new WaitForSeconds(1f);
        }
        if (Audio_Countdown2 != null)
            Audio_Countdown2.Play();
        text.enabled = false;
        if (OnCountdownCompleted != null)
            OnCountdownCompleted();
    }
}
