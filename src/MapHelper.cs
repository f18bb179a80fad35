/*
 * Answers grid questions about moving entities: whether an entity's last move, from PositionPrev
 * to Position, reached, left or passed through a given cell, and how close the occupied cells of
 * two entities come. For each cell, the constructor builds two lines through the cell's
 * coordinates. The crossing tests compare which side of these lines the previous and current
 * positions fall on. Cell occupancy is read from the Entity2dMap that is passed in at
 * construction.
 */
using System.Collections.Generic;

using UnityEngine;
using Garvetra.Math;

public class MapHelper
{
	private int mapSizeX, mapSizeY;
	/// <summary>
	/// Per-cell pair of lines: planeH has its normal along x and planeV has its normal along y, and
	/// both pass through (x, y).
	/// </summary>
	private struct fieldInfo
	{
		public Plane2D planeV;
		public Plane2D planeH;
	}
	private fieldInfo[,] fieldMap;
	private Entity2dMap entity2dMap;

	public MapHelper(Entity2dMap entity2dMap, int mapSizeX, int mapSizeY)
	{
		this.entity2dMap = entity2dMap;
		this.mapSizeX = mapSizeX;
		this.mapSizeY = mapSizeY;
		// Indexed [y, x], matching the lookups in the tests below.
		this.fieldMap = new fieldInfo[mapSizeY, mapSizeX];
		for(int y = 0; y<mapSizeY; y++)
		{
			for(int x = 0; x<mapSizeX; x++)
			{
				fieldInfo info = new fieldInfo();
				info.planeH = new Plane2D(new Plane(new Vector3(1, 0, 0), new Vector3(x, y, 0)));
				info.planeV = new Plane2D(new Plane(new Vector3(0, 1, 0), new Vector3(x, y, 0)));
				this.fieldMap[y, x] = info;
			}
		}
	}

	private List<MapPosition> tempPos1 = new List<MapPosition>(50);
	private List<MapPosition> tempPos2 = new List<MapPosition>(50);

	/// <summary>
	/// True when the move ends on a line of the cell after starting off it, or when it crosses the
	/// line. The line test for x only counts when the entity's current cell column equals the
	/// cell's column, and the same holds for rows. A move that crosses both lines counts regardless
	/// of column or row. For example, a Dot change from -0.2 to 0 returns true, but 0 to 0.3 does
	/// not; out-of-bounds cells give false.
	/// </summary>
	public bool HasSteppedTrough(MapPosition pos, Entity entity)
	{
		if (!pos.InBounds(mapSizeX, mapSizeY))
			return false;

		Vector2 pos1 = entity.Position;
		Vector2 pos0 = entity.PositionPrev;
		fieldInfo info = fieldMap[pos.y, pos.x];
		// Only the sign of each Dot value matters below: zero means on the line, and opposite
		// signs before and after mean the move crossed it.
		float v1 = info.planeV.Dot(pos1), v0 = info.planeV.Dot(pos0);
		float h1 = info.planeH.Dot(pos1), h0 = info.planeH.Dot(pos0);

		MapPosition p = new MapPosition(pos1);
		if (p.x == pos.x)
		{
			if ((v0 < 0 || v0 > 0) && v1 == 0)
				return true;
			else if ((v0<0 && v1>0) || (v0>0 && v1<0))
				return true;
		}
		if (p.y == pos.y)
		{
			if ((h0 < 0 || h0 > 0) && h1 == 0)
				return true;
			else if ((h0 < 0 && h1 > 0) || (h0 > 0 && h1 < 0))
				return true;
		}
		if ((v0 < 0 && v1 > 0) || (v0 > 0 && v1 < 0))
		{
			if((h0 < 0 && h1 > 0) || (h0 > 0 && h1 < 0))
				return true;
		}
		return false;
	}

	/// <summary>
	/// Mirror of HasSteppedTrough for leaving a line: a Dot change from 0 to 0.3 counts but -0.2 to
	/// 0 does not, and a strict sign change counts in both tests.
	/// </summary>
	public bool HasCrossed(MapPosition pos, Entity entity)
	{
		if (!pos.InBounds(mapSizeX, mapSizeY))
			return false;

		Vector2 pos1 = entity.Position;
		Vector2 pos0 = entity.PositionPrev;
		fieldInfo info = fieldMap[pos.y, pos.x];
		float v1 = info.planeV.Dot(pos1), v0 = info.planeV.Dot(pos0);
		float h1 = info.planeH.Dot(pos1), h0 = info.planeH.Dot(pos0);

		MapPosition p = new MapPosition(pos1);
		if (p.x == pos.x)
		{
			if ((v1 < 0 || v1 > 0) && v0 == 0)
				return true;
			else if ((v0 < 0 && v1 > 0) || (v0 > 0 && v1 < 0))
				return true;
		}
		if (p.y == pos.y)
		{
			if ((h1 < 0 || h1 > 0) && h0 == 0)
				return true;
			else if ((h0 < 0 && h1 > 0) || (h0 > 0 && h1 < 0))
				return true;
		}
		if ((v0 < 0 && v1 > 0) || (v0 > 0 && v1 < 0))
		{
			if((h0 < 0 && h1 > 0) || (h0 > 0 && h1 < 0))
				return true;
		}
		return false;
	}

	/// <summary>
	/// Union of the two tests above: arriving on a line, leaving it, or crossing it each return
	/// true.
	/// </summary>
	public bool HasSteppedOrCrossed(MapPosition pos, Entity entity)
	{
		if (!pos.InBounds(mapSizeX, mapSizeY))
			return false;

		Vector2 pos1 = entity.Position;
		Vector2 pos0 = entity.PositionPrev;
		fieldInfo info = fieldMap[pos.y, pos.x];
		float v1 = info.planeV.Dot(pos1), v0 = info.planeV.Dot(pos0);
		float h1 = info.planeH.Dot(pos1), h0 = info.planeH.Dot(pos0);

		MapPosition p = new MapPosition(pos1);
		if (p.x == pos.x)
		{
			if ((v0 < 0 || v0 > 0) && v1 == 0)
				return true;
			else if ((v1 < 0 || v1 > 0) && v0 == 0)
				return true;
			else if ((v0 < 0 && v1 > 0) || (v0 > 0 && v1 < 0))
				return true;
		}
		if (p.y == pos.y)
		{
			if ((h0 < 0 || h0 > 0) && h1 == 0)
				return true;
			else if ((h1 < 0 || h1 > 0) && h0 == 0)
				return true;
			else if ((h0 < 0 && h1 > 0) || (h0 > 0 && h1 < 0))
				return true;
		}
		if ((v0 < 0 && v1 > 0) || (v0 > 0 && v1 < 0))
		{
			if((h0 < 0 && h1 > 0) || (h0 > 0 && h1 < 0))
				return true;
		}
		return false;
	}

	/// <summary>
	/// Compares every occupied cell of entity1 with every cell of entity2 and returns the smallest
	/// DistSq together with the pair that produced it. It stops at the first zero, since nothing
	/// can be closer. If either entity has no cells, it returns float.MaxValue and both points stay
	/// (0, 0).
	/// </summary>
	public float CheckEntityDistanceSq(Entity entity1, Entity entity2, out MapPosition closestPoint1, out MapPosition closestPoint2)
	{
		tempPos1.Clear();
		tempPos2.Clear();

		entity2dMap.GetEntityPositions(entity1, ref tempPos1);
		entity2dMap.GetEntityPositions(entity2, ref tempPos2);

		closestPoint1 = new MapPosition(0, 0);
		closestPoint2 = new MapPosition(0, 0);

		float minDist = float.MaxValue;
		for(int i=0;i<tempPos1.Count;i++)
		{
			MapPosition pos1 = tempPos1[i];
			for(int b=0;b<tempPos2.Count;b++)
			{
				MapPosition pos2 = tempPos2[b];
				float d = pos1.DistSq(pos2);
				if(d<minDist)
				{
					closestPoint1 = pos1;
					closestPoint2 = pos2;
					minDist = d;
					if (minDist == 0)
						return minDist;
				}
			}
		}

		return minDist;
	}
}
