/*
 * Index of the entities covering each cell of the board.
 */
using System.Collections.Generic;

public class Entity2dMap
{
	private int sizeX, sizeY;
	private List<Entity>[,] cells;
	private Dictionary<Entity, List<MapPosition>> positions = new Dictionary<Entity, List<MapPosition>>();

	public Entity2dMap(int sizeX, int sizeY)
	{
		this.sizeX = sizeX;
		this.sizeY = sizeY;
		cells = new List<Entity>[sizeX, sizeY];
		for (int x = 0; x < sizeX; x++)
		{
			for (int y = 0; y < sizeY; y++)
			{
				cells[x, y] = new List<Entity>(4);
			}
		}
	}

	/// <summary>
	/// Cells outside the board are not stored; they always answer empty.
	/// </summary>
	public void AddEntityAt(MapPosition pos, Entity entity)
	{
		if (!pos.InBounds(sizeX, sizeY))
			return;
		var cell = cells[pos.x, pos.y];
		if (cell.Contains(entity))
			return;
		cell.Add(entity);

		List<MapPosition> list;
		if (!positions.TryGetValue(entity, out list))
		{
			list = new List<MapPosition>(2);
			positions.Add(entity, list);
		}
		list.Add(pos);
	}

	public void RemoveEntity(Entity entity)
	{
		List<MapPosition> list;
		if (!positions.TryGetValue(entity, out list))
			return;
		for (int i = 0; i < list.Count; i++)
		{
			cells[list[i].x, list[i].y].Remove(entity);
		}
		positions.Remove(entity);
	}

	/// <summary>
	/// A copy, so callers may move or destroy entities while walking it. Empty outside the board.
	/// </summary>
	public IList<Entity> GetEntitiesAt(MapPosition pos)
	{
		if (!pos.InBounds(sizeX, sizeY))
			return new List<Entity>(0);
		return new List<Entity>(cells[pos.x, pos.y]);
	}

	public void GetEntityPositions(Entity entity, ref List<MapPosition> outPositions)
	{
		List<MapPosition> list;
		if (positions.TryGetValue(entity, out list))
		{
			outPositions.AddRange(list);
		}
	}
}
