/*
 * Fills one ground tile with obstacle and diamond children placed on the grid from
 * EndlessCarGridTool. Initialize stores the grid's 30 cell positions once and calls
 * InitializeNewTile. InitializeNewTile is also called each time the tile is reused: it destroys
 * the current children and, when obstacles are asked for, puts walls on every other row and
 * diamonds on the rows between. The free-lane fields keep their values across calls, so the limit
 * on repeated free lanes carries from one tile to the next.
 */
using System.Collections.Generic;
using UnityEngine;

public class EndlessCarGround : MonoBehaviour
{
	/// <summary>
	/// The retry loop runs while the repeat count exceeds 1, so no more than two obstacle rows in a
	/// row share the same free lane.
	/// </summary>
	private const int _maxNumberOfRowsWithoutRequiredChangeOfDirection = 2;
    
	public GameObject diamond;
	public GameObject obstacle;
	 
	private int _sameFreeSlotCount = 0;

	private List<Vector3> _positions = new List<Vector3>();

	private Vector3 _initOffset = Vector3.zero;

	/// <summary>
	/// Its capacity of 3 sets how many lanes ClearAndInitializeFreeSlots refills.
	/// </summary>
	private List<int> _freeSlots = new List<int>(3);
	private List<int> _wallSlots = new List<int>(2);
	private int _previousFreeSlot = -1;

    public void Initialize(bool generateObstacles)
    {
		EndlessCarGridTool gridTool = new EndlessCarGridTool(transform);
		for (int i = 0; i < gridTool.GridHeight; ++i)
		{
			for (int j = 0; j < gridTool.GridWidth; ++j)
			{
				// Positions are stored row by row, so index row*3 + column.
				_positions.Add ((Vector3)gridTool.GetGridPos(j, i) + new Vector3(0, 0, -0.59f));
			}
		}

		// The stored positions are world points taken at this moment. Adding the current position
		// plus this offset later shifts them by however far the tile has since moved.
		_initOffset = -transform.position;  
		InitializeNewTile(generateObstacles);
	}

	public void InitializeNewTile(bool generateObstacles)
	{
		// Destroy is deferred until the end of the frame, so removing children while iterating
		// them does not disturb the loop.
		foreach (Transform t in transform) 
		{
			Destroy(t.gameObject);
		}
		
		if (!generateObstacles) return;
		
		
		int wallSlotCount = -1;
		// With 30 positions this runs 5 times, and i*6 addresses rows 0, 2, 4, 6 and 8.
		for (int i = 0; i < _positions.Count / 6; ++i)
		{
			// Integer Random.Range excludes its maximum, so this gives 2, which leaves one free
			// lane in _freeSlots.
			wallSlotCount = Random.Range(2, 3);		
			// Rerolls the row until the free lane has not repeated too often. A different lane
			// resets the count, and a third identical row forces another draw.
			do 
			{
				ClearAndInitializeFreeSlots();
				_wallSlots.Clear();
				
				for (int wallSlots = 0; wallSlots < wallSlotCount; wallSlots++) 
				{
					int random = Random.Range(0, _freeSlots.Count);
					_wallSlots.Add(_freeSlots[random]);
					_freeSlots.RemoveAt(random);
				}
				
				if (_previousFreeSlot == _freeSlots[0]) 
				{
					++_sameFreeSlotCount;
				} 
				else 
				{
					_previousFreeSlot = _freeSlots[0];
					_sameFreeSlotCount = 0;
				}
			} while (_sameFreeSlotCount > _maxNumberOfRowsWithoutRequiredChangeOfDirection - 1);
		

			for (int wallSlots = 0; wallSlots < _wallSlots.Count; ++wallSlots) 
			{
				GameObject wallObject = Instantiate(obstacle, 
				                                                _positions[i * 6 + _wallSlots[wallSlots]] + transform.position + _initOffset,
				                                                Quaternion.Euler(-45, 0, 0));
				wallObject.transform.SetParent(transform);
			    wallObject.GetComponentInChildren<tk2dSprite>().HACK_FixBoundsProblem();
			}

			// A diamond goes on the lane left open in this obstacle row.
			GameObject pickup = Instantiate(diamond, 
			                                            _positions[i * 6 + _freeSlots[0]] + transform.position + _initOffset,
			                                            Quaternion.Euler(-45, 0, 0));
			pickup.transform.SetParent(transform);
		    pickup.GetComponent<tk2dSprite>().HACK_FixBoundsProblem();
		}

		for (int i = 0; i < _positions.Count/6; ++i)
		{
			int rnd = UnityEngine.Random.Range(0,3);
			GameObject pickup = Instantiate(diamond, 
			                                            _positions[i * 6 + 3 + rnd] + transform.position + _initOffset,
			                                            Quaternion.Euler(-45, 0, 0));
			pickup.transform.SetParent(transform);
		    pickup.GetComponent<tk2dSprite>().HACK_FixBoundsProblem();
		}
	}

    #region HELPER METHOD

	/// <summary>
	/// Refills the list with every lane index, 0 up to its capacity.
	/// </summary>
	private void ClearAndInitializeFreeSlots() 
	{
		_freeSlots.Clear();
		for (int i = 0; i < _freeSlots.Capacity; ++i)
		{
			_freeSlots.Add(i);
		}
	}
	#endregion
}
