/*
 * Replays a recorded command list on a private copy of a level. Awake builds the level manager and
 * hooks its events. During LoadLevel, OnNewMap recreates the map object and grid, and
 * OnCreatedEntity captures the character. Playback feeds the commands to a CharacterMovementQueue
 * that runs on gamePlayTime, which Update advances and LateUpdate processes. A win or a death
 * reloads the level after 1.5 s and replays the same commands.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Garvetra;
using Garvetra.Unity.Extensions;
using Boomlagoon.JSON;
using UnityEngine;
using Garvetra.Unity;

public class SolutionPlayer : GarvetraBehaviour
{
    private IGridTool gridTool;
    private LevelManager levelObjectManager;

    /// <summary>
    /// Set by OnCreatedEntity during LoadLevel; playback needs it, so LoadLevel must come first.
    /// </summary>
    [NonSerialized]
    public EntityTypes.Character character;

    // Level generating
    public Transform LevelRootObject;

    [NonSerialized]
    public LevelData.Level Level;
    GameObject mapObj;
    
    public CameraAlignWithMap CameraMapAlign;

    [NonSerialized]
    public bool fadeInComplete = false;

    CharacterMovementQueue movementQueue;
    /// <summary>
    /// Seconds since the last LoadLevel. The queue schedules commands against this clock, so
    /// resetting it restarts the replay timeline.
    /// </summary>
    float gamePlayTime;
    List<CharacterMovementQueue.Command> currentSolutionCommands;

    public void LoadLevel()
    {
        levelObjectManager.Clear();
        levelObjectManager.Load(Level);
        gamePlayTime = 0;
    }

    public void PlaybackCharacterMovement( List<CharacterMovementQueue.Command> solutionData )
    {
        currentSolutionCommands = solutionData;
        PlaybackCurrentCommandList();
    }

    private void PlaybackCurrentCommandList()
    {
        // Each playback gets a new queue that starts at the current clock and drives the character
        // captured by the latest load.
        movementQueue = new CharacterMovementQueue(gamePlayTime, new CharacterMovementAdapter(character));
        movementQueue.OnCommandExecute = () =>
            {
            };
        movementQueue.OnCommandQueued = (CharacterMovementQueue.Command v) =>
            {
            };

        movementQueue.Playback(currentSolutionCommands);
    }

    #region Level Generation

    private void Awake()
    {
        LevelInstantiator instantiator = new LevelInstantiator(LevelRootObject);
        levelObjectManager = new LevelManager(instantiator);
        instantiator.OnCreatedEntity += instantiator_OnCreatedEntity;
        instantiator.OnNewMap += instantiator_OnNewMap;
        levelObjectManager.OnLoaded += levelObjectManager_OnLoaded;
    }

    public void SetCameras(Camera cameraUI)
    {
        // Both camera setters expect a child named Camera under the root that carries a
        // CameraViewFitUI.
        transform.root.Find("Camera").GetComponent<CameraViewFitUI>().CameraUI = cameraUI;
    }

    public void SetTargetRectTransform(RectTransform target)
    {
        transform.root.Find("Camera").GetComponent<CameraViewFitUI>().Target = target;
    }

    private void levelObjectManager_OnLoaded(List<LevelManager.EntityObject> objects, LevelData.Level level)
    {
        LevelRootObject.gameObject.SetLayerRecursively(transform.root.gameObject.layer);
    }

    private void OnDestroy()
    {
        levelObjectManager.Clear();
    }

    private void Update()
    {
        gamePlayTime += Time.deltaTime;
        levelObjectManager.Update(Time.deltaTime, true);
    }

    private void LateUpdate()
    {
        // Running in LateUpdate makes the queue process after this frame's entity updates and
        // clock advance.
        if (movementQueue != null) movementQueue.Process(gamePlayTime);
    }
    
    /// <summary>
    /// Destroy is deferred to the end of the frame, so indexing children by n stays valid
    /// throughout the loop.
    /// </summary>
    private void instantiator_OnNewMap(int mapSizeX, int mapSizeY)
    {
        //  Delete all map entities
        for (int n = 0; n < LevelRootObject.childCount; ++n)
            Destroy(LevelRootObject.GetChild(n).gameObject);

        //  Create map object if needed
        if (mapObj != null) Destroy(mapObj);
        LevelManager.CreateMapObject(mapSizeX, mapSizeY, out mapObj);

        RunNextFrame( () => {
            LevelManager.OptimizeMapObject(mapObj);
        } );

        mapObj.transform.SetParent(transform.root);
        mapObj.transform.position = Vector3.zero;

        // Puts the map on the root's layer, matching what levelObjectManager_OnLoaded does for the
        // level objects.
        mapObj.SetLayerRecursively(transform.root.gameObject.layer);
        CameraMapAlign.MapSpriteTransform = mapObj.transform;

        //  Grid
        gridTool = new GridTool(mapObj);

        //Level
        LevelInstantiator instantiator = levelObjectManager.Instantiator as LevelInstantiator;
        instantiator.GridTool = gridTool;
        // The seed is reset to 0 on each new map, so every reload starts from the same seed.
        instantiator.SetRandomSeed(0);
    }

    private void instantiator_OnCreatedEntity(Entity entity, LevelData.Entity entityData, GameObject gameObject)
    {
        if (entity is EntityTypes.Character)
        {
            character = entity as EntityTypes.Character;
            // Each load creates a new character, and this subscribes to it again.
            character.OnWin += character_OnWin;
            character.OnDie += character_OnDie;
        }
    }

    private void character_OnDie(AttackType attackType)
    {
        StartCoroutine(restartLevel());
    }

    private void character_OnWin()
    {
        StartCoroutine(restartLevel());
    }

    /// <summary>
    /// Waits 1.5 s, then reloads and replays the stored commands, so every win or death starts
    /// another replay.
    /// </summary>
    private IEnumerator restartLevel()
    {
        yield return new WaitForSeconds(1.5f);

        LoadLevel();
        PlaybackCurrentCommandList();
    }
    #endregion
}
