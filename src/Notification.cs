/*
 * The toast NotificationManager shows: displays a text for a given time, then reports that it is
 * done so the manager can show the next one or remove it.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class Notification : MonoBehaviour
{
	public Text NotificationText;

	/// <summary>Set by the manager so a shown toast can be hidden by tag.</summary>
	public string Tag;

	public event Action OnComplete;

	float timeLeft;
	bool showing;

	void Awake()
	{
		// Toasts stay up across scene loads, like the manager that shows them.
		DontDestroyOnLoad(gameObject);
		if (NotificationText == null) {
			NotificationText = GetComponentInChildren<Text>();
		}
	}

	public void Notify(string text, float displayTime)
	{
		if (NotificationText != null) {
			NotificationText.text = text;
		}
		timeLeft = displayTime;
		showing = true;
		gameObject.SetActive(true);
	}

	/// <summary>Ends the shown toast now.</summary>
	public void ForceComplete()
	{
		if (showing) {
			complete();
		}
	}

	void Update()
	{
		if (!showing) {
			return;
		}
		timeLeft -= Time.unscaledDeltaTime;
		if (timeLeft <= 0f) {
			complete();
		}
	}

	void complete()
	{
		showing = false;
		if (OnComplete != null) {
			OnComplete();
		}
	}
}
