/*
 * Plays gameplay sounds for one LevelManager, which is bound through SetData. The character's
 * roll, win and death events trigger one-shot clips. For looping sounds, each entity type has two
 * counts: the current one and the value it had just before the latest change. Loads rebuild the
 * counts, clears reset them, and single creations or destructions adjust one type, after which
 * updateSounds runs. At present updateSounds only handles Fire: the fire loop plays at a volume
 * set by the fire count, or stops when the count reaches zero.
 */
using System;
using System.Collections.Generic;
using Garvetra.Unity.Audio;
using EntityTypes;
using UnityEngine;

public class GameSoundManager : MonoBehaviour
{
    public GameSoundManagerData SoundData;
    private LevelManager levelManager;

    private Dictionary<Type, int> entityTypeCount = new Dictionary<Type, int>(20);
    private Dictionary<Type, int> entityTypeCountPrev = new Dictionary<Type, int>(20);
    private const string fireSoundId = "gameFire";





    /// <summary>
    /// Stops the fire loop so that it does not keep playing after this manager is destroyed.
    /// </summary>
    private void OnDestroy()
    {
        SoundManager2D.stopLoopingSound(fireSoundId);
    }

    public void SetData(LevelManager levelObjectManager)
    {
        // A second call only logs an error. It then subscribes to the new manager as well.
        if (levelManager != null)
        {
            Debug.LogError("One GameSoundManager can be used only with one LevelManager");
        }

        levelManager = levelObjectManager;
        levelManager.OnLoaded += levelManager_OnLoaded;
        levelManager.OnCreatedEntity += levelManager_OnCreatedEntity;
        levelManager.OnEntityDestroyed += levelManager_OnEntityDestroyed;
        levelManager.OnClear += levelManager_OnClear;
    }

    private void levelManager_OnClear()
    {
        entityTypeCount.Clear();
        entityTypeCountPrev.Clear();

        updateSounds();
    }

    private void levelManager_OnEntityDestroyed(Entity entity, bool levelClearInProgress)
    {
        // Counts are reset all at once in levelManager_OnClear, so single decrements are skipped
        // while a clear is in progress.
        if (!levelClearInProgress)
        {
            // A type with no entry counts as 0 here, so destroying an untracked type stores -1,
            // and handleEntity treats that as no sound.
            entityTypeCount.TryGetValue(entity.GetType(), out int count);

            entityTypeCountPrev[entity.GetType()] = count;
            entityTypeCount[entity.GetType()] = count - 1;

            updateSounds();
        }
    }

    void levelManager_OnCreatedEntity(LevelManager.EntityObject entityObject, bool levelLoadInProgress)
    {
        // While a level is loading, levelManager_OnLoaded counts every entity from the
        // EntityManager, so counting here as well would count those entities twice.
        if (!levelLoadInProgress)
        {
            handleEntityInstantiation(entityObject.Entity, true);
        }

        // The character's sound hooks are attached whether or not a load is in progress.
        if (entityObject.EntityData.Type == LevelData.EntityType.CHARACTER)
        {
            (entityObject.Entity as EntityTypes.Character).GetComponent<RollingComponent>().OnRollStartRequested +=
                char_OnRollStartRequested;
            (entityObject.Entity as EntityTypes.Character).GetComponent<RollingComponent>().OnStartedMove += char_OnStartedMove;
            (entityObject.Entity as EntityTypes.Character).GetComponent<RollingComponent>().OnStoppedMove += char_OnStoppedMove;
            (entityObject.Entity as EntityTypes.Character).OnWin += char_OnWin;
            (entityObject.Entity as EntityTypes.Character).OnDie += char_OnDie;
        }
    }

    private void char_OnDie(AttackType obj)
    {
        SoundData.Die.Play();
    }

    private void char_OnWin()
    {
        SoundData.WinEat.PlayWithDelay(this, 0.1f);
    }

    private void char_OnRollStartRequested(MapDirection dir, bool immediate)
    {
        SoundData.RollStart.Play();
    }

    private void char_OnStoppedMove(MapDirection dir, bool immediate)
    {
        SoundData.RollEnd.Play();
    }

    private void char_OnStartedMove(MapDirection dir)
    {
    }

    void levelManager_OnLoaded(List<LevelManager.EntityObject> objects, LevelData.Level level)
    {
        // Clearing the previous counts as well makes handleEntity re-evaluate the sound after a
        // load, even when the fire count matches the one from before the load.
        entityTypeCount.Clear();
        entityTypeCountPrev.Clear();

        List<Entity> entities = new List<Entity>(200);
        levelManager.EntityManager.GetEntities(ref entities);

        for (int i = 0; i < entities.Count; i++)
        {
            handleEntityInstantiation(entities[i], false);
        }

        updateSounds();
    }

    private void handleEntityInstantiation(Entity entity, bool callUpdate)
    {
        entityTypeCount.TryGetValue(entity.GetType(), out int count);
        entityTypeCount[entity.GetType()] = count + 1;

        if (callUpdate)
        {
            // The previous count is recorded only when an update follows, so that handleEntity
            // sees the change between the old and new values.
            entityTypeCountPrev[entity.GetType()] = count;
            updateSounds();
        }
    }

    private void handleEntity<T>(GameSoundManagerData.GameAudio gameAudio, string soundId)
    {
        int count = 0;
        int countPrev = 0;

        entityTypeCount.TryGetValue(typeof(T), out count);

        // Returns early only when a previous count exists and equals the current one. A missing
        // previous entry always goes on to start or stop the loop.
        if (entityTypeCountPrev.TryGetValue(typeof(T), out countPrev) && count == countPrev) return;

        if (count > 0 || countPrev > 0)
            Debug.LogFormat("entity count changed: {0}: {1} (was {2})", typeof(T).Name, count, countPrev);

        if (count > 0)
        {
            // The count is mapped onto the curve's x axis. With the defaults Min 1 and Max 8, a
            // count of 4 gives t = (4-1)/(8-1) ≈ 0.43, a count of 1 gives 0 and a count of 8 gives
            // 1.
            float t = (float)(count - gameAudio.VolumeMinEntityCount) /
                      (gameAudio.VolumeMaxEntityCount - gameAudio.VolumeMinEntityCount);
            float volume = gameAudio.VolumeCurve.Evaluate(t);
            AudioSource audio = SoundManager2D.playLoopingSound(gameAudio.Clip, soundId, 255, volume);
            // The looping source returned for this id is routed into the game's mixer group.
            audio.outputAudioMixerGroup = GameAudioMixerGroupsData.Instance.GroupGame;
        }
        else
        {
            SoundManager2D.stopLoopingSound(soundId);
        }
    }

    void updateSounds()
    {
        handleEntity<Fire>(SoundData.Fire, fireSoundId);
    }
}
