/*
 * Shows either the community win screen or the lose screen when the scene starts, picked by
 * WhatToFeedIn in the inspector. Both screens get the Main Camera and Camera FX found by name,
 * main menu and restart callbacks that only log, and sample values for Display.
 */
using UnityEngine;

public class WinScreenCommunityControllerDummy : MonoBehaviour
{
    public enum WinOrLose
    {
        win,
        lose
    }

    public GameObject winScreenPrefab;
    public GameObject loseScreenPrefab;

    public WinOrLose WhatToFeedIn;

    // Use this for initialization
    void Start()
    {
        switch (WhatToFeedIn)
        {
            case WinOrLose.win:
                var winScreenGameObject = Instantiate(winScreenPrefab);
                var winScreen = winScreenGameObject.GetComponent<CommunityWinScreen>();

                // GameObject.Find returns null when no object has the name, so both cameras must
                // exist in the scene or GetComponent throws a NullReferenceException.
                winScreen.SetCameras(
                    GameObject.Find("Main Camera").GetComponent<Camera>(),
                    GameObject.Find("Camera FX").GetComponent<Camera>());
                
                var yourStarCount = 2;
                var yourTime = 1;
                var yourMoveCount = 1;

                winScreen.OnMainMenuClicked = () =>
                {
                    Debug.Log("Main menu button pressed!");
                };

                winScreen.OnRestartClicked = () =>
                {
                    Debug.Log("Restart button pressed!");
                };

                // The sample values go in as star count, time and move count, followed by 7.
                winScreen.Display(yourStarCount, yourTime, yourMoveCount, 7);
                    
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

                // The lose screen takes a string here, so concatenation turns the number 5 into
                // the text 5.
                loseScreen.Display("" + 5);
                break;
        }
    }
}
