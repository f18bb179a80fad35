using System;
using UnityEngine;

/// <summary>
/// Receives the animation events of the animator on this object (event function
/// "AnimationEventTriggered") and hands each on to OnAnimationEvent.
/// </summary>
public class AnimationEventListener : MonoBehaviour
{
    public Action OnAnimationEvent;

    public void AnimationEventTriggered()
    {
        if (OnAnimationEvent != null)
            OnAnimationEvent();
    }
}
