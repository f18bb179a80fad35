// Stand-in for the Android immersive-mode plug-in component (hides the system bars on a device).
// There is no device here: it only stays alive across scenes, as the plug-in's object does.
using UnityEngine;

public class ImmersiveModeEnabler : MonoBehaviour
{
	void Awake()
	{
		DontDestroyOnLoad(gameObject);
	}
}
