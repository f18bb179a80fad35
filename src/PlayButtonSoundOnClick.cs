/*
 * Plays the standard UI click when its Button is clicked; the click sound is loaded once and can
 * be played from code as well.
 */
using Garvetra.Unity.Audio;
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Button))]
public class PlayButtonSoundOnClick : MonoBehaviour
{
	const string clickSoundResource = "Sounds/ButtonClick";

	static AudioUnit clickSound;

	public static void Preload()
	{
		if (clickSound == null) {
			clickSound = Resources.Load<AudioUnit>(clickSoundResource);
		}
	}

	public static void PlaySound()
	{
		Preload();
		if (clickSound != null) {
			GameAudioMixerGroupsData mixer = GameAudioMixerGroupsData.Instance;
			clickSound.Play(mixer != null ? mixer.GroupUI : null);
		}
	}

	void Awake()
	{
		Preload();
	}

	void OnEnable()
	{
		GetComponent<Button>().onClick.AddListener(PlaySound);
	}

	void OnDisable()
	{
		GetComponent<Button>().onClick.RemoveListener(PlaySound);
	}
}
