/*
 * Awake wires the instantiator, level manager and sound manager, and makes recognised swipes queue
 * rolls. Start reads the injected level, loads it and may pause behind the mechanics tutorial. The
 * instantiator's events rebuild the map object and grid tool and hand over the character, whose
 * events feed the HUD counters, the win and death paths and the movement queue. Update advances
 * the clock, input and entities, and LateUpdate executes the queued rolls. Two shared flags gate
 * the rest: paused freezes play under a dialog or minigame, and gameEnded stops the clock and
 * input once a try is won or lost.
 */
using System;
using Community;
using GameData_ns;
using Garvetra.Unity;
using MiniGames;
using TouchScript.Gestures;
using UniRx;
using UnityEngine;

/// <summary>
/// The Game scene: plays the level injected by SceneTransition ("LevelName", or a
/// CommunityLevelData) from start to win or loss. Swipes and arrow keys queue rolls, the HUD follows
/// moves, diamonds and stars, a win is scored and recorded, and the win, lose, pause, solution,
/// tutorial and no-energy dialogs are shown over the board.
/// A try that ends without a win (a death, or the HUD's restart) uses one energy; starting a new
/// try needs one, as on the level map.
/// </summary>
public class GameController : GarvetraBehaviour
{
    public Transform LevelRootObject;
    public CameraAlignWithMap CameraMapAlign;
    public Camera CameraUI;
    public Camera CameraFX;

    public GameCanvasController CanvasController;
    public GamePanelController PanelController;
    public SwipeTutorialController SwipeTutorial;
    public MusicManagerDJ MusicDJ;

    public GameObject WinScreenPrefab;
    public GameObject CommunityWinScreenPrefab;
    public GameObject LoseScreenPrefab;
    public GameObject PauseMenuPrefab;
    public GameObject SolutionDialogPrefab;
    public GameObject NoEnergyDialogPrefab;
    public Transform GameMechanicsDialogPrefab;
    public GameObject EnergyIconPrefab;

    [NonSerialized]
    public IGridTool gridTool;

    LevelManager levelManager;
    LevelInstantiator levelInstantiator;
    GameObject mapObj;
    FlickGesture flickGesture;
    CharacterMovementController movementController = new CharacterMovementController();
    CharacterMovementQueue movementQueue;
    EntityTypes.Character character;

    string levelName;
    LevelData.Level levelData;
    CommunityLevelData communityLevel;
    ISolutionLocking solutionLocking;
    GameCanvasData canvasData;

    /// <summary>
    /// Seconds of unpaused play before the end; it also stamps each queued roll and is the time the
    /// queue processes against.
    /// </summary>
    float gamePlayTime;
    int moveCount;
    int diamondCount;
    int starCount;
    // Set on a win or a lost try: input and the clock stop.
    bool gameEnded;
    // Tutorial, pause, solution and minigame stop the clock and input while they are shown.
    bool paused;
    int swipeTutorialLevel;

    PauseMenu pauseMenu;
    NoEnergyDialog noEnergyDialog;

    public LevelManager LevelManager
    {
        get { return levelManager; }
    }

    public float GamePlayTime { get { return gamePlayTime; } }

    #region Monobehaviour
    void Awake()
    {
        GameInitialize.Initialize();
        flickGesture = GetComponent<FlickGesture>();

        levelInstantiator = new LevelInstantiator(LevelRootObject);
        levelManager = new LevelManager(levelInstantiator);
        levelInstantiator.OnCreatedEntity += instantiator_OnCreatedEntity;
        levelInstantiator.OnNewMap += instantiator_OnNewMap;

        GameSoundManager soundManager = GetComponentInChildren<GameSoundManager>();
        if (soundManager != null)
            soundManager.SetData(levelManager);

        // Input before the character exists is dropped, because the queue is only made when the
        // instantiator reports the character; rolls are queued with the play time here and
        // executed in LateUpdate.
        movementController.OnRoll = (MapDirection dir) =>
        {
            if (movementQueue != null && !paused && !gameEnded)
                movementQueue.QueueRollCommand(dir, gamePlayTime);
        };
    }

    void Start()
    {
        MusicDJ.Activate();
        GameAudioMixerGroupsData.Transition(GameAudioMixerGroupsData.Instance.SnapshotGame, 0f);
        SoundManager2D.Initialize();

        if (SceneDataInjection.Exists(CommunityLevelData.KEY))
        {
            communityLevel = SceneDataInjection.Get<CommunityLevelData>(CommunityLevelData.KEY);
            levelName = communityLevel.LevelInfo.Name;
            levelData = communityLevel.GameLevelData;
            // Community levels carry their own solution, while story levels look theirs up by
            // level name.
            solutionLocking = new SolutionLockingProxyCommunity(communityLevel.LevelInfo, communityLevel.Solution, null);
        }
        else
        {
            // Without injected data the level is "1", and its JSON map is read from Resources at
            // maps/<name>.
            levelName = SceneDataInjection.Get<string>("LevelName", "1");
            levelData = LevelLoaderJSON.Load(Resources.Load<TextAsset>("maps/" + levelName).text);
            solutionLocking = new SolutionLockingProxy(levelName, null);
        }

        canvasData = CanvasController.GetCanvasData();
        PanelController.Init(levelName, communityLevel != null, GameDataService.Data.GetEnergyRichText(), canvasData);
        GameDataService.Instance.OnDataChanged += gameDataService_OnDataChanged;

        levelManager.Load(levelData);

        if (communityLevel == null)
        {
            // Null when the level has no mechanics tutorial, and play then starts at once.
            GameMechanicsDialog dialog = GameMechanicsDialogControllerBase.CreateGameMechanicsDialog(GameMechanicsDialogPrefab, levelName);
            if (dialog != null)
            {
                // The level waits until the tutorial is closed.
                paused = true;
                dialog.SetCameras(CameraUI);
                dialog.OnFadeOutComplete += () => { paused = false; };
                dialog.FadeIn();
            }

            // SwipeTutorialController knows the first three levels only.
            int levelNo;
            // For example, "2" sets up the swipe tutorial, while "12" is out of range and "abc"
            // fails to parse; both leave swipeTutorialLevel at 0, so the stop handler skips the
            // tutorial.
            if (int.TryParse(levelName, out levelNo) && levelNo >= 1 && levelNo <= 3)
            {
                swipeTutorialLevel = levelNo;
                // SwipeTutorial gets whatever character instantiator_OnCreatedEntity has stored by
                // this point.
                SwipeTutorial.Initialize(levelNo, character);
            }
        }
    }

    void OnEnable()
    {
        // Unity runs Awake before OnEnable on the same object, so flickGesture is already fetched
        // here; the subscription then follows enable and disable.
        if (flickGesture != null)
            flickGesture.Flicked += HandleFlicked;
    }

    void OnDisable()
    {
        if (flickGesture != null)
            flickGesture.Flicked -= HandleFlicked;
    }

    void OnDestroy()
    {
        if (GameDataService.Instance != null)
            GameDataService.Instance.OnDataChanged -= gameDataService_OnDataChanged;
        levelManager.Clear();
        MusicDJ.Deactivate();
    }

    void Update()
    {
        // Paused freezes the clock, input and every entity update, so the board stands still under
        // a dialog.
        if (paused)
            return;

        // After the end the board keeps updating, so finishing animations play out, but the clock
        // and input stop.
        if (!gameEnded)
        {
            gamePlayTime += Time.deltaTime;
            movementController.Update();
        }
        levelManager.Update(Time.deltaTime, true);
    }

    void LateUpdate()
    {
        // Runs after every Update of the frame, so rolls queued by this frame's input are
        // processed against the same play time.
        if (movementQueue != null && !paused)
            movementQueue.Process(gamePlayTime);
    }
    #endregion

    void HandleFlicked(object sender, EventArgs e)
    {
        movementController.SendInput(flickGesture.ScreenFlickVector);
    }

    void gameDataService_OnDataChanged(GameDataService.DataChangedReason reason)
    {
        PanelController.UpdateEnergyRichText(GameDataService.Data.GetEnergyRichText());
    }

    #region Instantiator event handlers
    void instantiator_OnNewMap(int mapSizeX, int mapSizeY)
    {
        // Destroy takes effect at the end of the frame, whereas the old map object goes at once
        // before its replacement is made; the new one is optimised a frame later.
        for (int i = 0; i < LevelRootObject.childCount; i++)
            Destroy(LevelRootObject.GetChild(i).gameObject);

        if (mapObj != null)
            DestroyImmediate(mapObj);
        LevelManager.CreateMapObject(mapSizeX, mapSizeY, out mapObj);
        RunNextFrame(() => { LevelManager.OptimizeMapObject(mapObj); });
        CameraMapAlign.MapSpriteTransform = mapObj.transform;

        // Entities created after this use the new grid tool and sound player.
        gridTool = new GridTool(mapObj);
        levelInstantiator.GridTool = gridTool;
        levelInstantiator.SoundPlayer = new EntitySoundPlayer();
    }

    void instantiator_OnCreatedEntity(Entity entity, LevelData.Entity entityData, GameObject gameObject)
    {
        if (entity is EntityTypes.Character)
        {
            character = entity as EntityTypes.Character;
            character.OnWin += character_OnWin;
            character.OnDie += character_OnDie;
            // Pre-increment shows the new total; minigame diamonds are added to the same counter.
            character.OnCollectedDiamond += (Vector2 pos) => PanelController.UpdateDiamondCount(++diamondCount);
            character.OnCollectedStar += (Vector2 pos) => PanelController.UpdateStarCount(++starCount);
            character.OnCollectedMinigame += character_OnCollectedMinigame;
            character.GetComponent<EntityTypes.RollingComponent>().OnStoppedMove += (MapDirection dir, bool immediate) =>
            {
                // Only levels 1 to 3 feed the swipe tutorial the ball's resting position.
                if (swipeTutorialLevel > 0)
                    SwipeTutorial.PlayerStopped(character.Position);
            };

            // Each executed command counts as one move, so moveCount counts rolls carried out, not
            // swipes received.
            movementQueue = new CharacterMovementQueue(0f, new CharacterMovementAdapter(character));
            movementQueue.OnCommandQueued = (CharacterMovementQueue.Command cmd) => { };
            movementQueue.OnCommandExecute = () => PanelController.UpdateMoveCount(++moveCount);
        }
    }
    #endregion

    #region Win, loss and minigames
    void character_OnWin()
    {
        // Set first, so the clock stops and loseTry does nothing afterwards: a death after the win
        // spends no energy and records no loss.
        gameEnded = true;

        if (communityLevel != null)
        {
            RunAfter(1f, showCommunityWinScreen);
            return;
        }

        // Snapshots taken before RecordGameSession, with the same data object read again after it.
        // For example, 40 diamonds before and 45 after gives diffDiamonds 5, and a next level
        // moving from 7 to 8 sets unlockedNextLevel.
        GameDataReadOnly data = GameDataService.Data;
        int diamondsBefore = data.Diamonds;
        int starsBefore = data.TotalStars;
        int nextLevelBefore = data.GetNextLevel();

        // Computed from this try's counters and the level's score info; only the win screen shows
        // it.
        var score = new ScoreCalculator(starCount, diamondCount, moveCount, gamePlayTime, ScoreCalculator.GetScoreInfo(levelName));
        GameDataService.Instance.RecordGameSession(levelName, true, diamondCount, starCount, moveCount, gamePlayTime);

        // What LevelSelection animates when the map is shown next.
        int diffDiamonds = data.Diamonds - diamondsBefore;
        int diffStars = data.TotalStars - starsBefore;
        bool unlockedNextLevel = data.GetNextLevel() != nextLevelBefore;

        // The win screen appears a second later, over a board that keeps updating.
        RunAfter(1f, () =>
        {
            WinScreen winScreen = Instantiate(WinScreenPrefab).GetComponent<WinScreen>();
            winScreen.SetCameras(CameraUI, CameraFX);
            winScreen.OnMainMenuClicked = () => goToLevelSelection(diffDiamonds, diffStars, unlockedNextLevel);
            winScreen.OnRestartClicked = restartLevel;
            winScreen.OnNextLevelClicked = () =>
            {
                // Levels are numbered, so after "7" comes "8". With no map for it the player
                // returns to the map; otherwise starting it needs one energy like any new try.
                string nextLevel = (int.Parse(levelName) + 1).ToString();
                if (Resources.Load<TextAsset>("maps/" + nextLevel) == null)
                    goToLevelSelection(diffDiamonds, diffStars, unlockedNextLevel);
                else if (GameDataService.Instance.CanUseEnergy(1))
                    SceneTransition.LoadGameLevel(nextLevel);
                else
                    showNoEnergyDialog();
            };
            winScreen.Display(starCount, score.ScoreStars, gamePlayTime, score.ScoreTime, moveCount, score.ScoreMoveCount, diamondCount, score.ScoreDiamonds);
        });
    }

    /// <summary>
    /// Community levels are not recorded in the player's data; their win screen takes the player's
    /// ratings of the level, and its next button suggests other community levels.
    /// </summary>
    void showCommunityWinScreen()
    {
        CommunityWinScreen winScreen = Instantiate(CommunityWinScreenPrefab).GetComponent<CommunityWinScreen>();
        winScreen.SetCameras(CameraUI, CameraFX);
        winScreen.SetLevelInfo(communityLevel.LevelInfo);
        winScreen.OnMainMenuClicked = () => SceneTransition.LoadScene("CommunityLevels");
        winScreen.OnRestartClicked = restartLevel;
        winScreen.Display(starCount, gamePlayTime, moveCount, diamondCount);
    }

    void character_OnDie(AttackType attackType)
    {
        // The try ends before the lose screen is scheduled, so the energy is spent even if the
        // scene is left before the screen appears.
        loseTry();

        RunAfter(1f, () =>
        {
            LoseScreen loseScreen = Instantiate(LoseScreenPrefab).GetComponent<LoseScreen>();
            loseScreen.SetCameras(CameraUI, CameraFX);
            loseScreen.OnMainMenuClicked = () => goToLevelSelection(0, 0, false);
            loseScreen.OnRestartClicked = restartLevel;
            loseScreen.Display(levelName);
        });
    }

    /// <summary>
    /// Ends the try without a win: the session is recorded and one energy is used.
    /// </summary>
    void loseTry()
    {
        if (gameEnded)
            return;
        gameEnded = true;

        // Community tries are not recorded but still cost one energy.
        if (communityLevel == null)
            GameDataService.Instance.RecordGameSession(levelName, false, diamondCount, starCount, moveCount, gamePlayTime);
        GameDataService.Instance.UseEnergy(1);
    }

    /// <summary>
    /// The game stops once the minigame is loaded and until it is done; the diamonds it yields
    /// count for the level (its score info counts an average reward per minigame starter).
    /// </summary>
    void character_OnCollectedMinigame(Entity entity)
    {
        (entity as EntityTypes.MinigameStarter).StartMiniGame((MiniGameResult result) =>
        {
            // Runs when the minigame is done: its diamonds join the level count and play resumes.
            diamondCount += result.DiamondsCollected;
            PanelController.UpdateDiamondCount(diamondCount);
            paused = false;
        }).Subscribe((MiniGameBase minigame) =>
        {
            // Runs once the minigame is loaded; play stays frozen while it shows.
            paused = true;
            minigame.Display();
        });
    }
    #endregion

    #region Scene changes
    /// <summary>
    /// A new try needs one energy, as on the level map; without it the no-energy dialog opens.
    /// </summary>
    void restartLevel()
    {
        // Checked before any scene load. On the HUD restart path, loseTry has already called
        // UseEnergy(1) before this check.
        if (!GameDataService.Instance.CanUseEnergy(1))
        {
            showNoEnergyDialog();
            return;
        }

        if (communityLevel != null)
            SceneTransition.LoadCommunityLevel(communityLevel, true);
        else
            SceneTransition.LoadGameLevel(levelName, true);
    }

    void goToLevelSelection(int diffDiamonds, int diffStars, bool unlockedNextLevel)
    {
        if (communityLevel != null)
        {
            SceneTransition.LoadScene("CommunityLevels");
            return;
        }

        // The map scene reads these: it either animates the move to the newly unlocked level or
        // snaps to the character's position.
        SceneDataInjection.Set<string>(LevelSelection.KEY_LastLevelPlayed, levelName);
        SceneDataInjection.Set<int>(LevelSelection.KEY_DiffDiamonds, diffDiamonds);
        SceneDataInjection.Set<int>(LevelSelection.KEY_DiffStars, diffStars);
        if (unlockedNextLevel)
        {
            SceneDataInjection.Set<bool>(LevelSelection.KEY_TransitionNextLevel, true);
            SceneDataInjection.Set<string>(LevelSelection.KEY_PreviousPlayedLevel, levelName);
        }
        else
        {
            SceneDataInjection.Set<bool>(LevelSelection.KEY_SnapToCharacterPosition, true);
        }
        SceneTransition.LoadScene("LevelSelection");
    }

    void showNoEnergyDialog()
    {
        // Only one no-energy dialog exists at a time; the field is cleared when it fades out.
        if (noEnergyDialog != null)
            return;

        noEnergyDialog = Instantiate(NoEnergyDialogPrefab).GetComponent<NoEnergyDialog>();
        noEnergyDialog.Setup(CameraUI);
        noEnergyDialog.OnFadeOutComplete += () =>
        {
            Destroy(noEnergyDialog.gameObject);
            noEnergyDialog = null;
        };
        noEnergyDialog.FadeIn();
    }
    #endregion

    #region HUD buttons, pause menu and solution
    /// <summary>
    /// Gives up the try (one energy flies from the HUD's energy counter to the restart button) and
    /// starts a new one.
    /// </summary>
    public void UI_RestartButtonPressed()
    {
        // Ignored while a dialog is up. After the end the try is already settled, so it goes
        // straight to a new try.
        if (paused)
            return;
        if (gameEnded)
        {
            restartLevel();
            return;
        }

        // The try is given up at once, before the icon flies. The HUD energy text is refreshed
        // when the icon lands, and only then does restartLevel run.
        loseTry();
        PanelController.DisableEnergyTextUpdates = true;
        Vector3 from = IconSpawner.GetScreenSpacePos(CameraUI, canvasData.EnergySourceRect);
        Vector3 to = IconSpawner.GetScreenSpacePos(CameraUI, canvasData.RestartButtonRect);
        GarvetraBehaviourSingleton<IconSpawner>.Instance.SpawnIcon(EnergyIconPrefab, from, to, 0.75f, 1, null, () =>
        {
            PanelController.DisableEnergyTextUpdates = false;
            PanelController.UpdateEnergyRichText(GameDataService.Data.GetEnergyRichText());
            restartLevel();
        });
    }

    public void UI_PauseButtonPressed()
    {
        // Only during running play; paused stays set until the menu is closed with resume.
        if (paused || gameEnded)
            return;
        paused = true;

        pauseMenu = Instantiate(PauseMenuPrefab).GetComponent<PauseMenu>();
        pauseMenu.SetCamera(CameraUI);
        pauseMenu.OnPlayButton = () => closePauseMenu(true);
        pauseMenu.OnHomeButton = () =>
        {
            // Leaving from the pause menu records a lost session for story levels but spends no
            // energy.
            if (communityLevel == null)
                GameDataService.Instance.RecordGameSession(levelName, false, diamondCount, starCount, moveCount, gamePlayTime);
            goToLevelSelection(0, 0, false);
        };
        pauseMenu.OnShowSolution = () =>
        {
            // Closing without resume keeps play frozen, and the solution dialog clears paused when
            // it fades out.
            closePauseMenu(false);
            showSolution();
        };
        if (solutionLocking.IsAvailable())
            pauseMenu.ShowSolutionButton(solutionLocking);
        else
            pauseMenu.HideSolutionButton();
        pauseMenu.FadeIn();
    }

    void closePauseMenu(bool resume)
    {
        // The field is cleared before the fade, so the callback works on its own reference.
        PauseMenu menu = pauseMenu;
        pauseMenu = null;
        menu.FadeOut(() =>
        {
            Destroy(menu.gameObject);
            if (resume)
                paused = false;
        });
    }

    /// <summary>
    /// Plays the unlocked solution on its own board in SolutionDialog; the game goes on when the
    /// dialog is closed.
    /// </summary>
    void showSolution()
    {
        SolutionDialog dialog = Instantiate(SolutionDialogPrefab).GetComponentInChildren<SolutionDialog>();
        dialog.SetCameras(CameraUI);
        dialog.SetLevelData(levelData);
        dialog.OnFadeOutComplete += () => { paused = false; };
        dialog.Display(levelName, solutionLocking.GetSolutionData());
    }
    #endregion
}
