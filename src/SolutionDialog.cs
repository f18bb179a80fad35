/*
 * Shows a solution replay with a caption. Awake wires the SolutionPlayer on the same object to a
 * target rect. Display loads the level given earlier through SetLevelData and plays the commands
 * it is passed. Hiding the dialog destroys its whole root object.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using System;

public class SolutionDialog : DialogBase
{
    [NonSerialized]
    public SolutionPlayer Player;
    public RectTransform PlayerTargetTransform;
    public Text textField;

    private IEnumerator WaitForLoaded(Action action)
    {
        yield return null;
        yield return null;
        action.Invoke();
    }

    protected override void Awake()
    {
        base.Awake();
        Player = GetComponent<SolutionPlayer>();
        Player.SetTargetRectTransform(PlayerTargetTransform);
        FadeIn(null);
    }

    public void Display(string text, List<CharacterMovementQueue.Command> solutionData)
    {
        // The object is activated first because a coroutine cannot start on an inactive
        // GameObject. LoadLevel must run before playback, since the played character is created
        // during the load.
        gameObject.SetActive(true);
        textField.text = text;
        StartCoroutine(WaitForLoaded(() => {
            Player.fadeInComplete = true;
        }));
        Player.LoadLevel();
        Player.PlaybackCharacterMovement(solutionData);
    }
    
    public void SetCameras(Camera cameraUI)
    {
        GetComponentInParent<Canvas>().worldCamera = cameraUI;
        Player.SetCameras(cameraUI);
    }

    public void SetLevelData(LevelData.Level level)
    {
        Player.Level = level;
    }

    protected override void setActive(bool active)
    {
        transform.root.gameObject.SetActive(active);
        // Hiding destroys the root, so each dialog instance is shown only once.
        if(!active) {
            Destroy(transform.root.gameObject);
        }
    }
}
