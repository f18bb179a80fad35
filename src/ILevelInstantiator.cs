/*
 * Base for level instantiators: it declares map setup, entity creation and seeding, and owns the
 * OnNewMap and OnCreatedEntity events. Derived classes raise these through the protected trigger
 * methods, because a C# event can only be invoked inside its declaring class. With no subscribers
 * the triggers do nothing.
 */
using UnityEngine;

public abstract class ILevelInstantiator
{
    public delegate void CreatedEntityHandler(Entity entity, LevelData.Entity entityData, GameObject gameObj);
    public delegate void NewMapHandler(int mapSizeX, int mapSizeY);

    public event NewMapHandler OnNewMap;

    public event CreatedEntityHandler OnCreatedEntity;

    public abstract void NewMap(int mapSizeX, int mapSizeY);

    public abstract void Instantiate(LevelData.Entity entity, out Entity newEntity, out GameObject newGameObject);

    public abstract void SetRandomSeed(int? seed);

    protected void triggerOnNewMap(int mapSizeX, int mapSizeY)
    {
        if(OnNewMap != null)
            OnNewMap(mapSizeX, mapSizeY);
    }

    protected void triggerOnCreatedEntity(Entity entity, LevelData.Entity entityData, GameObject gameObj)
    {
        if(OnCreatedEntity != null)
            OnCreatedEntity(entity, entityData, gameObj);
    }
}
