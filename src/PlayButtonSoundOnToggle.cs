using UnityEngine;

/// <summary>
/// If there is a ToggleGroup present, it means we only play the sound when the toggle was activated.
/// Otherwise, the same logic as with <see cref="PlayButtonSoundOnClick"/> applies.
/// </summary>
[RequireComponent(typeof(UnityEngine.UI.Toggle))]
public class PlayButtonSoundOnToggle : MonoBehaviour 
{
	UnityEngine.UI.Toggle toggle;

	void Awake()
	{
        toggle = GetComponent<UnityEngine.UI.Toggle>();
        // Loads the click sound up front so the first toggle doesn't wait on it.
        PlayButtonSoundOnClick.Preload();
	}

	/// <summary>
	/// Listener is removed in OnDisable, so re-enabling never adds it twice.
	/// </summary>
	void OnEnable()
	{
		toggle.onValueChanged.AddListener(valueChanged);
	}

	void OnDisable()
	{
		toggle.onValueChanged.RemoveListener(valueChanged);
	}

	void valueChanged(bool value)
	{
		// In a group, switching one toggle also turns another off; only the one turned on plays,
		// so each switch sounds once.
		if (toggle.group != null)
		{
			if (value)
				PlayButtonSoundOnClick.PlaySound();
		}
		else PlayButtonSoundOnClick.PlaySound();
	}
}
