/*
 * Drives a loaded level. Load clears the old level, asks the instantiator for a new map, makes a
 * fresh EntityManager and creates every entity, while the instantiator's OnCreatedEntity callback
 * registers each entity with that manager and passes it on to listeners. The levelLoadInProgress
 * and levelClearInProgress flags tell listeners whether a creation or destruction is part of a
 * bulk load or clear. Update advances the EntityManager either in fixed steps that carry leftover
 * time or in capped sub-steps.
 */
using System.Collections.Generic;
using UnityEngine;
using System;

public class LevelManager : IEntityInstantiator
{

    /// <summary>
    /// Null until the first Load, and replaced on every Load.
    /// </summary>
    private EntityManager entityManager;

    private bool levelLoadInProgress = false;

    private bool levelClearInProgress = false;

    //Just to make physics consistent
    private float fixedStepAcc = 0;
    
    /// <summary>
    /// Bundles a created entity with its GameObject and the level data it came from; either object
    /// is null when no factory matched.
    /// </summary>
    public struct EntityObject
    {
		public GameObject GameObject;
        public Entity Entity;
        public LevelData.Entity EntityData;
    }

    public delegate void OnCreatedEntityHandler(EntityObject entityObject, bool levelLoadInProgress);
    public delegate void OnEntityDestroyedHandler(Entity entity, bool clearInProgress);
    public delegate void OnLoadedHandler(List<EntityObject> objects, LevelData.Level level);

    public event Action OnClear;

    public event OnLoadedHandler OnLoaded;

    public event OnCreatedEntityHandler OnCreatedEntity;
    
    public event OnEntityDestroyedHandler OnEntityDestroyed;

    private ILevelInstantiator instantiator;

    public LevelManager(ILevelInstantiator instantiator)
    {
        this.instantiator = instantiator;
        // Every entity this instantiator makes, during Load or through Add, reaches the
        // EntityManager through this handler.
        instantiator.OnCreatedEntity += instantiator_OnCreatedEntity;
    }

    /// <summary>
    /// This manager is passed to each EntityManager as its instantiator. Entities created at run
    /// time therefore go through Add and the same creation events, with levelLoadInProgress false.
    /// </summary>
    Entity IEntityInstantiator.InstantiateEntity(LevelData.Entity entity)
    {
        return Add(entity);
    }

    public EntityManager EntityManager
    {
        get
        {
            return entityManager;
        }
    }

    public ILevelInstantiator Instantiator
    {
        get
        {
            return instantiator;
        }
    }

    void instantiator_OnCreatedEntity(Entity entity, LevelData.Entity entityData, GameObject gameObj)
    {
        entityManager.AddEntity(entity);

        var pEntity = new EntityObject();
        pEntity.Entity = entity;
        pEntity.GameObject = gameObj;
        pEntity.EntityData = entityData;

        if (OnCreatedEntity != null)
            OnCreatedEntity(pEntity, levelLoadInProgress);

        // Subscribed after listeners are told, and removed in entity_OnDestroy so each entity
        // reports its destruction once.
        entity.OnDestroy += entity_OnDestroy;
    }

    void entity_OnDestroy(Entity entity)
    {
        entity.OnDestroy -= entity_OnDestroy;

        if (OnEntityDestroyed != null) 
            OnEntityDestroyed( entity, levelClearInProgress);
    }
    
    public void Clear()
    {
        // Set first so the destruction events raised by the removals below report clearInProgress
        // as true.
        levelClearInProgress = true;
        
        if (entityManager != null)
        {
            // The entities are copied out before removal so the manager's own collection is not
            // changed while it is walked.
            List<Entity> temp = new List<Entity>(500);
            entityManager.GetEntities(ref temp);

            for (int i = 0; i < temp.Count; i++)
            {
                entityManager.RemoveEntity(temp[i], true);
            }
        }
        if(OnClear != null) OnClear();

        levelClearInProgress = false;
    }

    public void ResetFixedStepAccumulator()
    {
        fixedStepAcc = 0f;
    }

    public void Load(LevelData.Level levelData)
    {
        Clear();

        levelLoadInProgress = true;

        var entities = new List<EntityObject>(levelData.Entities.Count);

        // NewMap runs before any Instantiate so OnNewMap handlers can set up the grid tool, and
        // the new EntityManager exists before the first creation callback uses it.
        instantiator.NewMap(levelData.MapSizeX, levelData.MapSizeY);
        entityManager = new EntityManager(levelData.MapSizeX, levelData.MapSizeY, this);
        

        foreach (var entityData in levelData.Entities)
        {
            Entity entity;
            GameObject gameObject;

            Instantiator.Instantiate(entityData, out entity, out gameObject);

          
            EntityObject entityObj = new EntityObject();
            entityObj.Entity = entity;
            entityObj.GameObject = gameObject;
            entityObj.EntityData = entityData;
            // An entry is added for every data entity even when creation failed, so the list keeps
            // the order and count of levelData.Entities.
            entities.Add(entityObj);
        }

        if(OnLoaded != null) OnLoaded(entities, levelData);
        
        //Start entities after load
        levelLoadInProgress = false;
        // Entities start only after OnLoaded listeners have seen the whole level and the load flag
        // is cleared.
        entityManager.StartNewEntities();
        ResetFixedStepAccumulator();
    }

    public Entity Add(LevelData.Entity entity)
    {
        Entity newEntity;
        GameObject newGameObject;
        Instantiator.Instantiate(entity, out newEntity, out newGameObject);

        return newEntity;
    }
    
    ///<param name="useFixedStep">Runs same update step always</param>
    public void Update(float deltatime, bool useFixedStep = false)
    {
        if(entityManager == null) return;

        if(useFixedStep)
        {
            // Time below one step is kept for the next call: 0.04 seconds with an empty
            // accumulator runs two 0.0166 steps and carries about 0.0068.
            float acc = fixedStepAcc + deltatime;
            float timestep = 0.0166f;
            while(acc >= timestep)
            {
                entityManager.Update(timestep);
                acc -= timestep;
            }
            fixedStepAcc = acc;
            return;
        }

        {
            float timestep = 0.05f;
            float acc = 0f;
            // Splits the frame into steps of at most 0.05 seconds: a delta of 0.12 runs updates of
            // 0.05, 0.05 and 0.02, and a zero delta runs none.
            while (acc < deltatime)
            {
                entityManager.Update(Mathf.Min(deltatime - acc, timestep));
                acc += timestep;
            }
        }
    }

    public static void OptimizeMapObject(GameObject mapObj)
    {
        //Override sprite material to get CPU side batching
        var renderer = mapObj.GetComponent<MeshRenderer>();
       
        // A new material is made on every call and keeps only the original main texture.
        var material = new Material(Shader.Find("Garvetra/tk2d/SolidVertexColor"));
        material.mainTexture = renderer.sharedMaterial.mainTexture;
        renderer.sharedMaterial = material;
    }

    public static void CreateMapObject(int mapSizeX, int mapSizeY, out GameObject mapObj)
    {
       // The 5 by 5 case is checked first. Other sizes are matched by width alone, so width 6, 8,
       // 10 or 12 picks that prefab whatever the height, and any other width gives null after
       // logging an error.
       if(mapSizeX == 5 && mapSizeY == 5)
        {
            mapObj = UnityEngine.Object.Instantiate(
                Resources.Load<GameObject>("GameMap/gameMechanicsDialog")
            );
        } 
        else if (mapSizeX == 6) 
        {
            mapObj = UnityEngine.Object.Instantiate(
                Resources.Load<GameObject>("GameMap/size0")
            );
        }
        else if (mapSizeX == 8)
        {
			mapObj = UnityEngine.Object.Instantiate(
				Resources.Load<GameObject>("GameMap/size1")
			);
        } else if (mapSizeX == 10)
        {
			mapObj = UnityEngine.Object.Instantiate(
				Resources.Load<GameObject>("GameMap/size2")
			);
        } else if (mapSizeX == 12)
        {
			mapObj = UnityEngine.Object.Instantiate(
				Resources.Load<GameObject>("GameMap/size3")
			);
        } else 
        {
            mapObj = null;
            Debug.LogErrorFormat("Unknown map size !!! : {0}x{1}", mapSizeX, mapSizeY);
        }

        if(mapObj != null)
        {
            mapObj.name = "Map Sprite";
        }
    }

};
