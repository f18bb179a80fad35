/*
 * An IGridTool that forwards every member to the inner tool set through GridTool, so code holding
 * the proxy uses whichever tool was assigned last. Each member dereferences GridTool, so it must
 * be set before any use.
 */
using UnityEngine;

class GridToolProxy : IGridTool
{
    public IGridTool GridTool { private get; set; }

    float IGridTool.GridDistX => GridTool.GridDistX;
    float IGridTool.GridDistY => GridTool.GridDistY;
    float IGridTool.GridDist => GridTool.GridDist;
    Vector2 IGridTool.GridDistXY => GridTool.GridDistXY;
    int IGridTool.GridWidth => GridTool.GridWidth;
    int IGridTool.GridHeight => GridTool.GridHeight;

    Vector2 IGridTool.SnapToGrid(Vector2 pos) => GridTool.SnapToGrid(pos);
    Vector2 IGridTool.GetGridPos(float x, float y) => GridTool.GetGridPos(x, y);
    Vector2 IGridTool.GetGridPos(int x, int y) => GridTool.GetGridPos(x, y);
    void IGridTool.GetGridCoord(Vector2 pos, out int x, out int y) => GridTool.GetGridCoord(pos, out x, out y);
}
