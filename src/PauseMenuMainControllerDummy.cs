/*
 * Instantiates the pause menu prefab at start and wires its home and play buttons to log messages,
 * so the menu can be tried on its own.
 */
using UnityEngine;

public class PauseMenuMainControllerDummy : MonoBehaviour
{
	public GameObject PauseMenuPrefab;
	private GameObject pause;

	// Use this for initialization
	void Start()
	{
		pause = Instantiate(PauseMenuPrefab);
		var pauseReference = pause.GetComponent<PauseMenu>();

		pauseReference.OnHomeButton = () =>
		{
			Debug.Log("Home button pressed!");
		};

		pauseReference.OnPlayButton = () =>
		{
			Debug.Log("Play button pressed!");
		};
	}
}
