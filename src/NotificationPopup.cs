/*
 * A dialog that shows a notification message; Setup sets its text.
 */
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;

public class NotificationPopup : DialogBase {

	public Text NotificationText;

	public void Setup(string text)
	{
		NotificationText.text = text;
	}
}
