/*
 * Holds the obstacles of one ground tile: GenerateObstacles spawns a prefab as a child at the tile
 * position, and ClearObstacles destroys every child not named Persistent.
 */
using System;
using UnityEngine;

public class ChubbyDriftGround : MonoBehaviour
{	
	public void GenerateObstacles(GameObject obstaclePrefab)
	{
		GameObject obstacle = (GameObject) UnityEngine.Object.Instantiate(obstaclePrefab, transform.position, Quaternion.identity);
		obstacle.transform.SetParent(this.transform);
	}

	public void ClearObstacles()
	{
		for(int i = 0; i < transform.childCount; i++)
		{
			if(transform.GetChild(i).name != "Persistent")
				UnityEngine.Object.Destroy(transform.GetChild(i).gameObject);
		}
	}
}
