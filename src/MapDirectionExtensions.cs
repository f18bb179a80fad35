/*
 * Converts between MapDirection, axis-aligned vectors and lowercase direction strings, and
 * reverses a direction.
 */
using System;

using UnityEngine;

public static class MapDirectionExtensions
{
    /// <summary>
    /// UP is +y and RIGHT is +x, e.g. DOWN with magnitude 2 gives (0, -2); any other enum value
    /// gives the zero vector.
    /// </summary>
    public static Vector2 ToVector2(this MapDirection dir, float magnitude)
    {
        switch(dir)
        {
            case MapDirection.UP:
                return new Vector2(0f, magnitude);
            case MapDirection.DOWN:
                return new Vector2(0f, -magnitude);
            case MapDirection.LEFT:
                return new Vector2(-magnitude, 0f);
            case MapDirection.RIGHT:
                return new Vector2(magnitude, 0f);
            default:
                return Vector2.zero;
        }

    }

    /// <summary>
    /// Snaps a vector to an axis using its unsigned angle from +x, which runs from 0 to 180
    /// degrees. Up to 45 degrees is RIGHT, 45 to 135 is UP or DOWN by the sign of y, and above 135
    /// is LEFT. Exactly 45 resolves to RIGHT because that branch is tested first. For example, (1,
    /// 1) gives RIGHT and (0, -2) gives DOWN.
    /// </summary>
    public static MapDirection Parse(this Vector2 dir)
    {
        float angle = Vector2.Angle(Vector2.right, dir);
        if(angle<=45f)
        {
            return MapDirection.RIGHT;
        }
        else if (angle >= 45f && angle<=135f)
        {
            if (dir.y > 0f)
                return MapDirection.UP;
            return MapDirection.DOWN;
        }
        return MapDirection.LEFT;
    }

    /// <summary>
    /// Matching goes through ToLower, so "Left" and "LEFT" both parse; any other text throws.
    /// </summary>
    public static MapDirection Parse(string dir)
    {
        string lower = dir.ToLower();
        switch (lower)
        {
            case "left":
                return MapDirection.LEFT;
            case "right":
                return MapDirection.RIGHT;
            case "down":
                return MapDirection.DOWN;
            case "up":
                return MapDirection.UP;
        }
        throw new Exception("MapDirection.Parse failed with: " + dir);
    }

    /// <summary>
    /// Inverse of Parse(string); throws for any value other than the four directions.
    /// </summary>
    public static string ToDirectionString(this MapDirection dir)
    {
        switch (dir)
        {
            case MapDirection.LEFT:
                return "left";
            case MapDirection.RIGHT:
                return "right";
            case MapDirection.DOWN:
                return "down";
            case MapDirection.UP:
                return "up";
        }
        throw new Exception("MapDirection.ToString failed");
    }

    /// <summary>
    /// Reverses the direction, e.g. left=>right, down=>up
    /// </summary>
    /// <returns>The reversed direction.</returns>
    /// <param name="dir">Dir.</param>
    public static MapDirection Reverse(this MapDirection dir)
    {
        // Values other than the four directions throw rather than returning a default.
        switch (dir)
        {
            case MapDirection.LEFT:
                return MapDirection.RIGHT;
            case MapDirection.RIGHT:
                return MapDirection.LEFT;
            case MapDirection.DOWN:
                return MapDirection.UP;
            case MapDirection.UP:
                return MapDirection.DOWN;
        }

        throw new Exception("MapDirection.Reverse failed");
    }
}
