/*
 * Runs the level-selection map. Awake collects the level nodes. Start gives them spring joints,
 * connecting line sprites and tap handlers, and updateState rebuilds their markers whenever the
 * game data changes. While holdLevelButtonsOutOfScreen is set, LateUpdate pins the nodes to
 * scattered positions every frame; once FadeInButtons clears it, the pull springs draw them back
 * to InitialLevelPositions and LateUpdate scales markers by their distance from the camera.
 * SceneDataInjection values from the previous scene drive the next-level transition, camera snap
 * and counter animation, and most are removed after use. Gestures move the camera, and tapping a
 * node opens the shared popup or scrolls toward the next level.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Garvetra.Unity;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

using TouchScript.Gestures;
using Garvetra.Unity.Extensions;
using System.Collections;
using Garvetra.Unity.Localization;
using UniExtensions;
using GameData_ns;
using DG.Tweening;
using Online;
using TouchScript;
using TouchScript.Layers;
using System.Linq.Expressions;
using Leaderboard_ns;
using UniRx;

public class LevelSelection : MonoBehaviour
{
    /// <summary>
    /// Remembers a marker's rest scale and its level's collider radius. LateUpdate scales both
    /// relative to these values every frame, and updateState restores them before the markers are
    /// rebuilt. overrideScale multiplies the drawn scale and starts at 1.
    /// </summary>
    private class LevelButton
    {
        public LevelButton(Vector3 scale, Transform reference,float targetRadius , CircleCollider2D circleCollider2D)
        {
            this.targetScale = scale;
            this.starTransform = reference;
            this.targetRadius = targetRadius;
            this.circleCollider2D = circleCollider2D;
            this.overrideScale = 1f;
        }

        public Vector3 targetScale;
        public float overrideScale;
        public Transform starTransform;
        public float targetRadius;
        public CircleCollider2D circleCollider2D;
    }

    /// <summary>
    /// Keys read from SceneDataInjection in updateState. updateState removes every key here except
    /// KEY_PreviousPlayedLevel after reading it, so those keys affect only one rebuild.
    /// </summary>
    public static readonly string KEY_TransitionNextLevel = "TransitionNextLevel";
    public static readonly string KEY_PreviousPlayedLevel = "PreviousPlayedLevel";
    public static readonly string KEY_SnapToCharacterPosition = "SnapToCharacterPosition";
    public static readonly string KEY_DiffDiamonds = "DiffDiamonds";
    public static readonly string KEY_DiffStars = "DiffStars";
    public static readonly string KEY_LastLevelPlayed = "LastLevelPlayed";

    [SerializeField]
    private Transform levelsParent;
    [SerializeField]
    private Transform lineObjectsParent;
    private PanGesture panGesture;
    private PressGesture pressGesture;
    /// <summary>
    /// Pull joints tie each level to its own starting world point, and connection joints tie each
    /// level to the next one. Both lists are filled in Start, together with rigidBodies, and tuned
    /// by applyJointParams.
    /// </summary>
    private List<SpringJoint2D> jointsConnection = new List<SpringJoint2D>();
    private List<SpringJoint2D> jointsPull = new List<SpringJoint2D>();
    private List<Rigidbody2D> rigidBodies = new List<Rigidbody2D>();
    /// <summary>
    /// Holds one entry per marker made in the last updateState rebuild, in level order, so index
    /// levelNo - 1 is that level's marker. updateFriendBadges relies on this indexing.
    /// </summary>
    private List<LevelButton> levelSelectionButtons = new List<LevelButton>(100);
    /// <summary>
    /// Holds every body and variation sprite of the connecting lines. They are hidden while levels
    /// are held out of screen and faded in together by FadeInButtons.
    /// </summary>
    private List<tk2dSprite> lineSprites = new List<tk2dSprite>(100);
    /// <summary>
    /// Cleared while a dialog opened through fadeInDialog is showing, so the back key does not
    /// leave the screen underneath it.
    /// </summary>
    private bool escapeKeyExits = true;
    /// <summary>
    /// While true, LateUpdate keeps scattering the level nodes and FixedUpdate ignores presses.
    /// Only FadeInButtons and SetHoldLevelButtonsOutOfScreen change it.
    /// </summary>
    private bool holdLevelButtonsOutOfScreen = true;
    public AnimationCurve EaseCameraMove;

    public Text diamondCount;
    public Text starCount;
    public Text energyCount;

    public List<Transform> starPrefabs;
    public Transform lockedPrefab;
    public Transform nextLevelPrefab;
    public Transform friendBadgePrefab;

    [SerializeField]
    private RectTransform MoreLevelsComingSoon_Panel;

    /// <summary>
    /// Starts with an empty handler, so UI_MainMenu and AndroidBackKey can invoke it with no null
    /// check even when nobody has subscribed.
    /// </summary>
    public event Action OnShowMainMenu = () => { 

    };


    /// <summary>
    /// Spring and drag tuning is copied to the joints and bodies only by applyJointParams, which
    /// runs once in Start. Changing these fields later does nothing until it runs again.
    /// </summary>
    public float pullFrequency = 2f;
    public float pullDamping = 0.8f;
    public float connectionFrequency = 1f;
    public float connectionDamping = 0.4f;
    public float linearDrag = 1f;
    public float minStarSize = 0.1f;

    public GameObject LevelSelectionPopupPrefab;
    public GameObject NoEnergyDialogPrefab;
    public GameObject BuyDiamondsDialogPrefab;
    public GameObject YesNoNotificationsDialogPrefab;
    private BuyDiamondsDialog shop;
    public GameObject linePrefab;
    public tk2dSpriteCollectionData lineCollection;
    public int levelSeed;
    public Transform TopBorder;
    public Transform BottomBorder;

    public CameraBlurFade cameraRenderQuality;

    public GameObject EnergyIconPrefab;
    public GameObject DiamondIconPrefab;
    public GameObject StarIconPrefab;
    public GameObject EnergyUsedPrefab;

    public AudioSource DiamondStarCountSoundSource;

    private Camera cameraMain;
    private Camera cameraUI;
    private LevelSelectionCamera mainCameraLevel;
    private AutoScrollToTargetLevel autoScroll;
    private GameObject levelSelectionPopupDialog;
    private GameObject noEnergyDialog;
    private NoEnergyDialog noEnergy;
    private LevelSelectionPopup levelSelectionPopup;
    /// <summary>
    /// Level nodes in number order, with index 0 being Level1. Filled once in Awake and not changed
    /// afterward, so its count is the number of levels on the map.
    /// </summary>
    private List<GameObject> levels = new List<GameObject>(1000);
    private List<GameObject> friendBadgeGameObjects = new List<GameObject>(50);
    /// <summary>
    /// World positions of the nodes as loaded, keyed by 1-based level number. They serve as the
    /// scatter base, auto-scroll targets and snap destinations even after physics has moved the
    /// nodes.
    /// </summary>
    private Dictionary<int, Vector3> InitialLevelPositions = new Dictionary<int, Vector3>();
    /// <summary>
    /// Set once the player taps an unlocked level. After that, the next-level transition no longer
    /// opens the popup by itself.
    /// </summary>
    private bool userInteracted = false;
    /// <summary>
    /// True while SpawnDiamondsAndStars shows the counter values from before the reward.
    /// updateState skips the counter refresh meanwhile, so the tally animation is not overwritten.
    /// </summary>
    private bool isFalseData = false;
    /// <summary>
    /// Highest level number seen in the last rebuild. It is the snap fallback when the next level
    /// has no node.
    /// </summary>
    private int lastLevelNo;
    public MusicManagerDJ MusicDJ;
    void Awake()
    {
        GameInitialize.Initialize();

        PermanentAssetCache.Preload();

        // The gesture handlers attached here are removed in OnDestroy.
        panGesture = GetComponent<PanGesture>();
        panGesture.Panned += new EventHandler<EventArgs>(panGesture_Panned);
        panGesture.PanCompleted += new EventHandler<EventArgs>(panGesture_Completed);

        pressGesture = GetComponent<PressGesture>();
        pressGesture.Pressed += new EventHandler<EventArgs>(pressGesture_Pressed);

        cameraMain = Camera.main;
        cameraUI = GameObject.Find("/CameraUI").GetComponent<Camera>();

        mainCameraLevel = cameraMain.GetComponent<LevelSelectionCamera>();
        autoScroll = cameraMain.gameObject.AddComponent<AutoScrollToTargetLevel>();
        levelSelectionPopupDialog = Instantiate(LevelSelectionPopupPrefab);
        levelSelectionPopup = levelSelectionPopupDialog.GetComponent<LevelSelectionPopup>();
        levelSelectionPopup.SetCameras(cameraUI, null);
        // Calls Precache on a TextPreRender for each Text in the popup while the screen loads,
        // before the popup is first shown.
        foreach(Text text in levelSelectionPopup.GetComponentsInChildren<Text>())
        {
            text.gameObject.DefaultComponent<TextPreRender>().Precache();
        }

        // Collects nodes named Level1, Level2 and so on, stopping at the first missing number,
        // with 5000 as an upper bound. A gap in the numbering leaves every later level out.
        for (int i = 0; i < 5000; i++)
        {
            string name = string.Format("Level{0}", i + 1);
            Transform trans = levelsParent.FindChild(name);
            if (trans == null)
            {
                break;
            }
            levels.Add(trans.gameObject);
        }

        // Records start positions by walking getLevelTransform from 1 until it returns null, which
        // covers exactly the nodes in levels.
        int levelNo = 1;
        while (true)
        {
            Transform trans = getLevelTransform(levelNo);
            if (trans != null)
            {
                InitialLevelPositions.Add(levelNo, trans.position);
            }
            else
            {
                break;
            }

            ++levelNo;
        }


        SyncManager.Instance.OnNewUser += syncManager_OnNewUser;
        SyncManager.Instance.OnOnlineStatusChanged += syncManager_OnOnlineStatusChanged;
    }

    void syncManager_OnOnlineStatusChanged(SyncManager.OnlineStatusEnum newState, SyncManager.OnlineStatusEnum prevState)
    {
        // Rebuilds the friend badges on any online status change, whatever the old and new states
        // are.
        updateFriendBadges();
    }

    void syncManager_OnNewUser()
    {
        // Grants 50 diamonds and shows a localized notification whenever the sync manager reports
        // a new user.
        GameDataService.Instance.EarnedExtraDiamonds(50);
        NotificationManager.Instance.DisplayNotification(Translator.T("NOTIFICATION_NEWFACEBOOKUSER"), null);
    }

    void panGesture_Panned(object sender , EventArgs e)
    {
        // Only the vertical pan delta moves the camera, and it is negated before being passed on.
        mainCameraLevel.MoveBy(-panGesture.LocalDeltaPosition.y);
    }

    void panGesture_Completed(object sender, EventArgs e)
    {
        mainCameraLevel.MoveComplete();
    }

    void pressGesture_Pressed(object sender, EventArgs e)
    {
        // A press interrupts any automatic scroll. StopSlowdown also completes any slowdown
        // started by StopMoveMaincameraUpDownSlowly, which kills the camera tween it was easing.
        if (autoScroll.isScrolling())
        {
            autoScroll.StopScrolling();
        }

        mainCameraLevel.Pressed();
        StopSlowdown();
    }



    public void UI_MainMenu()
    {
        OnShowMainMenu();
    }

    void Start()
    {
        // Start runs after Awake, so the levels list, the popup and autoScroll already exist here.
        MusicDJ.Activate();
        if (SyncManager.IsActive)
        {
            Debug.LogFormat("UserId: {0}", UserData.UserId);
            FacebookSelfData.Instance.GetMe().Subscribe(resp =>
            {
                Debug.LogFormat("Me: {0} {1} {2} {3}", resp.FacebookId, resp.FirstName, resp.Name, resp.PictureURL);
            });
        }

        // Grants the 50-diamond starting bonus and clears the new-user flag, so later loads skip
        // the grant.
        if (GameDataService.Data.IsNewUser)
        {
            GameDataService.Instance.UnsetNewUserFlag();
            GameDataService.Instance.EarnedExtraDiamonds(50);
        }

        GameDataReadOnly gameData = GameDataService.Data;

        updateLeaderboardData(gameData);

        // Subscribed before the first updateState call and removed in OnDestroy.
        GameDataService.Instance.OnDataChanged += gameDataService_OnDataChanged;

        // Update all information according to current game data
        updateState(gameData, GameDataService.DataChangedReason.ALL);

        // Each level gets a 2D body with no gravity and frozen rotation, so only the springs and
        // the impulses from FixedUpdate move it.
        foreach (var level in levels)
        {
            var rb = level.DefaultComponent<Rigidbody2D>();

            rb.gravityScale = 0f;
            rb.constraints = RigidbodyConstraints2D.FreezeRotation;
            rb.interpolation = RigidbodyInterpolation2D.Interpolate;

            rigidBodies.Add(rb);
        }

        foreach (var level in levels)
        {
            // With no connected body, connectedAnchor is a world point, here the level's starting
            // position. The 0.005 rest distance makes each pull spring draw its level back onto
            // that point.
            var j = level.AddComponent<SpringJoint2D>();

            j.distance = 0.005f;
            j.anchor = Vector2.zero;
            j.connectedAnchor = level.transform.position.vec2();

            j.enabled = false;

            jointsPull.Add(j);
        }

        // Connection springs link level i to level i+1 at their starting distance, so the chain
        // keeps its spacing when levels are pushed; n levels give n - 1 joints. The 0.4 damping
        // set here is replaced by connectionDamping in applyJointParams.
        for (int i = 0; i < levels.Count - 1; ++i)
        {
            var a = levels[i];
            var b = levels[i + 1];

            var j = a.AddComponent<SpringJoint2D>();

            j.connectedBody = b.GetComponent<Rigidbody2D>();
            j.dampingRatio = 0.4f;
            j.distance = (b.transform.position - a.transform.position).magnitude;
            j.anchor = Vector2.zero;
            j.connectedAnchor = Vector2.zero;

            j.enabled = false;

            jointsConnection.Add(j);
        }

        // Joints are created disabled, tuned, and then enabled together. The search under /Levels
        // enables every SpringJoint2D there, including the pull and connection joints just made.
        applyJointParams();

        // Enable joints...
        var list = GameObject.Find("/Levels").GetComponentsInChildren<SpringJoint2D>();

        foreach (var c in list)
        {
            c.enabled = true;
        }

        levelSelectionPopup.OnQuit += new Action(levelSelectionPopup_OnQuit);

        {
            // strLevelName is declared inside the loop, so each tap delegate captures its own
            // level number.
            for (int i = 0; i < levels.Count; ++i)
            {
                var go = levels[i];

                string strLevelName = (i + 1).ToString();

                go.DefaultComponent<DragRigidbody2DTouch>().OnTapped += delegate
                {
                    PlayButtonSoundOnClick.PlaySound();

                    // A level is playable when its number does not exceed the next level in the
                    // save data. For example, with next level 7, level 7 opens the popup and level
                    // 8 counts as locked.
                    if (GameDataService.Data.GetNextLevel() >= int.Parse(strLevelName))
                    {
                        userInteracted = true;

                        var friendData = FriendDataList.Instance.GetFriendData();
                        var currentGameData = GameDataService.Data;
                        var levelInfo = currentGameData.GetLevel(strLevelName);

                        if (levelInfo != null)
                        {
                            levelSelectionPopup.Setup(strLevelName, levelInfo.BestScore);
                        }
                        else
                        {
                            levelSelectionPopup.SetupNoData(strLevelName);
                        }

                        setupLevelSelectionFriends(strLevelName, friendData, levelInfo);
                        fadeInDialog(levelSelectionPopup);

                        // OnPlay is assigned rather than added, so only the play action of the
                        // most recently opened level stays attached.
                        levelSelectionPopup.OnPlay = delegate
                        {
                            _levelSelectionPopup_OnPlay(strLevelName);
                        };
                    }
                    else
                    {
                        // Any earlier locked notice is hidden by its tag first, so repeated taps
                        // do not stack notices.
                        NotificationManager.Instance.HideNotificationTag("levelLocked", true);
                        NotificationManager.Instance.DisplayNotification(Translator.T("LEVELSELECTION_LEVEL_LOCKED", strLevelName), "levelLocked");

                        Transform nextLevelTransform = getLevelTransform(GameDataService.Data.GetNextLevel());
                        if (nextLevelTransform != null)
                        {
                            Vector3 displayLevelPos = nextLevelTransform.position;
                            float distance = Vector3.Distance(mainCameraLevel.transform.position, displayLevelPos);
                            // Scrolls only when the camera is more than 5 units from the next
                            // level's node. Closer than that, only the notice is shown.
                            if (distance > 5f)
                            {
                                autoScroll.ScrollToTargetLevel(displayLevelPos);
                            }
                        }
                    }
                };
            }

            // Seeding with levelSeed makes the line sprite picks the same on every load. After the
            // lines are built, the generator is reseeded from the clock so later random use does
            // not follow this seed.
            UnityEngine.Random.seed = levelSeed;

            // Make the lines
            for (int i = 0; i < levels.Count - 1; ++i)
            {
                // Each line is set up between one pair of neighboring levels, so n levels get n -
                // 1 lines.
                var line = Instantiate(linePrefab);

                line.transform.SetParent(lineObjectsParent);

                line.GetComponent<StretchLine>().Setup(levels[i].transform, levels[i + 1].transform);

                var linePart = line.GetComponent<tk2dSprite>();

                lineSprites.Add(linePart);

                // Get body
                while (true)
                {
                    // Draws random sprite definitions until one has a name starting with b, and
                    // uses it as the line body.
                    var body = lineCollection.spriteDefinitions[UnityEngine.Random.Range(0, lineCollection.Count)];

                    if (body.name.StartsWith("b"))
                    {
                        // set body
                        linePart.SetSprite(lineCollection, body.name);
                        break;
                    }
                }

                // Adds four variation sprites, each drawn until a name starts with v. Decrementing
                // j repeats a draw without counting the miss. Each variation is a child at the
                // line's origin and is added to lineSprites.
                for (int j = 0; j < 4; ++j)
                {
                    // get variation if any
                    var variation = lineCollection.spriteDefinitions[UnityEngine.Random.Range(0, lineCollection.Count)];

                    if (variation.name.StartsWith("v"))
                    {
                        var variationContainer = new GameObject("variation");

                        variationContainer.transform.SetParent(line.transform);

                        variationContainer.transform.localPosition = Vector3.zero;

                        var variationLinePart = variationContainer.AddComponent<tk2dSprite>();

                        variationLinePart.SetSprite(lineCollection, variation.name);

                        lineSprites.Add(variationLinePart);
                    }
                    else
                    {
                        --j;
                        continue;
                    }

                }
            }

            UnityEngine.Random.seed = (int)(DateTime.Now.ToBinary() % (long)(int.MaxValue));

            // Registers the main camera's 2D layer and the fullscreen layer with TouchScript's
            // TouchManager.
            TouchScript.TouchManager.Instance.AddLayer(cameraMain.GetComponent<CameraLayer2D>());
            TouchScript.TouchManager.Instance.AddLayer(GetComponent<FullscreenLayer>());

            FriendDataList.Instance.OnFriendDataListUpdated += new Action(friendDataList_OnFriendDataListUpdated);





            // The offsets come from the border objects for the current aspect ratio. They are
            // passed to the camera and kept for MoveMainCameraUpAndDownSlowly.
            upOffset = TopBorder.GetComponent<GetCameraOffsetScript>().GetCameraOffset(cameraMain.aspect);
            downOffset = BottomBorder.GetComponent<GetCameraOffsetScript>().GetCameraOffset(cameraMain.aspect);

            mainCameraLevel.SetOffsets(upOffset, downOffset);
        }
    }

    /// <summary>
    /// Fills the popup's friend list for one level. A friend is listed only if they completed the
    /// level, have a best score, and their picture is already cached; this method only reads the
    /// picture cache. The player's own entry is added last and becomes the scroll target; without
    /// it the list scrolls through all friends. DoneAddingFriends runs even when friendData is
    /// null, leaving the list empty.
    /// </summary>
    private void setupLevelSelectionFriends(string levelName, List<FriendDataList.FriendData> friendData, LevelInfoReadOnly levelInfo)
    {
        if (levelSelectionPopup == null)
        {
            return;
        }

        RectTransform scrollCenterTarget = null;

        levelSelectionPopup.ClearFriends();

        if (friendData != null)
        {
            for (int j = 0; j < friendData.Count; ++j)
            {
                var friend = friendData[j];
                var friendLevelInfo = friend.GameData.GetLevel(levelName);
                if (friendLevelInfo != null && friendLevelInfo.CompletedTotal > 0 && friendLevelInfo.BestScore != null)
                {
                    var texture = FacebookProfilePictureCache.GetPictureFromCache(friend.FacebookFriend.PictureURL);
                    if (texture == null)
					{
						continue;
					}

                    levelSelectionPopup.AddFriend(friend.FacebookFriend.FirstName, friendLevelInfo.BestScore.ScoreTotal, friendLevelInfo.BestScore.Stars, texture, false);
                }
            }

            var meUserData = FacebookSelfData.Instance.GetMeCached();
            // meUserData is nullable. The player's own entry needs cached profile data, but unlike
            // a friend's entry it is added even when its picture lookup returns nothing.
            if (levelInfo != null && levelInfo.CompletedTotal > 0 && levelInfo.BestScore != null && meUserData.HasValue)
            {
				var me = meUserData.Value;
                var texture = FacebookProfilePictureCache.GetPictureFromCache(me.PictureURL);
                var score = levelInfo.BestScore;
                scrollCenterTarget = levelSelectionPopup.AddFriend(meUserData.Value.FirstName, score.ScoreTotal, score.Stars, texture, true);
            }
        }

        levelSelectionPopup.DoneAddingFriends();

        if (scrollCenterTarget != null)
        {
            levelSelectionPopup.ScrollFriendsTo(scrollCenterTarget);
        }
        else
        {
            levelSelectionPopup.ScrollTroughFriends();
        }
    }

    /// <summary>
    /// The first switch refreshes the counters for frequent changes. The second rebuilds every
    /// level marker, but only for ALL and GAME_SESSION. Any other reason changes nothing here.
    /// </summary>
    void updateState(GameDataReadOnly gameData, GameDataService.DataChangedReason reason)
    {
        switch (reason)
        {
            case GameDataService.DataChangedReason.ALL:
            case GameDataService.DataChangedReason.ENERGY_CHANGE:
            case GameDataService.DataChangedReason.DIAMOND_CHANGE:
            case GameDataService.DataChangedReason.GAME_SESSION:
                if(!isFalseData)
                    // Update GUI/State which changes frequently
                    updateGuiInfo(gameData);
                break;
        }

        switch (reason)
        {
            case GameDataService.DataChangedReason.ALL:
            case GameDataService.DataChangedReason.GAME_SESSION:
                {
                    // Update GUI/State which only changes when game scene is exited

                    for (int i = 0;i<levelSelectionButtons.Count;i++)
					{
						// LateUpdate shrinks markers and colliders every frame. The collider
						// belongs to the level node and outlives the marker, so its rest radius is
						// put back here, or it would stay shrunk after the entries are cleared.
						levelSelectionButtons[i].starTransform.localScale = levelSelectionButtons[i].targetScale;
                        levelSelectionButtons[i].circleCollider2D.radius = levelSelectionButtons[i].targetRadius;
                    }
                    levelSelectionButtons.Clear();
                    // Default no see next level
                    bool doneWithNextLevel = false;
                    // Set by the previous scene. When true, the next-level marker is animated from
                    // the level just played instead of being placed directly.
                    bool transitionToNextLevel = SceneDataInjection.Get<bool>(KEY_TransitionNextLevel, false);

                    // Shows the coming-soon panel when the next level number is beyond the last
                    // node, for example next level 41 on a 40-level map.
                    MoreLevelsComingSoon_Panel.gameObject.SetActive(gameData.GetNextLevel() > levels.Count);

                    int levelNo = 1;
                    // Walks level numbers from 1; i only bounds the loop at 5000. The loop ends at
                    // the first number without a node.
                    for (int i = 0; i < 5000; ++i)
                    {
                        string strLevelName = levelNo.ToString();

                        Transform levelTransform = getLevelTransform(levelNo);
                        if (levelTransform != null)
                        {
                            // Remove all children
                            for (int j = levelTransform.childCount - 1; j >= 0; --j)
                            {
                                // Clears the old marker, any next-level marker and the friend
                                // badges nested under it. Destroy takes effect at the end of the
                                // frame.
                                Destroy(levelTransform.GetChild(j).gameObject);
                            }
                            lastLevelNo = levelNo;
                        }
                        else
                        {
                            break;
                        }

                        LevelInfoReadOnly level = gameData.GetLevel(strLevelName);

                        GameObject starsContainer = new GameObject("stars");
                        starsContainer.transform.SetParent(levelTransform, /*worldpositionstays:*/false);

                        // Move apropriately
                        var starTransformPosition = starsContainer.transform.position + new Vector3(0, 0, -2);

                        Transform starTransform = null;
                        // Chooses the marker: a completed level with a best score shows
                        // starPrefabs indexed by its star count, the next level shows
                        // starPrefabs[0], and any other level shows the locked prefab.
                        if (level != null && level.CompletedTotal > 0 && level.BestScore != null)
                        {
                            // Show score
                            starTransform = Instantiate(starPrefabs[level.BestScore.Stars]);
                        }
                        else if (int.Parse(strLevelName) == gameData.GetNextLevel())
                        {
                            // Show empty star
                            starTransform = Instantiate(starPrefabs[0]);
                        }
                        else
                        {
                            // Show locked
                            starTransform = Instantiate(lockedPrefab);
                        }

                        starTransform.SetParent(starsContainer.transform, false);
                        starTransform.position = starTransformPosition;

                        {
                            
                            // levelMinY and levelMaxY only widen across rebuilds. They feed the
                            // camera focus shift in LateUpdate.
                            levelMinY = Math.Min(levelMinY, starTransformPosition.y);
                            levelMaxY = Math.Max(levelMaxY, starTransformPosition.y);
                        }

                        // Dividing by the level's x scale cancels the parent's scale. For example,
                        // a level scaled 2 gives the marker 0.5, so it draws at unit size. This
                        // value is stored as the rest scale.
                        starTransform.localScale = Vector3.one / levelTransform.localScale.x;
                        var levelCircleCollider = levelTransform.GetComponent<CircleCollider2D>();
                        levelSelectionButtons.Add(new LevelButton(starTransform.localScale,starTransform,levelCircleCollider.radius,levelCircleCollider));

                        var text = starTransform.GetComponentInChildren<Text>();

                        if (text != null)
                        {
                            text.text = strLevelName;
                        }
                        // In transition mode, the marker is made on the level named by
                        // KEY_PreviousPlayedLevel, defaulting to the next level in the data, and
                        // moved to the following level. The last level cannot start this because
                        // it has no following node.
                        if (transitionToNextLevel)
                        {
                            Transform nextLevelUnlocked = getLevelTransform(levelNo + 1);
                            if (nextLevelUnlocked != null)
                            {
                                var nextPlayedLevel = SceneDataInjection.Get<string>(KEY_PreviousPlayedLevel, gameData.GetNextLevel().ToString());
                                var levelNumber = int.Parse(nextPlayedLevel);
                                if (levelNo == levelNumber)
                                {
                                    var nextLevelName = (levelNo + 1).ToString();
                                    var nextLevelInfo = gameData.GetLevel(nextLevelName);



                                    // We are the previous level to next level.
                                    var nextLevelTrans = Instantiate(nextLevelPrefab);
                                    nextLevelTrans.SetParent(levelTransform, false);
                                    // The move takes 3 seconds after a 0.35 second delay. On
                                    // completion the marker is reparented to its destination,
                                    // keeping its world position, and the popup for that level
                                    // opens unless the player tapped a level meanwhile.
                                    nextLevelTrans.DOMove(nextLevelUnlocked.position, 3.0f)
                                        .OnComplete(() =>
                                        {
                                            nextLevelTrans.position = nextLevelUnlocked.position;
                                            nextLevelTrans.SetParent(nextLevelUnlocked, true);
                                            if (userInteracted == false)
                                            {
                                                if (nextLevelInfo == null || nextLevelInfo.BestScore == null)
                                                {
                                                    levelSelectionPopup.SetupNoData(nextLevelName);
                                                }
                                                else
                                                {
                                                    levelSelectionPopup.Setup(nextLevelName, nextLevelInfo.BestScore);
                                                }

                                                var friendData = FriendDataList.Instance.GetFriendData();
                                                setupLevelSelectionFriends(nextLevelName, friendData, nextLevelInfo);
                                                fadeInDialog(levelSelectionPopup);

                                                levelSelectionPopup.OnPlay = delegate
                                                {
                                                    _levelSelectionPopup_OnPlay(nextLevelName);
                                                };
                                            }
                                        })
										.SetEase(Ease.InOutQuad)
										.SetDelay(0.35f);
                                    // The camera snaps to the destination at once, while the
                                    // marker is still travelling.
                                    doneWithNextLevel = true;
                                    autoScroll.SnapToPosition(nextLevelUnlocked.position);

                                }
                            }
                        }
                        else
                        {
                            // Without a transition, the marker goes on the next level only if that
                            // level is not marked finished.
                            if (level == null || !level.IsFinished)
                            {
                                if (levelNo == gameData.GetNextLevel())
                                {
                                    var nextLevelTrans = Instantiate(nextLevelPrefab);
                                    nextLevelTrans.SetParent(levelTransform, false);
                                    doneWithNextLevel = true;
                                }
                            }
                        }
                        levelNo++;
                    }

                    // Runs when no marker was placed, for example when the next level is past the
                    // last node or the transition found no following level. The last node then
                    // gets the marker, and in transition mode the camera snaps to it.
                    if (!doneWithNextLevel)
                    {
                        var trans = levels[levels.Count - 1];

                        var nextLevelTrans = Instantiate(nextLevelPrefab);
                        nextLevelTrans.SetParent(trans.transform, false);
                        doneWithNextLevel = true;
                        if (transitionToNextLevel)
                        {
                            autoScroll.SnapToPosition(trans.transform.position);
                        }
                    }

                    // Snaps to the next level's start position, falling back to the last level
                    // found when the next number has no node.
                    if (SceneDataInjection.Get<bool>(KEY_SnapToCharacterPosition, false))
                    {
                        Vector3 destination;
                        if (InitialLevelPositions.TryGetValue(gameData.GetNextLevel(), out destination)
                            || InitialLevelPositions.TryGetValue(lastLevelNo, out destination))
                        {
                            autoScroll.SnapToPosition(destination);
                        }
                    }

                    // The reward differences default to 0, in which case the coroutine changes
                    // nothing. The level name defaults to "1".
                    int diffStars = SceneDataInjection.Get<int>(KEY_DiffStars, 0);
                    int diffDiamonds = SceneDataInjection.Get<int>(KEY_DiffDiamonds, 0);

                    StartCoroutine(SpawnDiamondsAndStars(diffDiamonds, diffStars, SceneDataInjection.Get<string>(KEY_LastLevelPlayed, "1")));

                    // Badges are rebuilt after the markers because they are parented to the
                    // levelSelectionButtons entries created above.
                    updateFriendBadges();

                    SceneDataInjection.Remove(KEY_SnapToCharacterPosition);
                    SceneDataInjection.Remove(KEY_TransitionNextLevel);
                    SceneDataInjection.Remove(KEY_DiffStars);
                    SceneDataInjection.Remove(KEY_DiffDiamonds);
                    SceneDataInjection.Remove(KEY_LastLevelPlayed);
                }
                break;
        }
    }

    /// <summary>
    /// Sums best total scores and best diamonds over level names 1 to 5000, whether or not a node
    /// exists for them. It also counts the levels whose best result has exactly 3 stars, and sends
    /// that single count to all three star achievements.
    /// </summary>
    private void updateLeaderboardData(GameData_ns.GameDataReadOnly gameData)
    {
        int numberOfStars = 0;
        long totalScore = 0;
        long diamondScore = 0;
        int levelNo = 1;
        for (int i = 0; i < 5000; ++i)
        {
            string strLevelName = levelNo.ToString();

            GameData_ns.LevelInfoReadOnly level = gameData.GetLevel(strLevelName);
            if (level != null && level.BestScore != null)
            {
                if (level.BestScore.Stars == 3)
                {
                    numberOfStars++;
                }
                totalScore += level.BestScore.ScoreTotal;
                diamondScore += level.BestScore.Diamonds;
            }

            levelNo++;
        }
        LeaderboardController.Instance.SetAchievementStep("a_stars20", numberOfStars);
        LeaderboardController.Instance.SetAchievementStep("a_stars30", numberOfStars);
        LeaderboardController.Instance.SetAchievementStep("a_stars40", numberOfStars);

        LeaderboardController.Instance.SetScore("l_totalScore", totalScore);
        LeaderboardController.Instance.SetScore("l_diamondScore", diamondScore);
    }

    /// <summary>
    /// Shows the counters at their values from before the reward, then animates diamonds and, 0.1
    /// seconds later, stars. Each spawner calls its end action once; when completeCount reaches 2,
    /// the real data is restored and the tally sound stops. When neither difference is positive,
    /// nothing happens.
    /// </summary>
    IEnumerator SpawnDiamondsAndStars(int diffDiamonds, int diffStars, string levelName)
    {
        if (diffDiamonds > 0 || diffStars > 0)
        {
            isFalseData = true;
            // For example, holding 120 diamonds after earning 15 shows 105 until the icons arrive.
            diamondCount.text = Mathf.Abs(GameDataService.Data.Diamonds - diffDiamonds).ToString();
            starCount.text = Mathf.Abs(GameDataService.Data.TotalStars - diffStars).ToString();
            yield return new WaitForSeconds(0.3f);
            Action onDone = () =>
            {
                isFalseData = false;
                updateGuiInfo(GameDataService.Data);
                DiamondStarCountSoundSource.Stop();
            };

            int completeCount = 0;
            // Both end callbacks share completeCount. A spawner with a zero difference calls its
            // end action at once, so onDone still runs once the other finishes.
            SpawnDiamonds(diffDiamonds, levelName, () =>
            {
                if (++completeCount == 2)
                {
                    onDone();
                }
            },()=> {
                // The tally sound starts on the first arrival from either spawner; the isPlaying
                // check avoids restarting it while it plays.
                if (!DiamondStarCountSoundSource.isPlaying)
                    DiamondStarCountSoundSource.Play();
            });
            yield return new WaitForSeconds(0.1f);
            SpawnStars(diffStars, levelName, () =>
            {
                if (++completeCount == 2)
                {
                    onDone();
                }

            }, () => {
                if(!DiamondStarCountSoundSource.isPlaying)
                    DiamondStarCountSoundSource.Play();
            });
        }
    }

    /// <summary>
    /// Spawns up to 10 icons between the level's screen position and the diamond counter over 2
    /// seconds. Each icon raises the counter by diffDiamonds / iconCount; for example, 25 diamonds
    /// over 10 icons add 2.5 each, shown truncated as 2, 5, 7, 10 and so on above the start value.
    /// On completion the text is set from real data and OnEnd runs. With no diamonds, OnEnd runs at
    /// once.
    /// </summary>
    private void SpawnDiamonds(int diffDiamonds, string levelName, Action OnEnd, Action OnEndBegin)
    {
        if (diffDiamonds > 0)
        {
            var levelTransform = getLevelTransform(int.Parse(levelName));

            var startScreenPos = IconSpawner.GetScreenSpacePos(diamondCount.GetComponentInParent<Canvas>(), diamondCount.rectTransform);
            Vector3 startWorldPos = startScreenPos;

            var endWorldPos = IconSpawner.GetScreenSpacePos(cameraMain, levelTransform);
            int iconCount = Math.Min(10, diffDiamonds);
            // The start value is read back from the counter text, so SpawnDiamondsAndStars must
            // have set that text first.
            int initialDiamonds = int.Parse(diamondCount.text);
            float currentDiamondDiff = 0f;
            IconSpawner.Instance.SpawnIcon(DiamondIconPrefab, endWorldPos, startWorldPos, 2.0f, iconCount, (v) =>
            {

                if (OnEndBegin != null) {
                    OnEndBegin();
                    // Nulling the captured parameter makes OnEndBegin run only on the first
                    // arrival.
                    OnEndBegin = null;
                }

                currentDiamondDiff += (float)diffDiamonds / iconCount;
                diamondCount.text = Mathf.Abs(initialDiamonds + (int)currentDiamondDiff).ToString();
                // Each arrival pulses the counter up to 1.25 and back, each half lasting SpawnTime
                // / iconCount / 2.
                diamondCount.transform.DOScale(1.25f, IconSpawner.Instance.SpawnTime / iconCount / 2f)
                    .OnComplete(() =>
                    {
                        diamondCount.transform.DOScale(1f, IconSpawner.Instance.SpawnTime / iconCount / 2f);
                    });
            }, /*OnComplete*/() =>
            {
                diamondCount.text = GameDataService.Data.Diamonds.ToString();
                if (OnEnd != null)
                    OnEnd();
            });
        }
        else
        {
            if (OnEnd != null)
                OnEnd();
        }
    }

    /// <summary>
    /// Follows the same flow as SpawnDiamonds for the star counter. It spawns Math.Min(3,
    /// diffStars) icons; each arrival adds diffStars / Math.Min(10, diffStars), truncated after
    /// being added to the start value. The final text comes from the data.
    /// </summary>
    private void SpawnStars(int diffStars, string levelName, Action OnEnd, Action OnEndBegin)
    {
        if (diffStars > 0)
        {
            var levelTransform = getLevelTransform(int.Parse(levelName));

            var startScreenPos = IconSpawner.GetScreenSpacePos(starCount.GetComponentInParent<Canvas>(), starCount.rectTransform);
            Vector3 startWorldPos = startScreenPos;

            var endWorldPos = IconSpawner.GetScreenSpacePos(cameraMain, levelTransform);
            int iconCount = Math.Min(10, diffStars);
            int initialStars = int.Parse(starCount.text);
            float currentStarDiff = 0f;
            IconSpawner.Instance.SpawnIcon(StarIconPrefab, endWorldPos, startWorldPos, 2.0f, Math.Min(3, diffStars), (v) =>
            {

                if (OnEndBegin != null) {
                    OnEndBegin();
                    OnEndBegin = null;
                }

                currentStarDiff += (float)diffStars / iconCount;
                starCount.text = ((int)(initialStars + currentStarDiff)).ToString();
                starCount.transform.DOScale(1.25f, IconSpawner.Instance.SpawnTime / iconCount / 2f)
                    .OnComplete(() =>
                    {
                        starCount.transform.DOScale(1f, IconSpawner.Instance.SpawnTime / iconCount / 2f);
                    });
            }, /*OnComplete*/() =>
            {
                starCount.text = GameDataService.Data.TotalStars.ToString();
                if (OnEnd != null)
                    OnEnd();
            });
        }
        else
        {
            if (OnEnd != null)
            {
                OnEnd();
            }
        }
    }

    /// <summary>
    /// Writes all three counters straight from the data. The energy text comes from
    /// GetEnergyRichText(0).
    /// </summary>
    private void updateGuiInfo(GameDataReadOnly gameData)
    {
        diamondCount.text = gameData.Diamonds.ToString();
        starCount.text = gameData.TotalStars.ToString();
        energyCount.text = gameData.GetEnergyRichText(0);
    }

    void gameDataService_OnDataChanged(GameDataService.DataChangedReason reason)
    {
        Debug.Log("Updating level selection state");

        updateState(GameDataService.Data, reason);
    }

    /// <summary>
    /// Switches the audio mix to the dialog snapshot and disables the back key until the fade-out
    /// completes. Removing the handler before adding it keeps a single subscription when the same
    /// dialog is opened again.
    /// </summary>
    private void fadeInDialog(DialogBase dialog)
    {
        GameAudioMixerGroupsData.Transition(
            GameAudioMixerGroupsData.Instance.SnapshotLevelSelectionDialog,
            GameAudioMixerGroupsData.Instance.DefaultTransitionTime);

        
        dialog.OnFadeOutComplete -= fadeInDialogFadeOutComplete;
        dialog.OnFadeOutComplete += fadeInDialogFadeOutComplete;
        dialog.FadeIn(null);
		escapeKeyExits = false;
	}

	/// <summary>
	/// Restores the level-selection audio snapshot and re-enables the back key.
	/// </summary>
	void fadeInDialogFadeOutComplete()
	{
		GameAudioMixerGroupsData.Transition(
			GameAudioMixerGroupsData.Instance.SnapshotLevelSelection,
			GameAudioMixerGroupsData.Instance.DefaultTransitionTime);

		escapeKeyExits = true;
	}

    /// <summary>
    /// Maps a 1-based level number to its node. Zero, negative or past-the-end numbers give null,
    /// which callers treat as the end of the map.
    /// </summary>
    private Transform getLevelTransform(int levelNo)
    {
        int lvlIndex = levelNo - 1;
        if (lvlIndex >= 0 && lvlIndex < levels.Count)
        {
            return levels[lvlIndex].transform;
        }
        return null;
    }

    /// <summary>
    /// Handlers are removed using new delegate instances, which match because delegates compare by
    /// target and method. The singletons are null-checked; the gestures and popup are not.
    /// </summary>
    void OnDestroy()
    {
        MusicDJ.Deactivate();
        panGesture.Panned -= new EventHandler<EventArgs>(panGesture_Panned);
        panGesture.PanCompleted -= new EventHandler<EventArgs>(panGesture_Completed);
        pressGesture.Pressed -= new EventHandler<EventArgs>(pressGesture_Pressed);
        if (GameDataService.Instance != null)
        {
            GameDataService.Instance.OnDataChanged -= new Action<GameDataService.DataChangedReason>(gameDataService_OnDataChanged);
        }
        
        levelSelectionPopup.OnQuit -= new Action(levelSelectionPopup_OnQuit);
        if (FriendDataList.Instance != null)
        {
            FriendDataList.Instance.OnFriendDataListUpdated -= new Action(friendDataList_OnFriendDataListUpdated);
        }

        if (SyncManager.Instance != null)
        {
            SyncManager.Instance.OnNewUser -= syncManager_OnNewUser;
            SyncManager.Instance.OnOnlineStatusChanged -= syncManager_OnOnlineStatusChanged;
        }
    }

    /// <summary>
    /// Rebuilds the badges and, if the popup has a level set, refreshes its friend list with the
    /// new data.
    /// </summary>
    private void friendDataList_OnFriendDataListUpdated()
    {
        updateFriendBadges();

        if (levelSelectionPopup != null && levelSelectionPopup.Level != null)
        {
            var friendData = FriendDataList.Instance.GetFriendData();
            var gameData = GameDataService.Data;
            var levelInfo = gameData.GetLevel(levelSelectionPopup.Level);
            setupLevelSelectionFriends(levelSelectionPopup.Level, friendData, levelInfo);
        }
    }

    /// <summary>
    /// Destroys the old badges. Then, for each level, it gathers the friends with a picture URL
    /// whose next level is that level, sorts them, and fans their badges over that level's marker.
    /// Each badge stays hidden until its picture loads.
    /// </summary>
    void updateFriendBadges()
    {
        // Remove old:
        for (int i = 0; i < friendBadgeGameObjects.Count; ++i)
        {
            if (friendBadgeGameObjects[i] != null)
                Destroy(friendBadgeGameObjects[i]);
        }
        friendBadgeGameObjects.Clear();

        var friendData = FriendDataList.Instance.GetFriendData();

        if (friendData != null)
        {
            Debug.LogFormat("Got friends data: count: {0}", friendData.Count);

            var levelFriends = new List<FriendDataList.FriendData>(5);
            var friendsTransforms = new List<Transform>(5);


            for (int i = 0; i < levels.Count; ++i)
            {
                for (int j = 0; j < friendData.Count; ++j)
                {
                    var f = friendData[j];

                    if (f.FacebookFriend.PictureURL != null
                        && f.FacebookFriend.PictureURL.Length > 0
                        && f.GameData.GetNextLevel() - 1 == i)
                    {
                        levelFriends.Add(f);
                    }
                }

                // Negating CompareTo sorts by total stars, highest first.
                levelFriends.Sort((f1, f2) =>
                {
                    return -(f1.GameData.TotalStars.CompareTo(f2.GameData.TotalStars));
                });

                for (int j = 0; j < levelFriends.Count; ++j)
                {
                    var f = levelFriends[j];
                    var friendBadge = Instantiate(friendBadgePrefab);

                    // GetNextLevel() - 1 equals i here, so the badge is parented to this level's
                    // marker.
                    friendBadge.SetParent(levelSelectionButtons[f.GameData.GetNextLevel() - 1].starTransform, /*worldPositionStays:*/false);
                    friendsTransforms.Add(friendBadge);

                    // Friend picture mesh renderer
                    var fbPictureMesh = friendBadge.GetComponentInChildren<SpriteRenderer>();

                    friendBadgeGameObjects.Add(friendBadge.gameObject);
                    friendBadge.gameObject.SetActive(false);

                    // Load failures are logged and swallowed, leaving that badge hidden.
                    FacebookProfilePictureCache.GetPicture(f.FacebookFriend.PictureURL)
                    .CatchIgnore((Exception ex) =>
                    {
                        Debug.LogException(ex);
                    }).Subscribe(tex =>
                    {
                        friendBadge.gameObject.SetActive(true);
                        fbPictureMesh.sprite = Sprite.Create(tex, /*rect*/new Rect(0.0f, 0.0f, tex.width, tex.height), new Vector2(0.5f, 0.5f));
                    });
                }

                float FIXED_RADIUS = 0.70f;
                Vector3 SCALE = Vector3.one * 1.30f;
                float ANGLE_L = -60f, ANGLE_R = 60f;

                // Two or more badges spread over an arc of radius 0.7, from -60 to 60 degrees
                // around straight up. With 3 badges the angles are -60, 0 and 60, giving about
                // (0.61, 0.35), (0, 0.7) and (-0.61, 0.35); z = j layers them. A single badge sits
                // straight up.
                if (friendsTransforms.Count >= 2)
                {
                    for (int j = 0; j < friendsTransforms.Count; ++j)
                    {
                        var ft = friendsTransforms[j];
                        var angle = Mathf.Lerp(ANGLE_L, ANGLE_R, (float)j / (float)(friendsTransforms.Count - 1));
                        ft.localPosition = new Vector3(
                            FIXED_RADIUS * Mathf.Cos(Mathf.Deg2Rad * (angle + 90f)),
                            FIXED_RADIUS * Mathf.Sin(Mathf.Deg2Rad * (angle + 90f)),
                            j);
                    }
                }
                else if (friendsTransforms.Count == 1)
                {
                    friendsTransforms[0].localPosition = new Vector3(
                            0f,
                            FIXED_RADIUS,
                            0f);
                }

                for (int j = 0; j < friendsTransforms.Count; ++j)
                {
                    friendsTransforms[j].localScale = SCALE;
                }

                // The lists are reused for every level, so they are cleared before the next one.
                friendsTransforms.Clear();
                levelFriends.Clear();
            }
        }
    }


    /// <summary>
    /// Copies the public tuning fields to every pull joint, connection joint and body.
    /// </summary>
    private void applyJointParams()
    {
        foreach (var j in jointsPull)
        {
            j.frequency = pullFrequency;
            j.dampingRatio = pullDamping;
        }

        foreach (var j in jointsConnection)
        {
            j.frequency = connectionFrequency;
            j.dampingRatio = connectionDamping;
        }

        foreach (var rb in rigidBodies)
        {
            rb.drag = linearDrag;
        }
    }

    /// <summary>
    /// While mouse button 0 is held and the levels are released, every node except the one nearest
    /// the pointer gets an impulse of 0.7 straight away from it. The springs then pull the nodes
    /// back.
    /// </summary>
    void FixedUpdate()
    {
        if (Input.GetMouseButton(0) && !holdLevelButtonsOutOfScreen)
        {
            Vector2 touchPos = cameraMain.ScreenToWorldPoint(Input.mousePosition).vec2();

            var box = GameObject.Find("/Levels").transform;

            Transform closestChild = box.GetChild(0);
            float closestDistanceSqr = float.MaxValue;

            foreach (Transform child in box)
            {
                var childPos = child.position.vec2();

                var d = childPos - touchPos;
                float lengthSqr = d.sqrMagnitude;

                if (lengthSqr < closestDistanceSqr)
                {
                    closestDistanceSqr = lengthSqr;
                    closestChild = child;
                }
            }

            foreach (Transform child in box)
            {
                if (child != closestChild)
                {
                    var childPos = child.position.vec2();

                    float forceMagnitude = 0.7f;
                    child.GetComponent<Rigidbody2D>().AddForce((childPos - touchPos).normalized * forceMagnitude,
                        ForceMode2D.Impulse);
                }
            }
        }
    }

    void Update()
    {
        
    }

    public void AndroidBackKey()
    {
        // The back key returns to the main menu only when no fadeInDialog dialog is open.
        if (escapeKeyExits)
        {
            OnShowMainMenu();
        }
    }

    public void SetHoldLevelButtonsOutOfScreen(bool hold)
    {
        holdLevelButtonsOutOfScreen = hold;
    }

    /// <summary>
    /// Acts only while levels are held. Clearing the flag stops the scatter in LateUpdate, so the
    /// pull springs draw the nodes home. The line sprites are shown fully transparent and faded to
    /// opaque over 1.5 seconds.
    /// </summary>
    public void FadeInButtons()
    {
        if (!holdLevelButtonsOutOfScreen) return;

        holdLevelButtonsOutOfScreen = false;


        foreach (var sprite in lineSprites)
        {
            sprite.gameObject.SetActive(true);
            sprite.color = new Color(1f, 1f, 1f, 0f);
        }

        DOTween.To((v) =>
        {
            foreach (var sprite in lineSprites)
            {
                sprite.color = new Color(1f, 1f, 1f, v);
            }
        }, 0f, 1f, 1.5f);
    }

    public void StopAutoScrolling()
    {
        autoScroll.StopScrolling();
    }

    /// <summary>
    /// Does nothing when the next level number has no node, for example once every level is done.
    /// </summary>
    public void StartAutoScrolling()
    {
        var nextLevelId = GameDataService.Data.GetNextLevel();

        if (InitialLevelPositions.ContainsKey(nextLevelId))
        {
            autoScroll.ScrollToTargetLevel(InitialLevelPositions[nextLevelId]);
        }
    }

    /// <summary>
    /// slowUpDownTweenTarget and slowdownTweenTarget are plain objects used only as DOTween
    /// targets, to group the tweens and kill them later.
    /// </summary>
    object slowUpDownTweenTarget = new object();

    /// <summary>
    /// Moves the camera toward whichever border is farther, with a duration equal to that distance
    /// in world units; for example, 12 units away takes 12 seconds under EaseCameraMove. Any
    /// earlier move on the same target is killed first. The target y puts the camera one
    /// orthographic half-height inside the border, shifted by that border's offset.
    /// </summary>
    public void MoveMainCameraUpAndDownSlowly(System.Action OnComplete)
    {
        DOTween.Kill(slowUpDownTweenTarget);



        float upY = Mathf.Abs(cameraMain.transform.position.y - (TopBorder.position.y) + upOffset);
        float downY = Mathf.Abs(cameraMain.transform.position.y - (BottomBorder.position.y) + downOffset);
        if(upY > downY)
        {
            cameraMain.transform.DOMoveY(TopBorder.position.y - cameraMain.orthographicSize + upOffset, upY)
                .SetEase(EaseCameraMove)
                .OnComplete( () => { if (OnComplete != null) OnComplete(); })
            .SetTarget(slowUpDownTweenTarget);
        }
        else
        {
            cameraMain.transform.DOMoveY(BottomBorder.position.y + cameraMain.orthographicSize + downOffset, downY)
            .SetEase(EaseCameraMove)
            .OnComplete(() => { if (OnComplete != null) OnComplete(); })
            .SetTarget(slowUpDownTweenTarget);
        }
    }

    public void StopMoveMaincameraUpDownSlowly()
    {
        // Each running camera tween's timeScale is eased to 0 over 1 second and then killed. iCopy
        // gives each closure its own index, because the for variable is shared across iterations.
        // The slowdown tweens carry slowdownTweenTarget so StopSlowdown can finish them early.
        var arrayList = DOTween.TweensByTarget(slowUpDownTweenTarget);
        if (arrayList == null)
            return;
        for (int i = 0; i < arrayList.Count; ++i)
        {
            int iCopy = i;
            DOTween.To(()=> {
                return arrayList[iCopy].timeScale;
            }, (v)=> {
                arrayList[iCopy].timeScale = v;
            },0,1)
            .OnComplete( () => {
                arrayList[iCopy].Kill();
            })
            .SetTarget(slowdownTweenTarget);
        }
    }

    object slowdownTweenTarget = new object();
    /// <summary>
    /// Completing instead of killing runs each slowdown's OnComplete, so the camera tween it was
    /// slowing is killed as well.
    /// </summary>
    void StopSlowdown()
    {
        DOTween.Kill(slowdownTweenTarget, complete: true);
    }

    /// <summary>
    /// upOffset and downOffset are set in Start. levelMinY and levelMaxY start at 0 and widen
    /// across rebuilds.
    /// </summary>
    float upOffset, downOffset, levelMinY, levelMaxY;
    /// <summary>
    /// While held, puts odd levels at x = -4 and even levels at x = 4, each at its start y plus a
    /// fixed offset: the fractional part of i × 123.456, minus 0.5, times 9, which stays within
    /// ±4.5. For level 1 that is (0.456 - 0.5) × 9 ≈ -0.4. Setting positions every frame overrides
    /// the springs, and the lines are hidden when the first one is still active.
    /// </summary>
    void LateUpdate()
    {
        if (holdLevelButtonsOutOfScreen)
        {
            // Scatter the levels:
            for (int i = 1; ; ++i)
            {
                var levelTransform = getLevelTransform(i);

                if (levelTransform != null)
                {
                    float gen = ((((i * 123.456f) % 1f) - 0.5f));

                    levelTransform.position = new Vector3((i % 2 == 1) ? -4 : 4,
                        InitialLevelPositions[i].y + gen * 9f,
                        levelTransform.position.z);
                }
                else
                {
                    break;
                }
            }

            if (lineSprites[0].gameObject.activeSelf)
            {
                foreach (var sprite in lineSprites)
                {
                    sprite.gameObject.SetActive(false);
                }
            }
        }
        else
        {
            for(int i =0;i<levelSelectionButtons.Count;i++)
			{
				var button = levelSelectionButtons[i];

                // angle_max and angle_min measure how far the marker range reaches past the camera
                // limits. The focus y moves toward them as the camera nears either end: at
                // progress 0.75 by half of angle_max, at 0.5 not at all.
                float angle_max = levelMaxY - mainCameraLevel.MaxY;
                float angle_min = levelMinY - mainCameraLevel.MinY;
                float cameraPosProgress = mainCameraLevel.getPositionProgress();
                float angleProgress = ((angle_max) * Mathf.Max(cameraPosProgress - 0.5f, 0) * 2f)
                                    + ((angle_min) * Mathf.Max(0.5f - cameraPosProgress, 0) * 2f);
                float cameraY = mainCameraLevel.transform.position.y + angleProgress;

                var diff = Mathf.Abs(button.starTransform.position.y - cameraY);

                // Scale falls with vertical distance from the focus: fix = (diff + 5) × 0.23. A
                // marker at the focus draws at rest scale / 1.15, and one 5 units away at rest
                // scale / 2.3. The collider radius shrinks the same way.
                float fix = (diff + 5) * 0.23f;
                button.starTransform.localScale = button.targetScale * button.overrideScale / fix;
				button.circleCollider2D.radius = button.targetRadius/fix;
			}
			
        }
    }

    void _levelSelectionPopup_OnPlay(string levelName)
    {
        // Loads the level when CanUseEnergy(1) passes. Otherwise it opens a no-energy dialog,
        // whose handler destroys it after its fade-out.
        if (GameDataService.Instance.CanUseEnergy(1))
        {
            SceneTransition.LoadGameLevel(levelName,/*fade-in dark:*/false);
        }
        else
        {
            noEnergyDialog = Instantiate(NoEnergyDialogPrefab);
            noEnergy = noEnergyDialog.GetComponent<NoEnergyDialog>();

            noEnergy.Setup(cameraUI);
            noEnergy.OnFadeOutComplete += new Action(noEnergyDialog_OnFadeOutComplete);
            noEnergy.FadeIn(null);
        }
    }

    void noEnergyDialog_OnFadeOutComplete()
    {
        Destroy(noEnergy);
        Destroy(noEnergyDialog);
        noEnergyDialog = null;
        noEnergy = null;
    }

    void levelSelectionPopup_OnQuit()
    {
        // The fade-out completion handler added by fadeInDialog then restores the audio snapshot
        // and the back key.
        levelSelectionPopup.FadeOut(null);
    }

    public void UI_CommunityLevels ()
	    {
		    SceneTransition.LoadScene("CommunityLevels", true);
	    }

    public void UI_ShopButtonPressed()
    {
        // The shop dialog is created once and reused. The energy dialog below is created on every
        // press and destroyed after it fades out.
        if (shop == null)
        {
            var s = Instantiate(BuyDiamondsDialogPrefab);
            shop = s.GetComponent<BuyDiamondsDialog>();
        }
        shop.SetCamera(cameraUI);
        shop.FadeIn(null);
    }

    public void UI_AddEnergyButtonPressed()
    {
        var e = Instantiate(NoEnergyDialogPrefab);
        var shopBuy = e.GetComponent<NoEnergyDialog>();
        shopBuy.Setup(cameraUI);
        shopBuy.OnFadeOutComplete += () => Destroy(e);
        shopBuy.FadeIn(null);
    }

    public void ActivateDJ()
    {
        MusicDJ.Activate();
    }
}
