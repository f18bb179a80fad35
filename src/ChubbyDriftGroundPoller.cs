/*
 * Builds a vertical strip of ground tiles spaced 8 units apart and recycles them. Initialize lays
 * six tiles, and Update moves the bottom tile to the top, with fresh obstacles, whenever the
 * player reaches the second tile. Obstacles come from the easy, medium or hard list by slot
 * number, never repeating the last index. _grounds stays ordered bottom to top, and
 * _currentOffsetMulitplier is the next tile's slot.
 */
using UnityEngine;
using System.Collections.Generic;

public class ChubbyDriftGroundPoller : MonoBehaviour 
{
	/// <summary>
	/// Slot numbers where difficulty changes: slots 0-5 are easy, 6-11 medium, and 12 and up hard.
	/// </summary>
	private const int _easyThreshold = 6;
	private const int _mediumThreshold = 12;
	private const float yoffset = 8f;

	public GameObject ground;
	public Transform playerTransform;
	public List<GameObject> easyObstacles;
	public List<GameObject> mediumObstacles;
	public List<GameObject> hardObstacles;

	public bool tutorialPassed;

	private int _currentOffsetMulitplier = 0;
	private List<GameObject> _grounds = new List<GameObject>();
	private int _previousIndex = -1;

	public void Initialize(bool tutorialPassed)
	{
		this.tutorialPassed = tutorialPassed;
		_currentOffsetMulitplier = 0;
		_previousIndex = -1;
		foreach(GameObject g in _grounds)
			Destroy(g);
		_grounds.Clear();
		AddNewTile(generateStuff:false);
		AddNewTile(generateStuff:false);
		for(int i = 0; i < 4; i++)
			AddNewTile(generateStuff:tutorialPassed);
	}

	void AddNewTile(bool generateStuff)
	{
		GameObject obj = Instantiate(ground, new Vector3(0, _currentOffsetMulitplier*yoffset, 0), Quaternion.identity);
		_grounds.Add(obj);
		obj.transform.SetParent(this.transform);
		ChubbyDriftGround groundScript = obj.GetComponent<ChubbyDriftGround>();
		if(generateStuff == true)
			groundScript.GenerateObstacles(GetRandomObstacle());
		_currentOffsetMulitplier++;
	}

	void Update()
	{
		Vector3 pt = _grounds[1].transform.position;
		// Within 1 unit of the second tile, the bottom tile is recycled; e.g. with tiles at 0 to
		// 40 and the player near 8, the tile at 0 moves to 48.
		if(Mathf.Abs(pt.y-playerTransform.position.y) < 1)
			PollGround(tutorialPassed);
	}

	void PollGround(bool generateObstacles)
	{
		_grounds[0].transform.position = new Vector3(0, _currentOffsetMulitplier*yoffset, 0);
		_grounds[0].GetComponent<ChubbyDriftGround>().ClearObstacles();
		if(generateObstacles == true)
			_grounds[0].GetComponent<ChubbyDriftGround>().GenerateObstacles(GetRandomObstacle());
		_grounds.Add(_grounds[0]);
		_grounds.RemoveAt(0);
		_currentOffsetMulitplier++;
	}

	GameObject GetRandomObstacle()
	{
		int index = -1;
		// At a threshold the list changes, so the index remembered from the previous list is
		// dropped.
		if(_currentOffsetMulitplier == _easyThreshold || _currentOffsetMulitplier == _mediumThreshold)
			_previousIndex = -1;

		if(_currentOffsetMulitplier < _easyThreshold)
		{
			index = GetFreeIndex(easyObstacles);
			return easyObstacles[index];
		}
		else if(_currentOffsetMulitplier < _mediumThreshold)
		{
			index = GetFreeIndex(mediumObstacles);
			return mediumObstacles[index];
		}
		else
		{
			index = GetFreeIndex(hardObstacles);
			return hardObstacles[index];
		}
	}

	int GetFreeIndex(List<GameObject> list)
	{
		List<int> _viableIndices = new List<int>(list.Count);
		for(int i = 0; i < list.Count; i++)
		{
			if(i != _previousIndex)
				_viableIndices.Add(i);
		}
		int value = _viableIndices[UnityEngine.Random.Range(0, _viableIndices.Count)];
		_previousIndex = value;
		return value;
	}
}
