/*
 * Shows either a win screen or a lose screen when the scene starts, picked by WhatToFeedIn in the
 * inspector. Each screen is given the Main Camera and Camera FX found by name, button callbacks
 * that only log, and fixed sample values for Display.
 */
using UnityEngine;

public class GameControllerDummy : MonoBehaviour
{
	private void Start()
	{
		switch(WhatToFeedIn)
		{
			case WinOrLose.win:
				var winScreenGameObject = Instantiate(winScreenPrefab);
				var winScreen = winScreenGameObject.GetComponent<WinScreen>();

				winScreen.SetCameras(
					GameObject.Find("Main Camera").GetComponent<Camera>(),
					GameObject.Find("Camera FX").GetComponent<Camera>());


				var starCount = 2;
				var coinCount = 1;
				var newCollectibles = 1;

				winScreen.OnMainMenuClicked = () =>
				{
					Debug.Log("Main menu button pressed!");
				};

				winScreen.OnNextLevelClicked = () =>
				{
					Debug.Log("Next level button pressed!");
				};

				winScreen.OnRestartClicked = () =>
				{
					Debug.Log("Restart button pressed!");
				};

				// Sample scores are computed from the counts: 2 stars give 2 * 50 = 100, 1 coin
				// gives (20 - 1) * 10 = 190, and 1 collectible gives (10 - 1) * 50 = 450.
				winScreen.Display(starCount, starCount * 50, coinCount, (20 - coinCount) * 10, newCollectibles, (10 - newCollectibles) * 50, 7, 700);				

				break;
			case WinOrLose.lose:
				var loseScreenGameObject = Instantiate(loseScreenPrefab);
				var loseScreen = loseScreenGameObject.GetComponent<LoseScreen>();

				loseScreen.SetCameras(
					GameObject.Find("Main Camera").GetComponent<Camera>(),
					GameObject.Find("Camera FX").GetComponent<Camera>());

				loseScreen.OnMainMenuClicked = () =>
				{
					Debug.Log("Main menu button pressed!");
				};

				loseScreen.OnRestartClicked = () =>
				{
					Debug.Log("Restart button pressed!");
				};

				loseScreen.Display("" + 5);	
				break;
		}
	}

	public enum WinOrLose
	{
		win,
		lose
	}

	public GameObject winScreenPrefab;
	public GameObject loseScreenPrefab;

	public WinOrLose WhatToFeedIn;
}
