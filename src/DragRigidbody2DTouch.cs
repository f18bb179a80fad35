/*
 * Touch handling of a level button on the map: a tap on the button (a TapGesture on the same
 * object, added when missing) raises OnTapped.
 */
using System;
using TouchScript.Gestures;
using UniExtensions;
using UnityEngine;

public class DragRigidbody2DTouch : MonoBehaviour
{
    public event Action OnTapped;

    private TapGesture tapGesture;

    void Awake()
    {
        tapGesture = gameObject.DefaultComponent<TapGesture>();
        tapGesture.Tapped += tapGesture_Tapped;
    }

    void OnDestroy()
    {
        if (tapGesture != null)
        {
            tapGesture.Tapped -= tapGesture_Tapped;
        }
    }

    void tapGesture_Tapped(object sender, EventArgs e)
    {
        if (OnTapped != null)
        {
            OnTapped();
        }
    }
}
