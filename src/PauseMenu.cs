/*
 * Pause dialog that shows the player's diamond and energy counts, refreshed whenever the game data
 * service reports a full, diamond or energy change. It forwards play, home and show-solution
 * presses to assignable handlers. The solution button appears only after ShowSolutionButton
 * supplies a locking object. Pressing it either shows the solution at once, or tries to unlock it
 * and then flies diamond icons to the button before showing it, or reports that diamonds are
 * short.
 */
using Garvetra.Unity;
using Garvetra.Unity.Localization;

using System;
using DG.Tweening;
using GameData_ns;
using UnityEngine;
using UnityEngine.UI;


public class PauseMenu : DialogBase
{
    public GameObject DiamondIconPrefab;

    public RectTransform solutionIcon;
    public RectTransform diamondIcon;

    private bool isAnimatingIcons = false;

    public delegate void ButtonHandler();
    public ButtonHandler OnPlayButton;
    public ButtonHandler OnHomeButton;
    public ButtonHandler OnShowSolution;

    [SerializeField]
    private Text DiamondsLeft;
    [SerializeField]
    private Text EnergyLeft;
    [SerializeField]
    private Text SolutionCost;
    [SerializeField]
    private Button SolutionUnlockButton;

    ISolutionLocking solutionLocking;

    [SerializeField]
    private RectTransform SolutionLockedTransform;
    [SerializeField]
    private RectTransform SolutionUnlockedTransform;

    void initialize()
    {
        updateGameData();
    }

    protected override void Awake()
    {
        base.Awake();
        // Both solution variants stay hidden until ShowSolutionButton picks one.
        SolutionLockedTransform.gameObject.SetActive(false);
        SolutionUnlockedTransform.gameObject.SetActive(false);
    }

    // Use this for initialization
    void Start()
    {
        updateGameData();
        // Subscribed here and removed in OnDestroy; the null check there covers the case where the
        // service is already gone.
        GameDataService.Instance.OnDataChanged += gameDataService_OnDataChanged;
    }

    void OnDestroy()
    {
        if (GameDataService.Instance != null)
            GameDataService.Instance.OnDataChanged -= gameDataService_OnDataChanged;

    }

    private void gameDataService_OnDataChanged(GameDataService.DataChangedReason reason)
    {
        if (reason == GameDataService.DataChangedReason.ALL
            || reason == GameDataService.DataChangedReason.DIAMOND_CHANGE
            || reason == GameDataService.DataChangedReason.ENERGY_CHANGE)
        {
            updateGameData();
        }
    }

    void updateGameData()
    {
        this.DiamondsLeft.text = GameDataService.Data.Diamonds.ToString();
        this.EnergyLeft.text = GameDataService.Data.GetEnergyRichText();
    }

    public void _playButtonPressed()
    {
        // Invoked without a null check, so the handler must be assigned before the button is
        // pressed.
        OnPlayButton();
    }

    public void _homeButtonPressed()
    {
        OnHomeButton();
    }

    public void _solutionPressed()
    {
        // Ignores presses while diamond icons from an earlier unlock are still flying.
        if (isAnimatingIcons)
        {
            return;
        }

        // solutionLocking must have been set by ShowSolutionButton before this runs.
        if (solutionLocking.IsUnlocked())
        {
            OnShowSolution();
        }
        else
        {
            if (solutionLocking.Unlock())
            {
                // The button stays disabled until the icons land; then the state is refreshed, the
                // solution is shown and the button is re-enabled.
                SolutionUnlockButton.interactable = false;
                SpawnDiamonds(solutionLocking.DiamondsCost(), () =>
                {
                    updateSolutionButtonState();
                    OnShowSolution();
                    SolutionUnlockButton.interactable = true;
                }, 1.0f);
            }
            else
            {
                NotificationManager.Instance.DisplayNotification(Translator.Instance.GetText("NOTIFICATION_DIAMONDS_NOT_ENOUGH"));
            }
        }

    }

    public void HideSolutionButton()
    {
        SolutionLockedTransform.gameObject.SetActive(false);
        SolutionUnlockedTransform.gameObject.SetActive(false);
    }

    public void ShowSolutionButton(ISolutionLocking SolutionLocking)
    {
        this.solutionLocking = SolutionLocking;
        updateSolutionButtonState();
    }

    void updateSolutionButtonState()
    {
        if (solutionLocking.IsUnlocked())
        {
            SolutionUnlockedTransform.gameObject.SetActive(true);
            SolutionLockedTransform.gameObject.SetActive(false);

        }
        else
        {
            SolutionUnlockedTransform.gameObject.SetActive(false);
            SolutionLockedTransform.gameObject.SetActive(true);
            // The cost is shown as "x" followed by the diamond count.
            SolutionCost.text = "x" + solutionLocking.DiamondsCost().ToString();
        }
    }


    void SpawnDiamonds(int diffDiamonds, Action OnEnd, float time)
    {
        if (diffDiamonds > 0)
        {
            isAnimatingIcons = true;

            // Shrinks the diamond count to 75% over a quarter second, then grows it back over half
            // a second.
            DiamondsLeft.transform.DOScale(0.75f, 0.25f).OnComplete(() =>
            {
                DiamondsLeft.transform.DOScale(1f, 0.5f);
            });

            Vector3 sourcePos = IconSpawner.GetScreenSpacePos(CameraUI, diamondIcon);
            Vector3 targetPos = IconSpawner.GetScreenSpacePos(CameraUI, SolutionUnlockButton.transform);

            // One icon per ten diamonds plus one, capped at five: a cost of 25 gives 3 icons, 45
            // or more gives 5, and 1 to 9 gives 1.
            int iconCount = Math.Min(5, diffDiamonds / 10 + 1);

            GarvetraBehaviourSingleton<IconSpawner>.Instance.SpawnIcon(DiamondIconPrefab, sourcePos, targetPos, time, iconCount, null, () =>
            {
                isAnimatingIcons = false;
                if (OnEnd != null) { OnEnd(); }
            });
        }
        else if (OnEnd != null)
        {
            // With nothing to spend, OnEnd runs at once with no animation.
            OnEnd();
        }
    }
}
