/*
 * Keeps the mini-game's point counter and builds its end screen. ShowWinScreen instantiates the
 * WinScreen prefab stretched over this object and shows the collected points. When next level is
 * clicked it calls next with those points.
 */
using Garvetra.Unity;
using GameData_ns;
using UnityEngine;
using UnityEngine.UI;

public class MinigameGUI : MonoBehaviour 
{
	public Text PointCounter;
	private int pointsCollected;
	public GameObject WinScreen;

	private void Start()
	{
		HeyzapAds.Instance.FetchRewarded();
	}

	public void UpdatePoints(int points)
	{
		pointsCollected = points;
		PointCounter.text = points.ToString();
	}

	public delegate void TapHandler(int points);

	public void ShowWinScreen(Camera gameCamera, Camera fxCamera, TapHandler next)
	{
		bool doubledEarnings = false;

		GameObject winCanvas = Instantiate(WinScreen);
		winCanvas.transform.SetParent(transform);
		RectTransform rt = winCanvas.GetComponent<RectTransform>();
		rt.anchoredPosition3D = Vector3.zero;
		rt.anchorMin = Vector2.zero;
		rt.anchorMax = Vector2.one;
		rt.offsetMin = Vector2.zero;
		rt.offsetMax = Vector2.zero;

		winCanvas.SetActive(true);

		MiniWinScreen winScreen = winCanvas.GetComponent<MiniWinScreen>();
		winScreen.SetCameras(gameCamera, fxCamera);
		// Both lambdas capture doubledEarnings, so if the double-earnings callback fires before
		// the click, 15 points become 30.
		winScreen.OnNextLevelClicked = () => 
			{ 
				if(doubledEarnings) 
				{
					next(pointsCollected*2);
				}
				else
				{
					next(pointsCollected);
				}
			};

		Debug.Log("Sending points collected as " + pointsCollected);
		winScreen.Display(pointsCollected, pointsCollected);

		winScreen.OnDoubleEarnings = () =>
			{
				doubledEarnings = true;
			};
	}
}
