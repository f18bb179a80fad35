/*
 * Animates the end-of-level results screen. Display hides the screen for one frame, then slides
 * the badge and ribbon in from offset positions and fades each icon according to whether its stat
 * is nonzero. Once the ribbon lands, it plays a paused DOTween sequence that counts stars,
 * diamonds, moves and time, each with its score, and keeps the total in step. A touch during
 * counting jumps the sequence to its end. The three buttons forward to optional callbacks set by
 * the owner.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using DG.Tweening;

public class WinScreen : Garvetra.Unity.GarvetraBehaviour
{
    public RectTransform MainPanel;
    public RectTransform BadgePanel;
    public RectTransform RibbonPanel;

    public Text StarsText;
    public Text StarsScore;
    public Text TimeText;
    public Text TimeScore;
    public Text MovesText;
    public Text MovesScore;
    public Text DiamondsText;
    public Text DiamondsScore;
    public Text TotalScore;

    public ImageTK2D StarIcon;
    public ImageTK2D TimeIcon;
    public ImageTK2D MovesIcon;
    public ImageTK2D DiamondsIcon;
    public Image Vignette;
    public ImageTK2D BackgroundStripes;
    public GameObject CollisionParticles;
    public GameObject FireworksPrefab;

    public RectTransform restartButton;
    public RectTransform positionHelper;

    public System.Action OnMainMenuClicked;
    public System.Action OnRestartClicked;
    public System.Action OnNextLevelClicked;

    public Garvetra.Unity.Audio.AudioUnit AudioOnStar1;
    public Garvetra.Unity.Audio.AudioUnit AudioOnStar2;
    public Garvetra.Unity.Audio.AudioUnit AudioOnStar3;

    public Animator StarsAnimator;

    public Animation VillageAnimation;

    bool isIconAnimation;

    public MusicManagerDJ MusicDJ;

    /// <summary>
    /// Built paused inside Display's next-frame callback and played only after the ribbon has
    /// landed.
    /// </summary>
    private Sequence _countingSequence;

    private Vector2 _badgePanelInitPos;
    private Vector2 _ribbonPanelInitPos;

    private GameObject collisionPartices;
    private GameObject fireworks;
    private AudioSource countSound;

    /// <summary>
    /// These fields hold the values currently shown while counting, and the tweens read them as
    /// their start values. They start at 0, and they are not reset, so a second Display counts up
    /// from the last numbers shown.
    /// </summary>
    private int tempStars;
    private int tempStarsScore;
    private int tempMoves;
    private int tempMovesScore;
    private int tempTime;
    private int tempTimeScore;
    private int tempDiamonds;
    private int tempDiamondsScore;

    void Awake()
    {
        StarsScore.text = "0";
        DiamondsScore.text = "0";
        MovesScore.text = "0";
        TimeScore.text = "0";
        TotalScore.text = "0";

        countSound = GetComponent<AudioSource>();

        AnimationEventListener animationListener = StarsAnimator.GetComponent<AnimationEventListener>();
        // Counts star animation events for the component's whole lifetime: the first three events
        // each play their own sound, and any later event plays nothing.
        int soundsCount = 0;
        animationListener.OnAnimationEvent = () =>
        {
            soundsCount++;
            if(soundsCount == 1)
                AudioOnStar1.Play();
            else if (soundsCount == 2)
                AudioOnStar2.Play();
            else if (soundsCount == 3)
                AudioOnStar3.Play();
        };

        //  Instantiating particles
        collisionPartices = Instantiate(CollisionParticles, Vector3.zero, Quaternion.identity);
        collisionPartices.SetActive(false);
        fireworks = Instantiate(FireworksPrefab, Vector3.zero, Quaternion.identity);
        fireworks.SetActive(false);
    }

    void OnEnable()
    {
        TouchScript.TouchManager.Instance.TouchesBegan += touchscript_TouchesBegan;
    }

    void OnDisable()
    {
        if (TouchScript.TouchManager.Instance != null)
            TouchScript.TouchManager.Instance.TouchesBegan -= touchscript_TouchesBegan;
    }

    void touchscript_TouchesBegan(object sender, TouchScript.TouchEventArgs e)
    {
        // Kill(true) forces the counting sequence to its end before killing it, so every counter
        // shows its final value at once. Once counting has started, the sequence's OnComplete then
        // also stops the count sound.
        _countingSequence.Kill(true);
    }

    public void SetCameras(Camera camera, Camera cameraFXOverlay)
    {
        // The canvas renders through the given camera, and both effects are placed at the FX
        // overlay camera's position offset by (0, -1.18, 10).
        GetComponent<Canvas>().worldCamera = camera;

        //  Setting position for particles
        collisionPartices.transform.position = cameraFXOverlay.transform.position + new Vector3(0, -1.18f, 10);
        fireworks.transform.position = cameraFXOverlay.transform.position + new Vector3(0, -1.18f, 10);
    }


    IEnumerator WaitForLoaded(System.Action action)
    {
        yield return null;
        yield return null;
        action();
    }

    void UpdateTotalScore()
    {
        // Sums the four score counters as currently shown, so the total climbs with them; with
        // stars at 300 and diamonds at 50 partway through the count, it reads 350.
        TotalScore.text = (tempStarsScore + tempMovesScore + tempTimeScore + tempDiamondsScore).ToString();
    }

    public void Display(int stars, int starsScore, float time, int timeScore, int moves, int movesScore, int diamonds, int diamondsScore)
    {
        MusicDJ.Activate();

        Vector3 cachedScale = transform.localScale;
        // A zero scale keeps the screen from being seen in its plain layout before the badge and
        // ribbon are offset on the next frame.
        transform.localScale = Vector3.zero;

        RunNextFrame(() =>
        {
            transform.localScale = cachedScale;
            // The badge drops in and the ribbon rises back to where they are laid out.
            _badgePanelInitPos = BadgePanel.anchoredPosition;
            // The badge starts 80% of its height above its place and the ribbon 50% of its height
            // below; a badge 200 units tall starts 160 units higher and slides back over one
            // second.
            BadgePanel.anchoredPosition += new Vector2(0, BadgePanel.rect.height * 0.8f);
            _ribbonPanelInitPos = RibbonPanel.anchoredPosition;
            RibbonPanel.anchoredPosition += new Vector2(0, -RibbonPanel.rect.height * 0.5f);
            _countingSequence = DOTween.Sequence().Pause();

            // Each icon fades to full opacity over one second, or to 0.15 alpha when its stat is
            // zero.
            DOTween.To(() => StarIcon.color, v => StarIcon.color = v, stars == 0 ? new Color(1,1,1,0.15f) : new Color(1, 1, 1, 1), 1);
            DOTween.To(() => DiamondsIcon.color, v => DiamondsIcon.color = v, diamonds == 0 ? new Color(1, 1, 1, 0.15f) : new Color(1, 1, 1, 1), 1);
            DOTween.To(() => MovesIcon.color, v => MovesIcon.color = v, moves == 0 ? new Color(1, 1, 1, 0.15f) : new Color(1, 1, 1, 1), 1);
            DOTween.To(() => TimeIcon.color, v => TimeIcon.color = v, time == 0 ? new Color(1, 1, 1, 0.15f) : new Color(1, 1, 1, 1), 1);

            // Append starts a new step and Join runs beside it, so each stat and its score count
            // together over one second. The four pairs run in turn (stars, diamonds, moves, time),
            // taking four seconds in all.
            _countingSequence.Append(DOTween.To(() => tempStars, v =>
            {
                StarsText.text = v.ToString();
                tempStars = v;
            }, stars, 1));

            _countingSequence.Join(DOTween.To(() => tempStarsScore, v =>
            {
                StarsScore.text = v.ToString();
                tempStarsScore = v;
                UpdateTotalScore();
            }, starsScore, 1));

            // The count sound starts once the stars are counted and stops when the sequence
            // completes.
            _countingSequence.AppendCallback(() => countSound.Play());


            _countingSequence.Append(DOTween.To(() => tempDiamonds, v =>
            {
                DiamondsText.text = v.ToString();
                tempDiamonds = v;
            }, diamonds, 1));

            _countingSequence.Join(DOTween.To(() => tempDiamondsScore, v =>
            {
                DiamondsScore.text = v.ToString();
                tempDiamondsScore = v;
                UpdateTotalScore();
            }, diamondsScore, 1));


            _countingSequence.Append(DOTween.To(() => tempMoves, v =>
            {
                MovesText.text = v.ToString();
                tempMoves = v;
            }, moves, 1));

            _countingSequence.Join(DOTween.To(() => tempMovesScore, v =>
            {
                MovesScore.text = v.ToString();
                tempMovesScore = v;
                UpdateTotalScore();
            }, movesScore, 1));


            _countingSequence.Append(DOTween.To(() => tempTime, v =>
            {
                TimeText.text = v.ToString();
                tempTime = v;
            }, (int)time, 1));

            _countingSequence.Join(DOTween.To(() => tempTimeScore, v =>
            {
                TimeScore.text = v.ToString();
                tempTimeScore = v;
                UpdateTotalScore();
            }, timeScore, 1));

            // The alpha toggles: fully opaque stripes fade to half over two seconds, and stripes
            // at any other alpha fade to full.
            float backgroundStripesTargetAlpha = BackgroundStripes.color.a == 1.0f ? 0.5f : 1.0f;

            BackgroundStripes.DOColor(new Color(BackgroundStripes.color.r, BackgroundStripes.color.g, BackgroundStripes.color.b, backgroundStripesTargetAlpha), 2).SetEase(Ease.Linear);

            BadgePanel.DOAnchorPos(_badgePanelInitPos, 1).SetEase(Ease.OutCubic);
            // Counting, the shake, the star animation, the village animation and the particles all
            // wait until the ribbon has settled, one second after this frame.
            RibbonPanel.DOAnchorPos(_ribbonPanelInitPos, 1).SetEase(Ease.OutCubic).OnComplete(() =>
                {
                    MainPanel.DOShakeAnchorPos(1, 20);

                    _countingSequence.Play();
                    _countingSequence.OnComplete(() => countSound.Stop());

                    // Only 1 to 3 stars set the animator's Stars parameter; with 0 stars it is
                    // left as it was.
                    if (stars == 3)
                        StarsAnimator.SetInteger("Stars", 3);
                    else if (stars == 2)
                        StarsAnimator.SetInteger("Stars", 2);
                    else if (stars == 1)
                        StarsAnimator.SetInteger("Stars", 1);

                    // The village animation starts one second after the ribbon lands, which is
                    // when the stars count finishes.
                    RunAfter(1, () => VillageAnimation.Play());

                    //  Starting particles
                    collisionPartices.transform.SetParent(RibbonPanel);
                    collisionPartices.SetActive(true);
                    collisionPartices.GetComponent<ParticleSystem>().Play(true);
                    fireworks.SetActive(true);
                    fireworks.GetComponent<Fireworks>().Play(FireworksPrefab, fireworks.transform.position);

                });
        });
    }

    /// <summary>
    /// Each button handler does nothing when no callback has been assigned.
    /// </summary>
    public void _MainMenuButtonPressed()
    {
        if (OnMainMenuClicked != null)
            OnMainMenuClicked();
    }

    public void _RestartButtonPressed()
    {
        if (OnRestartClicked != null)
            OnRestartClicked();
    }

    public void _NextLevelButtonPressed()
    {
        if (OnNextLevelClicked != null)
            OnNextLevelClicked();
    }
}
