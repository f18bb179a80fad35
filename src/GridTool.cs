/*
 * Converts between world positions and cells of an evenly spaced grid. The constructor reads the
 * bottom-left and top-right marker positions under the map object and the cell counts from the
 * scene's GridToolSize. From these it derives the spacing on each axis. All later conversions
 * measure from the bottom-left marker.
 */
using Garvetra.Unity.Extensions;
using UnityEngine;

public class GridTool : IGridTool
{
    private int gridWidth;
    private int gridHeight;
    private Vector2 gridBottomLeftPos = Vector2.zero;
    private float gridDistX = 1, gridDistY = 1;




    public GridTool(GameObject mapSprite)
    {
        Transform tBL = mapSprite.transform.Find("GridMarkers/GridMarkerBottomLeft");
        Transform tTR = mapSprite.transform.Find("GridMarkers/GridMarkerTopRight");

        GridToolSize size = GameObject.FindObjectOfType<GridToolSize>();
        gridWidth = size.GridWidth;
        gridHeight = size.GridHeight;

        gridBottomLeftPos = tBL.position.vec2();
        Vector2 gridTopRightPos = tTR.position.vec2();

        // The markers sit on the first and last grid lines, so the distance is split into width-1
        // gaps. For example, markers 9 units apart with width 10 give a spacing of 1.
        gridDistX = Mathf.Abs(gridTopRightPos.x - gridBottomLeftPos.x) / (gridWidth - 1);
        gridDistY = Mathf.Abs(gridTopRightPos.y - gridBottomLeftPos.y) / (gridHeight - 1);
    }

    public float GridDistX => gridDistX;
    public float GridDistY => gridDistY;
    public float GridDist => (gridDistX + gridDistY) / 2f;
    public Vector2 GridDistXY => new Vector2(gridDistX, gridDistY);
    public int GridWidth => gridWidth;
    public int GridHeight => gridHeight;

    public Vector2 SnapToGrid(Vector2 pos)
    {
        Vector2 diff = pos - gridBottomLeftPos;

        // The C# remainder keeps the sign of the dividend, so the code below shifts negative
        // offsets into the positive range. For example, with spacing 1, an x offset of -0.3 gives
        // -0.3, which becomes 0.7.
        float diffX = (diff.x % gridDistX);
        float diffY = (diff.y % gridDistY);

        if (diff.x < 0)
        {
            diffX += gridDistX;
        }

        if (diff.y < 0)
        {
            diffY += gridDistY;
        }

        diffX = Mathf.Abs(diffX);
        diffY = Mathf.Abs(diffY);

        // Rounds to the nearest grid line. With spacing 1, an x of 2.7 leaves 0.7, which is at
        // least half a cell, so it moves up by 0.3 to 3. An x of -0.3 (remainder 0.7) moves up to
        // 0.
        if (diffX < gridDistX / 2f)
        {
            pos.x = pos.x - diffX;
        }
        else
        {
            pos.x = pos.x + (gridDistX - diffX);
        }

        if (diffY < gridDistY / 2f)
        {
            pos.y = pos.y - diffY;
        }
        else
        {
            pos.y = pos.y + (gridDistY - diffY);
        }

        return pos;
    }

    public Vector2 GetGridPos(float x, float y)
    {
        Vector2 gridPos = gridBottomLeftPos + new Vector2(gridDistX * x, gridDistY * y);
        return gridPos;
    }

    public Vector2 GetGridPos(int x, int y)
    {
        return GetGridPos((float)x, (float)y);
    }

    public void GetGridCoord(Vector2 pos, out int x, out int y)
    {
        // Shifting the origin back by half a cell makes the floor pick the nearest cell. With
        // spacing 1, an x of 2.4 becomes 2.9 and gives cell 2, while 2.6 becomes 3.1 and gives
        // cell 3.
        Vector2 gridOffset = gridBottomLeftPos - new Vector2(gridDistX / 2f, gridDistY / 2f);
        Vector2 diffPos = pos - gridOffset;

        x = Mathf.FloorToInt(diffPos.x / gridDistX);
        y = Mathf.FloorToInt(diffPos.y / gridDistY);
    }

}
