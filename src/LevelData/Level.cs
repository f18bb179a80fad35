/*
 * A level: the board size and the entities placed on it.
 */
using System.Collections.Generic;

namespace LevelData
{
	public class Level
	{
		public int MapSizeX;
		public int MapSizeY;
		public List<Entity> Entities;

		public Level(int mapSizeX, int mapSizeY)
		{
			MapSizeX = mapSizeX;
			MapSizeY = mapSizeY;
			Entities = new List<Entity>();
		}

		public Level(int mapSizeX, int mapSizeY, List<Entity> entities)
		{
			MapSizeX = mapSizeX;
			MapSizeY = mapSizeY;
			Entities = new List<Entity>(entities);
		}

		public Entity AddEntity(int x, int y, EntityType type)
		{
			var e = new Entity(x, y, type);
			Entities.Add(e);
			return e;
		}

		public void AddEntity(Entity entity)
		{
			Entities.Add(entity);
		}

		public void RemoveEntity(Entity entity)
		{
			Entities.Remove(entity);
		}

		/// <summary>
		/// Appends the entities at the cell to the list.
		/// </summary>
		public void GetEntitiesAt(int x, int y, ref List<Entity> entities)
		{
			for (int i = 0; i < Entities.Count; i++)
			{
				if (Entities[i].X == x && Entities[i].Y == y)
				{
					entities.Add(Entities[i]);
				}
			}
		}

		/// <summary>
		/// Appends the entities of that type to the list.
		/// </summary>
		public void GetEntitiesByType(EntityType type, ref List<Entity> entities)
		{
			for (int i = 0; i < Entities.Count; i++)
			{
				if (Entities[i].Type == type)
				{
					entities.Add(Entities[i]);
				}
			}
		}

		public int GetEntityCount(EntityType type)
		{
			return Entities.FindAll(e => e.Type == type).Count;
		}

		/// <summary>
		/// Removes every entity on the cell.
		/// </summary>
		public void RemoveEntitesAt(int x, int y)
		{
			Entities.RemoveAll(e => e.X == x && e.Y == y);
		}

		/// <summary>
		/// A deep copy: entities and their extras are copied too.
		/// </summary>
		public Level Clone()
		{
			var level = new Level(MapSizeX, MapSizeY);
			for (int i = 0; i < Entities.Count; i++)
			{
				level.Entities.Add(Entities[i].Clone());
			}
			return level;
		}
	}
}
