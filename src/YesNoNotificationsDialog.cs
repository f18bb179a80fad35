/*
 * A dialog that fades in on Start and reports yes or no through OnDecisionMade.
 */
using UnityEngine;
using System;

public class YesNoNotificationsDialog : DialogBase
{
	public Action<bool> OnDecisionMade;

	// Use this for initialization
	void Start () 
	{
		this.FadeIn();
	}

	public void UI_OnYES()
	{
		this.OnDecisionMade.Invoke(true);
	}

	public void UI_OnNO()
	{
		this.OnDecisionMade.Invoke(false);
	}
}
