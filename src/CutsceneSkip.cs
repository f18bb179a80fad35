/*
 * Forwards the skip button's click to the handler assigned to OnSkipCutscene.
 */
using System;
using UnityEngine;

public class CutsceneSkip : MonoBehaviour {

	public System.Action OnSkipCutscene;

	public void _button_skipCutscene() {
		if(OnSkipCutscene != null) {
			OnSkipCutscene();
		}
	}
}
