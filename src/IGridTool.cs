/*
 * Grid geometry contract like the endless-car variant, plus GridDistXY giving both spacings as one
 * Vector2.
 */
using UnityEngine;

public interface IGridTool
{
    float GridDistX { get; } 
    float GridDistY { get; }
    float GridDist { get; } 
    Vector2 GridDistXY { get; }
    int GridWidth { get; }
    int GridHeight { get; }
    Vector2 SnapToGrid( Vector2 pos );
    Vector2 GetGridPos( float x, float y );
    Vector2 GetGridPos( int x, int y );
    void GetGridCoord( Vector2 pos, out int x, out int y );
}
