/*
 * Creates a runtime Entity from a level data entity description.
 */
using UnityEngine;

public interface IEntityInstantiator
{
    Entity InstantiateEntity(LevelData.Entity entity);
}
