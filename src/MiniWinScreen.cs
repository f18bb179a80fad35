/*
 * Shows the minigame win screen. Display hides the screen for a frame, then builds a paused
 * sequence that tints the diamond icon and counts the score text up to the earned diamonds, and
 * plays it once the main panel has dropped in. A rewarded-ad button, toggled each frame in Update,
 * lets the player double the earnings. On success the count is completed, the text counts on to
 * double and OnDoubleEarnings fires.
 */
using Garvetra.Unity;

using System.Collections;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

using Garvetra.Unity.Localization;
using System;

using GameData_ns;
using Garvetra.Unity.SceneTransition;

public class MiniWinScreen : MonoBehaviour
{
    public RectTransform NextLevelButton;
    public RectTransform MainPanel;

    public Text DiamondsScore;

    public ImageTK2D DiamondsIcon;
    public Image Background;

    public GameObject CollisionParticles;

    public RectTransform WatchVideoAdButton;

    public delegate void ButtonHandler ();

    public ButtonHandler OnNextLevelClicked;
    public Action OnDoubleEarnings;

    private bool watchVideoAdDoubleEarningsClicked = false;
    /// <summary>
    /// Current counter value read and written by the count tween; it starts at zero and is not
    /// reset between Display calls.
    /// </summary>
    private int tempDiamonds;
    private int diamonds;
    private Sequence _countingSequence;

    private Vector2 _mainPanelInitPos;

    void SkipCounting()
    {
        // Killing with completion jumps the count to its end, so the text shows the full total
        // before the doubling tween starts.
        _countingSequence.Kill(true);
    }

    public void SetCameras(Camera camera, Camera cameraFX)
    {
        // Sets the world camera of the nearest Canvas found from the parent upward.
        transform.parent.GetComponentInParent<Canvas>().worldCamera = camera;
    }

    IEnumerator WaitForLoaded(System.Action action)
    {
        // This is a dirty hack
        yield return null;
        yield return null; 

        action.Invoke();
    }

    public void Display(int diamonds, int diamondsScore)
    {
        this.diamonds = diamonds;

        var rect = this.transform.GetComponent<RectTransform>();
        rect.anchoredPosition = Vector3.zero;

        this.transform.localScale = Vector3.zero;
        Run.NextFrame(() =>
        {
            this.transform.localScale = Vector3.one;

            _countingSequence = DOTween.Sequence();

            _mainPanelInitPos = MainPanel.GetComponent<RectTransform>().anchoredPosition;
            // Raised by 1.5 times its height; a 300-unit-tall panel starts 450 units higher and
            // falls back over one second.
            MainPanel.anchoredPosition += new Vector2(0, MainPanel.GetComponent<RectTransform>().rect.height*1.5f);

            _countingSequence.Join(DiamondsIcon.DOColor(Color.white, 1));
            _countingSequence
                .Join(DOTween.To(() => this.tempDiamonds, (v) =>
                {
                    DiamondsScore.text = v.ToString();
                    this.tempDiamonds = v;
                }, diamonds, 1.0f))
                .SetEase(Ease.Linear)
                    ;

            float backgroundTargetAlpha = Background.color.a;
            Background.color = new Color(Background.color.r, Background.color.g, Background.color.b, 0);

            // Held paused so counting begins only when the panel's drop completes.
            _countingSequence.Pause();

            StartCoroutine(WaitForLoaded(() => {
                Background.DOColor(new Color(Background.color.r, Background.color.g, Background.color.b, backgroundTargetAlpha), 0.5f).SetEase(Ease.InCirc);
                MainPanel.DOAnchorPos(_mainPanelInitPos, 1).SetEase(Ease.InCubic).OnComplete(() =>
                {
                    _countingSequence.Play();
                });
            }));

        });
    }

    public void _NextLevelButtonPressed() {
        if (OnNextLevelClicked != null) OnNextLevelClicked();
        // Cleared after the first press, so the handler fires once per assignment.
        OnNextLevelClicked = null;
    }

    public void SkipAnimations()
    {
        _countingSequence.Kill(true);
    }

    private void Update()
    {
        // The ad button shows only while no ad has been accepted, some diamonds were earned and a
        // rewarded ad is ready.
        if(!watchVideoAdDoubleEarningsClicked && diamonds > 0 )
        {
            WatchVideoAdButton.gameObject.SetActive(HeyzapAds.Instance.HasRewarded());
        }
        else
        {
            WatchVideoAdButton.gameObject.SetActive(false);   
        }
    }

    public void UI_WatchVideoAdDoubleEarnings()
    {
        if(HeyzapAds.Instance.HasRewarded())
        {
            // Set before the ad is shown, so Update hides the button during playback.
            watchVideoAdDoubleEarningsClicked = true;     
            HeyzapAds.Instance.ShowRewarded( () =>
            {
                // Skip or failure path: the flag is reset, so the button can reappear once a new
                // ad is fetched.
                NotificationManager.Instance.DisplayNotification(Translator.Instance.GetText("NOTIFICATION_VIDEO_SKIPPED"));
                watchVideoAdDoubleEarningsClicked = false; 
                HeyzapAds.Instance.FetchRewarded(); //if current rewarded video failed, try fetching again
            },
            () =>
            {
                NotificationManager.Instance.DisplayNotification(Translator.Instance.GetText("MINIGAMES_DOUBLE_EARNINGS_COMPLETE"));
                SkipCounting();
                // Counts the text from the earned amount to twice that amount over one second, for
                // example from 25 to 50. The flag stays set, so the button remains hidden.
                DOTween.To( v => {
                    DiamondsScore.text = ((int)v).ToString();
                }, diamonds, diamonds * 2, 1f).SetEase(Ease.Linear);

                if(OnDoubleEarnings != null)
                {
                    OnDoubleEarnings(); //Double earnings
                }
            });
        }
    }
}
