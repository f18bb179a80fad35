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
    [NonSerialized]
    public Action OnCountdownCompleted;
    
    /// <summary>
    /// The text is hidden at start and stays hidden until something else enables it.
    /// </summary>
    public void Awake()
    {
        var text = GetComponent<Text>();

        text.enabled = false;
    }
}
