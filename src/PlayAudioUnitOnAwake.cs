/*
 * Plays the assigned AudioUnit once on Awake: at once when delay is zero, otherwise delayed
 * through the shared CoroutineHelper instance.
 */
using Garvetra;
using Garvetra.Unity;
using Garvetra.Unity.Audio;
using UnityEngine;

public class PlayAudioUnitOnAwake : MonoBehaviour
{
    public AudioUnit Unit;
    [Range(0, 2)]
    public float delay;

    private void Awake()
    {
        if (delay == 0)
            Unit.Play();
        else
        {
            
            Unit.PlayWithDelay(CoroutineHelper.Instance, delay);
        }
    }
}
