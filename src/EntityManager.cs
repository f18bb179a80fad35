/*
 * Owns every live entity of a map, keeps a grid index of the cells each entity occupies, and
 * drives each entity through its per-frame lifecycle. AddEntity gives an entity the manager, the
 * MapHelper and the instantiator, records its occupied cells and queues it for Start. Update then
 * starts the queued entities and runs every registered update call, and the entity loop itself is
 * one of those calls. Only after that does it remove the entities that reported destruction. The
 * same instance answers world queries through IEntityWorldView and takes update registrations
 * through IEntityUpdateOrder.
 */
using System;
using System.Collections.Generic;

using UnityEngine;
using Garvetra.Unity;

public class EntityManager : IEntityUpdateOrder, IEntityWorldView
{
	private Entity2dMap entity2dMap;
	private MapHelper mapHelper;
	private IEntityInstantiator instantiator;
	private int mapSizeX;
	private int mapSizeY;
	private List<Entity> entities = new List<Entity>();
	/// <summary>
	/// Scratch buffers shared by AddEntity, the occupied-points handler and GetClosest; each use
	/// clears its buffer before or after, so no buffer carries data from one call to the next.
	/// </summary>
	private List<MapPosition> tmpPoints = new List<MapPosition> (10);
	private List<KeyValuePair<float, Entity>> tmpSortedEntities = new List<KeyValuePair<float, Entity>> (200);
	/// <summary>
	/// Entities that fired OnDestroy during a frame; they are removed only at the end of Update, so
	/// the entities list never changes while _update is iterating it.
	/// </summary>
	private List<Entity> destroyedEntities = new List<Entity>(200);
	/// <summary>
	/// Entities added since the last StartNewEntities call; Start runs on each of them once, before
	/// the next round of update calls.
	/// </summary>
	private List<Entity> newEntities = new List<Entity>(200);
	private UpdateCallManager callManager = new UpdateCallManager();

	public EntityManager(int mapSizeX, int mapSizeY, IEntityInstantiator instantiator)
	{
		this.mapSizeX = mapSizeX;
		this.mapSizeY = mapSizeY;
		this.instantiator = instantiator;
		this.entity2dMap = new Entity2dMap(mapSizeX, mapSizeY);
		this.mapHelper = new MapHelper(entity2dMap, mapSizeX, mapSizeY);
		((IEntityUpdateOrder)this).RegisterUpdate(EntityUpdateOrder.UPDATE_DEFAULT, _update);
		ColorableView.ResetCurrentColorIndex();
		ColorablePickView.ResetCurrentColorIndices();
	}

    int IEntityWorldView.MapSizeX { get { return mapSizeX; } }
    int IEntityWorldView.MapSizeY { get { return mapSizeY; } }

    /// <summary>
    /// Ranks all entities by squared distance to position, then appends matching entities nearest
    /// first until outEntities holds count entries. The list is not cleared first, so entries it
    /// already held count toward the limit. Squared distance gives the same order as distance
    /// without taking a square root.
    /// </summary>
    void IEntityWorldView.GetClosest(Vector2 position, int count, Predicate<Entity> match, ref List<Entity> outEntities)
    {
        int i;
        float d;
        for(i=0;i<entities.Count;i++)
        {
            d = (entities[i].Position - position).sqrMagnitude;
            tmpSortedEntities.Add(new KeyValuePair<float, Entity>(d, entities[i]));
        }
        tmpSortedEntities.Sort((KeyValuePair<float, Entity>e1, KeyValuePair<float, Entity>e2) => { return e1.Key.CompareTo(e2.Key); });

        int idx;
        KeyValuePair<float, Entity> pair;
        for(idx = 0; idx<tmpSortedEntities.Count; idx++)
        {
            pair = tmpSortedEntities[idx];
            if (match(pair.Value))
                outEntities.Add(pair.Value);
            if (outEntities.Count >= count)
                break;
        }
        tmpSortedEntities.Clear();
    }

    IList<Entity> IEntityWorldView.GetEntities(MapPosition pos)
    {
        return entity2dMap.GetEntitiesAt(pos);
    }

    void IEntityWorldView.GetEntities(Predicate<Entity> match, ref List<Entity> entitiesOut)
    {
        for(int i = 0; i<entities.Count; i++)
        {
            Entity e = entities[i];
            if (match(e))
            {
                entitiesOut.Add(e);
            }
        }
    }
    void IEntityUpdateOrder.RegisterUpdate(EntityUpdateOrder order, UpdateCallManager.GameUpdateDelegate call)
    {
        callManager.RegisterUpdateCall((int)order, call);
    }

    void IEntityUpdateOrder.UnregisterUpdate(EntityUpdateOrder order, UpdateCallManager.GameUpdateDelegate call)
    {
        callManager.UnregisterUpdateCall((int)order, call);
    }

    private int MapSizeX { get { return mapSizeX; } }
    private int MapSizeY { get { return mapSizeY; } }

    public void GetEntities(ref List<Entity> outEntities)
	{
		outEntities.AddRange(entities);
	}

	public void AddEntity(Entity entity)
	{
		// Dependencies are set before the entity is indexed or started, so its Start and Update
		// can use them.
		entity.WorldView = this;
		entity.UpdateOrder = this;
		entity.MapHelper = mapHelper;
		entity.Instantiator = instantiator;

		entities.Add(entity);
		tmpPoints.Clear();
		// Every cell the entity covers gets an entry in the grid index, which
		// GetEntities(MapPosition) and MapHelper read.
		entity.GetOcculudedPoints(ref tmpPoints);
		for (int idx = 0; idx<tmpPoints.Count; idx++)
		{
			entity2dMap.AddEntityAt(tmpPoints[idx], entity);
		}
		entity.OnOcculudedPointsChanged += entity_OnOcculudedPointsChanged;
		entity.OnDestroy += entity_OnDestroy;
		newEntities.Add(entity);
	}

	private void entity_OnDestroy(Entity entity)
	{
		destroyedEntities.Add(entity);
	}

	/// <summary>
	/// Re-indexes an entity whose covered cells changed: all of its old grid entries are dropped
	/// before the current cells are added, so no stale cell still points at it.
	/// </summary>
	private void entity_OnOcculudedPointsChanged(Entity entity)
	{
		entity2dMap.RemoveEntity(entity);

		tmpPoints.Clear();
		entity.GetOcculudedPoints(ref tmpPoints);
		for (int idx = 0; idx < tmpPoints.Count; idx++)
		{
			entity2dMap.AddEntityAt(tmpPoints[idx], entity);
		}
	}

	/// <summary>
	/// Detaches an entity from the list, the start queue, the grid index and both event handlers.
	/// Update passes destroy as false because those entities have already reported their
	/// destruction.
	/// </summary>
	public void RemoveEntity(Entity entity, bool destroy = true)
	{
		if (destroy)
		{
			entity.Destroy();
		}
		entities.Remove(entity);
		newEntities.Remove(entity);
		entity2dMap.RemoveEntity(entity);
		entity.OnOcculudedPointsChanged -= entity_OnOcculudedPointsChanged;
		entity.OnDestroy -= entity_OnDestroy;
	}

	private void _update(float deltatime)
	{
		for(int i = 0; i<entities.Count; i++)
		{
			entities[i].Update(deltatime);
		}
	}

	/// <summary>
	/// Order matters here: new entities start before any update call sees them, and destroyed
	/// entities are removed only after all calls have finished.
	/// </summary>
	public void Update(float deltatime)
	{
		this.StartNewEntities();
		callManager.Update(deltatime);
		for (int i = 0; i < destroyedEntities.Count; i++)
		{
			RemoveEntity(destroyedEntities[i], false);
		}
		destroyedEntities.Clear();
	}

	public void StartNewEntities()
	{
		for (int i = 0; i < newEntities.Count; i++)
		{
			newEntities[i].Start();
		}
		newEntities.Clear();
	}

	public void GetEntityOccludedPoints(Entity entity, ref List<MapPosition> out_positions)
	{
		this.entity2dMap.GetEntityPositions(entity, ref out_positions);
	}

}
