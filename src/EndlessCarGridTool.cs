/*
 * Converts between world positions and a grid of 3 columns by 10 rows whose corner points are the
 * GridBottomLeft and GridTopRight children of the given root. The constructor derives cell spacing
 * from those two markers. Every conversion measures from the bottom-left marker: GetGridPos turns
 * cell indices into world points, GetGridCoord turns a world point into cell indices, and
 * SnapToGrid moves a point onto the nearest grid point.
 */
using UnityEngine;
using Garvetra.Unity.Extensions;

public class EndlessCarGridTool : IEndlessCarGridTool
{  
	private int gridWidth;
	private int gridHeight;
	private Vector2 gridBottomLeftPos = Vector2.zero;
	private float gridDistX = 1;
	private float gridDistY = 1;

	public EndlessCarGridTool(Transform root) 
	{
		GameObject bottomLeft = root.Find("GridBottomLeft").gameObject;
		GameObject topRight = root.Find("GridTopRight").gameObject;

		gridWidth = 3;
		gridHeight = 10;
		
		gridBottomLeftPos = bottomLeft.transform.position.vec2();
        
        Vector2 gridTopRightPos = topRight.transform.position.vec2();
        // The markers sit on the first and last points, so the span is split into width-1 gaps.
        // For example, markers 4 units apart across 3 columns give 2 units per column.
        gridDistX = Mathf.Abs(gridTopRightPos.x - gridBottomLeftPos.x) / (gridWidth-1);
        gridDistY = Mathf.Abs(gridTopRightPos.y - gridBottomLeftPos.y) / (gridHeight-1);
	}
	
	public float GridDistX { get { return gridDistX; } }

	public float GridDistY { get { return gridDistY; } }

	/// <summary>
	/// Average of the two spacings, for callers that need one size.
	/// </summary>
	public float GridDist { get { return (gridDistX + gridDistY)/2; } }

	public int GridWidth { get { return gridWidth; } }

	public int GridHeight { get { return gridHeight; } }

	public Vector2 SnapToGrid(Vector2 pos)
	{
		Vector2 localPos = pos - gridBottomLeftPos;

		// Calculate mod offset
		float snapX = localPos.x % gridDistX;
		float snapY = localPos.y % gridDistY;
             
		// C# % keeps the dividend's sign, so a point left of the origin gives a negative
		// remainder. Adding one spacing makes it positive: -0.3 % 1 = -0.3 becomes 0.7, and the
		// branch below then adds 0.3, snapping -0.3 to 0.
		if (localPos.x < 0)
			snapX += gridDistX;
		
		if (localPos.y < 0)
			snapY += gridDistY;
		
		snapX = Mathf.Abs(snapX);
		snapY = Mathf.Abs(snapY);

		// Handling how the mod is calculated
		if (snapX < gridDistX / 2)
			pos.x -= snapX;
		else
			pos.x += (gridDistX - snapX);

		if (snapY < gridDistY / 2)
			pos.y -= snapY;
		else
			pos.y += (gridDistY - snapY);

		return pos;
	}
	
	public Vector2 GetGridPos(float x, float y) 
	{
		return gridBottomLeftPos + Vector2.Scale(new Vector2(gridDistX, gridDistY), new Vector2(x, y));
	}
	
	public Vector2 GetGridPos(int x, int y) 
	{
		return GetGridPos((float)x, (float)y);
	}
	
	public void GetGridCoord(Vector2 pos, out int x, out int y)
	{
		// Moving the origin half a cell down-left makes flooring round to the nearest cell centre.
		// With spacing 2, a point 2.9 right of the marker gives (2.9+1)/2 = 1.95, so column 1.
		// Indices are not clamped, so points outside the grid give negative or too-large values.
		Vector2 bottomLeftCell = gridBottomLeftPos - new Vector2(gridDistX / 2, gridDistY / 2);
        Vector2 posToCellPos = pos - bottomLeftCell;
        x = Mathf.FloorToInt(posToCellPos.x / gridDistX);
        y = Mathf.FloorToInt(posToCellPos.y / gridDistY);
	}
}
