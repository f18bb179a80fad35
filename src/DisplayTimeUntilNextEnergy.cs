/*
 * Shows an mm:ss countdown to the next energy point, refreshed about once a second, and hides
 * HideWhenMaxedOut while energy is full.
 */
using GameData_ns;
using System;
using UnityEngine;
using UnityEngine.UI;

public class DisplayTimeUntilNextEnergy : MonoBehaviour
{
    public Text NextEnergyText;

    public RectTransform HideWhenMaxedOut;

    private float timeAcc;

	void Start ()
    {
        this.updateText();
	}

    private void updateText()
    {
        if (GameDataService.IsEnergyMaxedOut)
        {
            this.HideWhenMaxedOut.gameObject.SetActive(false);
            return;
        }
        this.HideWhenMaxedOut.gameObject.SetActive(true);

        TimeSpan timeUntilEnergyEarn = GameDataService.Instance.NextEnergyEarnTime.Subtract(DateTime.UtcNow);

        if (timeUntilEnergyEarn.TotalSeconds < 0)
        {
            // A past due time is shown as 00:00 instead of a negative countdown.
            timeUntilEnergyEarn = TimeSpan.FromSeconds(0);
        }
        // Minutes are total minutes, not the hour remainder, so 1 h 15 m 30 s shows as 75:30.
        NextEnergyText.text = string.Format("{0:D2}:{1:D2}", Mathf.FloorToInt((float)timeUntilEnergyEarn.TotalMinutes), Mathf.FloorToInt(timeUntilEnergyEarn.Seconds));
    }
	
	// Update is called once per frame
	void Update ()
    {
        // Uses unscaled time so the countdown still ticks when timeScale is 0. Resetting to 0
        // makes each interval slightly over one second.
        timeAcc += Time.unscaledDeltaTime;
        if (timeAcc > 1f)
        {
            timeAcc = 0;
            this.updateText();
        }

    }
}
