/*
 * The wheel of fortune's wheel: a flick spins it (only while the wheel is unlocked, and once per
 * visit), the spin is recorded in the game data and OnRollRegistered is raised; the wheel then
 * slows down, and when it stops the segment (WheelOfFortunePrizeTrigger child) nearest to the
 * Pointer gives the prize, 1..12, through OnDone.
 */
using System;
using GameData_ns;
using TouchScript.Gestures;
using UnityEngine;

public class Wheel : MonoBehaviour
{
    public Action<int> OnDone;
    public Action OnRollRegistered;

    public Transform Pointer;
    public float MaxSpeed = 900f;
    public float Deceleration = 200f;

    private FlickGesture flickGesture;
    private float speed;
    private bool spun;

    void Awake()
    {
        flickGesture = GetComponent<FlickGesture>();
        if (flickGesture != null)
        {
            flickGesture.Flicked += flickGesture_Flicked;
        }
    }

    void OnDestroy()
    {
        if (flickGesture != null)
        {
            flickGesture.Flicked -= flickGesture_Flicked;
        }
    }

    void flickGesture_Flicked(object sender, EventArgs e)
    {
        // A longer flick turns the wheel faster, from half to full speed.
        float strength = Mathf.Clamp(flickGesture.ScreenFlickVector.magnitude / 400f, 0.5f, 1f);
        Spin(strength * UnityEngine.Random.Range(0.85f, 1f));
    }

    public void Spin(float strength)
    {
        if (spun || !GameDataService.Instance.WheelUnlocked)
        {
            return;
        }

        spun = true;
        speed = MaxSpeed * Mathf.Clamp01(strength);
        GameDataService.Instance.RecordWheelSpin();

        if (OnRollRegistered != null)
        {
            OnRollRegistered();
        }
    }

    public float GetSpeedScale()
    {
        return MaxSpeed > 0f ? Mathf.Clamp01(speed / MaxSpeed) : 0f;
    }

    void Update()
    {
        if (speed <= 0f)
        {
            return;
        }

        transform.rotation = transform.rotation * Quaternion.Euler(0f, 0f, -speed * Time.deltaTime);
        speed -= Deceleration * Time.deltaTime;
        if (speed <= 0f)
        {
            speed = 0f;
            if (OnDone != null)
            {
                OnDone(prizeUnderPointer());
            }
        }
    }

    private int prizeUnderPointer()
    {
        WheelOfFortunePrizeTrigger nearest = null;
        float nearestDistance = float.MaxValue;
        foreach (var trigger in GetComponentsInChildren<WheelOfFortunePrizeTrigger>())
        {
            float distance = (trigger.transform.position - Pointer.position).sqrMagnitude;
            if (distance < nearestDistance)
            {
                nearestDistance = distance;
                nearest = trigger;
            }
        }
        return nearest.PrizeId;
    }
}
