/*
 * Relays a call to animationCallEvent as the OnBirdFlyOver event, and does nothing when there are
 * no subscribers.
 */
using System;
using UnityEngine;

public class BirdEventCaller : MonoBehaviour {

    public event Action OnBirdFlyOver;

    public BirdEventCaller()
    {
    }

    public void animationCallEvent()
    {
        if(OnBirdFlyOver != null) OnBirdFlyOver();
    }
}
