/*
 * Creates runtime entities from level data by looking up a factory for each entity type, handing
 * it the current grid tool and sound player, and parenting the resulting GameObject under the
 * transform given at construction. The factory table is static and filled once by reflection, so
 * every instance shares the same factory objects and any settings placed on them. NewMap must run
 * before Instantiate because it raises OnNewMap, and handlers of that event may assign GridTool.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using EntityTypes;
using UnityEngine;

class LevelInstantiator : ILevelInstantiator
{
	public IGridTool GridTool;
	private Transform parentTransform;

	///<summary>
	///Instance sound player for entities
	///</summary>
	public IEntitySoundPlayer SoundPlayer = new EntitySoundPlayerDummy();

	/// <summary>
	/// Shared by all instances, built by the first constructor call and keyed by the entity type
	/// each factory reports.
	/// </summary>
	private static Dictionary<LevelData.EntityType, EntityFactoryBase> factories;

	public LevelInstantiator(Transform parentTransform)
	{
		this.parentTransform = parentTransform;

		if(factories == null)
		{
			factories = new Dictionary<LevelData.EntityType, EntityFactoryBase>(40);
			
			// Scans every loaded assembly for types deriving from EntityFactoryBase. Abstract ones
			// are skipped, and two factories reporting the same type make Dictionary.Add throw.
			var entityTypes = AppDomain.CurrentDomain.GetAssemblies().SelectMany(s => s.GetTypes()).Where(p => typeof(EntityFactoryBase).IsAssignableFrom(p));
			foreach (var type in entityTypes) 
			{
				if (type.IsAbstract) continue;

				var factory = (EntityFactoryBase) Activator.CreateInstance(type);
				factories.Add(factory.GetEntityType(), factory);
			}
		}
	}

	public override void SetRandomSeed(int? seed)
	{
		foreach (var f in factories) {
			f.Value.SetRandomSeed(seed);
		}

		PickRandomChild.SetRandomSeed(seed);
	}

	public override void NewMap(int mapSizeX, int mapSizeY)
	{
		// Raised before the null check so that a handler can supply GridTool for this map.
		triggerOnNewMap(mapSizeX, mapSizeY);

		if (this.GridTool == null) {
			throw new Exception ("No GridTool is set.");
		}
	}

	public override void Instantiate(LevelData.Entity entity, out Entity newEntity, out GameObject newGameObject)
	{
		newEntity = null;
        newGameObject = null;
		
		EntityFactoryBase entityFactory = null;
		factories.TryGetValue(entity.Type, out entityFactory);

		if(entityFactory != null)
		{
            // GridTool is set for each call and cleared after Create because the factories are
            // shared; SoundPlayer stays set.
            entityFactory.GridTool = this.GridTool;
            entityFactory.SoundPlayer = this.SoundPlayer;
			entityFactory.Create(entity.Extras, new Vector2(entity.X, entity.Y), out newEntity, out newGameObject);
			entityFactory.GridTool = null;
		} else {


			// With no factory both outputs stay null, nothing is parented and OnCreatedEntity is
			// not raised.
			Debug.LogErrorFormat ("Couldn't find factory object for entity type: {0}", entity.Type);
		}
		
		if(newGameObject != null)
        {
		    newGameObject.transform.SetParent(parentTransform);
        }

        if(newEntity != null)
        {
            triggerOnCreatedEntity(newEntity, entity, newGameObject);
        }
	}



}
