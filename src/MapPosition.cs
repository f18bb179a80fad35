/*
 * A cell on the board: integer x (column) and y (row, counted from the bottom).
 */
using System;
using UnityEngine;

[Serializable]
public struct MapPosition
{
	public int x;
	public int y;

	public MapPosition(int x, int y)
	{
		this.x = x;
		this.y = y;
	}

	/// <summary>
	/// The nearest cell to a position in cell units.
	/// </summary>
	public MapPosition(Vector2 pos)
	{
		this.x = Mathf.FloorToInt(pos.x + 0.5f);
		this.y = Mathf.FloorToInt(pos.y + 0.5f);
	}

	public MapPosition Advance(MapDirection dir, int steps = 1)
	{
		switch (dir)
		{
			case MapDirection.UP:
				return new MapPosition(x, y + steps);
			case MapDirection.DOWN:
				return new MapPosition(x, y - steps);
			case MapDirection.LEFT:
				return new MapPosition(x - steps, y);
			case MapDirection.RIGHT:
				return new MapPosition(x + steps, y);
		}
		return this;
	}

	public Vector2 vec2()
	{
		return new Vector2(x, y);
	}

	public bool InBounds(int sizeX, int sizeY)
	{
		return x >= 0 && y >= 0 && x < sizeX && y < sizeY;
	}

	public float DistSq(MapPosition other)
	{
		float dx = x - other.x;
		float dy = y - other.y;
		return dx * dx + dy * dy;
	}

	/// <summary>
	/// Reads "x,y", also with brackets around it or ';' between.
	/// </summary>
	public static MapPosition Parse(string str)
	{
		string[] parts = str.Trim().Trim('(', ')', '[', ']').Split(new char[] { ',', ';' });
		if (parts.Length != 2)
		{
			throw new FormatException("MapPosition.Parse failed with: " + str);
		}
		return new MapPosition(int.Parse(parts[0].Trim()), int.Parse(parts[1].Trim()));
	}

	public override string ToString()
	{
		return x + "," + y;
	}

	public override bool Equals(object obj)
	{
		return obj is MapPosition && ((MapPosition)obj).x == x && ((MapPosition)obj).y == y;
	}

	public override int GetHashCode()
	{
		return x * 7919 + y;
	}

	public static bool operator ==(MapPosition a, MapPosition b)
	{
		return a.x == b.x && a.y == b.y;
	}

	public static bool operator !=(MapPosition a, MapPosition b)
	{
		return !(a == b);
	}
}
