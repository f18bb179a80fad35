/*
 * Grid geometry contract: cell spacing, grid size, and conversions between world positions and
 * cell coordinates.
 */
using UnityEngine;

public interface IEndlessCarGridTool
{
    float GridDistX { get; } 
    float GridDistY { get; }
    float GridDist { get; }
    int GridWidth { get; }
    int GridHeight { get; }
    Vector2 SnapToGrid( Vector2 pos );
    Vector2 GetGridPos( float x, float y );
    Vector2 GetGridPos( int x, int y );
    /// <summary>
    /// Returns integer cell indices through out parameters rather than a Vector2.
    /// </summary>
    void GetGridCoord( Vector2 pos, out int x, out int y );
}
