/*
 * Plays scripted demonstrations on a small level inside a dialog. Awake wires a LevelInstantiator
 * rooted at LevelRootObject into a LevelManager. When a new map is announced, the old map is
 * replaced, its layer is set and a fresh GridTool is handed back to the instantiator. When an
 * entity is created, the Character is captured so that its win and death events set WonOrLost.
 * Controllers set Level, then drive LoadLevel, WaitForFadeIn and RollCharacter from their
 * coroutines. fadeInComplete must be set from outside, or WaitForFadeIn never finishes.
 */
using System;
using System.Collections;
using Garvetra.Unity;
using Garvetra.Unity.Extensions;
using UnityEngine;

public class GameMechanicsPlayer : GarvetraBehaviour
{
    [NonSerialized]
    public EntityTypes.Character character = null;
    public Transform LevelRootObject;
    [NonSerialized]
    public LevelData.Level Level;

    private IGridTool gridTool;
    private bool WonOrLost = false;
    private GameObject mapObj;
    private LevelManager levelObjectManager;
    public CameraAlignWithMap CameraMapAlign;

    [NonSerialized]
    public bool fadeInComplete = false;





    /// <summary>
    /// The old objects are cleared before the new Level is loaded, and WonOrLost is reset so the
    /// next roll waits on this round only.
    /// </summary>
    public void LoadLevel()
    {
        levelObjectManager.Clear();
        levelObjectManager.Load(Level);
        WonOrLost = false;
    }

    private IEnumerator rollCharacterCoroutine(MapDirection dir)
    {
        yield return null;

        while (!character.IsReadyRoll())
        {
            yield return null;
        }

        Debug.LogFormat("Rolling: {0}", dir);
        character.Roll(dir);
        // This one-frame yield after Roll gives the character a frame to leave its ready state.
        // Without it, the loop below could still see IsReadyRoll as true and end at once.
        yield return null;

        // The WonOrLost check ends the wait after a win or death, when the character may never
        // report ready again.
        while (!character.IsReadyRoll() && !WonOrLost)
        {
            yield return null;
        }
    }

    private IEnumerator waitForFadeInCoroutine()
    {
        while (!fadeInComplete) yield return null;
    }

    /// <summary>
    /// StartCoroutine cannot run on an inactive GameObject. In that case null is returned, and the
    /// caller's yield resumes after a single frame.
    /// </summary>
    public YieldInstruction WaitForFadeIn() => gameObject.activeSelf ? StartCoroutine(waitForFadeInCoroutine()) : null;

    public YieldInstruction RollCharacter(MapDirection dir) =>
        gameObject.activeSelf ? StartCoroutine(rollCharacterCoroutine(dir)) : null;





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
        transform.root.Find("Camera").GetComponent<CameraViewFitUI>().CameraUI = cameraUI;
    }

    public void SetTargetRectTransform(RectTransform target)
    {
        transform.root.Find("Camera").GetComponent<CameraViewFitUI>().Target = target;
    }

    private void levelObjectManager_OnLoaded(System.Collections.Generic.List<LevelManager.EntityObject> objects, LevelData.Level level)
    {
        // Every loaded object is put on the root's layer, the same layer the map object gets in
        // instantiator_OnNewMap.
        LevelRootObject.gameObject.SetLayerRecursively(transform.root.gameObject.layer);
    }

    private void OnDestroy()
    {
        levelObjectManager.Clear();
    }

    private void Update()
    {
        levelObjectManager.Update(Time.deltaTime, true);
    }

    private void instantiator_OnNewMap(int mapSizeX, int mapSizeY)
    {
        // Destroy is deferred until the end of the frame, so childCount stays the same during this
        // loop and every child is visited.
        for (int i = 0; i < LevelRootObject.childCount; i++) Destroy(LevelRootObject.GetChild(i).gameObject);
        if (mapObj != null) Destroy(mapObj);

        LevelManager.CreateMapObject(mapSizeX, mapSizeY, out mapObj);

        // Optimizing the map object is deferred by one frame, so it runs after the parenting,
        // layer and grid setup below.
        RunNextFrame(() => { LevelManager.OptimizeMapObject(mapObj); });
        mapObj.transform.SetParent(transform.root);
        mapObj.transform.position = Vector3.zero;

        mapObj.SetLayerRecursively(transform.root.gameObject.layer);

        CameraMapAlign.MapSpriteTransform = mapObj.transform;

        // A new GridTool is measured from this map's markers and handed to the instantiator, so
        // entities are placed on the current map's grid.
        gridTool = new GridTool(mapObj);
        LevelInstantiator instantiator = levelObjectManager.Instantiator as LevelInstantiator;
        instantiator.GridTool = gridTool;
        // A fixed seed of 0 makes instantiation on each new map start from the same random state.
        instantiator.SetRandomSeed(0);
    }

    private void instantiator_OnCreatedEntity(Entity entity, LevelData.Entity entityData, GameObject gameObject)
    {
        if (entity is EntityTypes.Character)
        {
            // Each newly created Character replaces the stored reference, and both handlers are
            // subscribed on it.
            character = entity as EntityTypes.Character;
            character.OnWin += character_OnWin;
            character.OnDie += character_OnDie;
        }
    }

    private void character_OnDie(AttackType attackType)
    {
        winOrDie();
    }

    private void character_OnWin()
    {
        winOrDie();
    }

    private void winOrDie()
    {
        WonOrLost = true;
    }
}
