/*
 * Queries over the entity map: its size, entities at one cell, and filtered or closest-first
 * searches.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public interface IEntityWorldView
{
    int MapSizeX { get; }
	int MapSizeY { get; }

    IList<Entity> GetEntities(MapPosition pos);

    /// <summary>
    /// Results go into a caller-supplied list passed by ref.
    /// </summary>
    void GetEntities(Predicate<Entity> match, ref List<Entity> entities);
    void GetClosest(Vector2 position, int count, Predicate<Entity> match, ref List<Entity> outEntities);
}
