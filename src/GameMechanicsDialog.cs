/*
 * Shows a translated description of a game mechanic beside a small animated demo played by the
 * child GameMechanicsPlayer. Controllers give it the level and the cameras, and Display then
 * reveals it and marks the player's fade-in as complete.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using DG.Tweening;

//Game mehanics dialog
public class GameMechanicsDialog : DialogBase
{
    [System.NonSerialized]
    public GameMechanicsPlayer Player;
    public RectTransform PlayerTargetTransform;

    //  Text from translation
	public Text				textField;

    /// <summary>
    /// Runs the action only after two frames have passed, so the freshly activated dialog has gone
    /// through a couple of updates first.
    /// </summary>
    IEnumerator WaitForLoaded(System.Action action)
    {
        yield return null;
        yield return null;
        action();
    }
	
    protected override void Awake()
    {
        base.Awake();

        Player = GetComponentInChildren<GameMechanicsPlayer>();
        Player.SetTargetRectTransform(PlayerTargetTransform);
	}

    //  Display and play player and animations
    public void Display(string text)
    {
        gameObject.SetActive(true);

		textField.text = text;

        StartCoroutine(WaitForLoaded(() =>
        {
            Player.fadeInComplete = true;
        }));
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

    /// <summary>
    /// Hiding the dialog also destroys its whole root object, so a hidden dialog cannot be shown
    /// again and a new one must be created.
    /// </summary>
    protected override void setActive(bool active)
    {
        transform.root.gameObject.SetActive(active);
        if (!active)
        {
            Destroy(transform.root.gameObject);
        }
    }
}
