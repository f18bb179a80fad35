/*
 * Presents the level-lost screen. A character prefab is spawned hidden with its animation frozen,
 * and Display later reveals it while fading in the background and vignette, sliding the badge and
 * ribbon panels back into place and flying one energy icon to the character. SetCameras has to run
 * before Start, because Start hands the stored cameras to the character's camera attachment. The
 * main-menu and restart buttons only forward to their assignable handlers.
 */
using Garvetra.Unity;

using System.Collections;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

using System;
using Garvetra.Unity.Localization;

public class LoseScreen : GarvetraBehaviour
{
    public GameObject CharacterPrefab;
    public RectTransform MainPanel;
    public RectTransform BadgePanel;
    public RectTransform RibbonPanel;
    public RectTransform EnergySourceRect;
    public Image Background;
    public Image Vignette;
    public GameObject CharacterContainer;
    public Text LevelName;
    public GameObject EnergyIconPrefab;
    public GameObject EnergyUsedPrefab;
	public RectTransform restartButton;

    public delegate void ButtonHandler();
    public ButtonHandler OnMainMenuClicked;
    public ButtonHandler OnRestartClicked;

    private Camera cameraUI;
    private Camera cameraFX;

    private Vector2 _badgePanelInitPos;
    private Vector2 _ribbonPanelInitPos;
    private SkeletonAnimation _anim;

    private GameObject characterObject;

    /// <summary>
    /// Yields two frames and then runs the action; Display uses it to start its tweens after the
    /// hidden starting state has been applied.
    /// </summary>
    IEnumerator WaitForLoaded(System.Action action)
    {
        // This is a dirty hack
        yield return null;
        yield return null;

        action.Invoke();
    }

    void Start()
    {
        characterObject = Instantiate(CharacterPrefab);
        _anim = characterObject.GetComponent<SkeletonAnimation>();
        // A time scale of zero holds the skeleton animation still until the ribbon slide in
        // Display completes.
        _anim.timeScale = 0;
        AttachCameraPoint _cameraPoint = characterObject.AddComponent<AttachCameraPoint>();
        _cameraPoint.Initialize(CharacterContainer.transform, cameraUI, cameraFX);
        // Kept inactive until Display's next-frame callback turns it on.
        characterObject.SetActive(false);
    }

    void SpawnEnergy(float delay)
    {
        // Both screen positions are computed when SpawnEnergy is called, not when the delay runs
        // out.
        Vector3 source = IconSpawner.GetScreenSpacePos(cameraUI, EnergySourceRect);
        Vector3 target = IconSpawner.GetScreenSpacePos(cameraUI, CharacterContainer.GetComponent<RectTransform>());

        int iconCount = 1;

        RunAfter(delay, () =>
            {
                // One icon flies from the energy source to the character container over 1.5
                // seconds. The callback that receives the icon object spawns the used-energy
                // effect at the target, and the completion callback does nothing.
                GarvetraBehaviourSingleton<IconSpawner>.Instance.SpawnIcon(EnergyIconPrefab, source, target, 1.5f, iconCount, (go) =>
                        {
                            GarvetraBehaviourSingleton<IconSpawner>.Instance.SpawnEffect(EnergyUsedPrefab, target);
                        },
                        () => 
                        {
                        }
                    );
            }); 
    }

    public void Display(string levelNameText)
    {
        GarvetraBehaviourSingleton<MusicManager>.Instance.StopMusic();

        Vector3 cachedScale = transform.localScale;
        // Zero scale plus a 10000-unit horizontal shift keep the screen out of sight for one
        // frame, until the callback restores both cached values.
        this.transform.localScale = Vector3.zero;

        Vector3 cachedPos = transform.position;
        this.transform.position += new Vector3(10000, 0, 0);

        RunNextFrame(() => {

            SpawnEnergy(0.9f);

            characterObject.SetActive(true);
            this.transform.localScale = cachedScale;
            this.transform.position = cachedPos;

            _badgePanelInitPos = BadgePanel.anchoredPosition;
            // Starts the badge 80% of its height above its resting position; a 200-unit-tall badge
            // begins 160 units higher and tweens down over one second.
            BadgePanel.anchoredPosition += new Vector2(0, BadgePanel.GetComponent<RectTransform>().rect.height*0.8f);

            _ribbonPanelInitPos = RibbonPanel.anchoredPosition;
            // The ribbon starts half its height below its resting position.
            RibbonPanel.anchoredPosition += new Vector2(0, -RibbonPanel.GetComponent<RectTransform>().rect.height*0.5f);

            LevelName.text = levelNameText;

            // The alphas set in the inspector are the fade targets; both images are zeroed now and
            // faded back over half a second.
            float backgroundTargetAlpha = Background.color.a;
            float vignetteTargetAlpha = Vignette.color.a;
            Background.color = new Color(Background.color.r, Background.color.g, Background.color.b, 0);
            Vignette.color = new Color(Vignette.color.r, Vignette.color.g, Vignette.color.b, 0);

            StartCoroutine(WaitForLoaded(() => {
                Background.DOColor(new Color(Background.color.r, Background.color.g, Background.color.b, backgroundTargetAlpha), 0.5f).SetEase(Ease.InCirc);
                Vignette.DOColor(new Color(Vignette.color.r, Vignette.color.g, Vignette.color.b, vignetteTargetAlpha), 0.5f).SetEase(Ease.InCirc);
                BadgePanel.DOAnchorPos(_badgePanelInitPos, 1).SetEase(Ease.InQuint);
                // Only after the ribbon has landed does the main panel shake and the character
                // animation start.
                RibbonPanel.DOAnchorPos(_ribbonPanelInitPos, 1).OnComplete(()=>{
                    MainPanel.DOShakeAnchorPos(1, 20f, 40, 0f);
                    _anim.timeScale = 1;
                    }).SetEase(Ease.InQuint);
                }));

            });
    }

    public void SetCameras(Camera ui, Camera fx)
    {
        GetComponent<Canvas>().worldCamera = ui;
        cameraUI = ui;
        cameraFX = fx;
    }

    public void _MainMenuButtonPressed()
    {
        // A null handler makes the press a no-op.
        if (OnMainMenuClicked != null)
        {
            OnMainMenuClicked();
        }
    }

    public void _RestartButtonPressed()
    {
        if (OnRestartClicked != null)
        {
            OnRestartClicked();
        }
    }
}
