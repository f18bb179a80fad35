/*
 * Keeps three ground tiles stacked upward 18.7 units apart and recycles them as the player climbs.
 * Init creates the tiles, with the first one always free of obstacles. update is not Unity's
 * Update message, so the caller must drive it. It checks the player against the middle tile, and
 * once the player is within one unit it regenerates the bottom tile and moves it above the top
 * one. offsetMultiplier tracks the next free slot, and ClearGrounds resets it so that Init can
 * start over.
 */
using System.Collections.Generic;

using UnityEngine;

public class EndlessCarGroundGenerator : MonoBehaviour {
    private const float _yOffset = 18.7f;

    public GameObject groundPrefab;
    public GameObject obstaclePrefab;
	public GameObject diamondPrefab;
    public Transform playerTransform;
    private bool _tutorialPassed;

    private List<GameObject> _grounds = new List<GameObject>();
    private int offsetMultiplier = 0;
	
	public void Init(bool tutorialPassed)
    {
        _tutorialPassed = tutorialPassed;
        AddNewTile(false);
        AddNewTile(_tutorialPassed);
        AddNewTile(_tutorialPassed);
    }

    public void update()
    {
        // Index 1 is always the middle tile, because PollTile rotates the list. A player at y 18.2
        // with the middle tile at 18.7 is 0.5 away and triggers recycling.
        float dist = Mathf.Abs(_grounds[1].transform.position.y - playerTransform.position.y);
        if (dist < 1f)
        {
            // The new children are parented to the tile, so they move with it when PollTile
            // repositions it.
            _grounds[0].GetComponent<EndlessCarGround>().InitializeNewTile(_tutorialPassed);
            PollTile();
        }
    }

    private void AddNewTile(bool generateObstacles)
    {
        GameObject go = Instantiate(groundPrefab, transform.position+ new Vector3(0, (offsetMultiplier*_yOffset), 0), Quaternion.identity);
        go.transform.SetParent(transform);
        EndlessCarGround ground = go.AddComponent<EndlessCarGround>();
        ground.obstacle = obstaclePrefab;
        ground.diamond = diamondPrefab;
		ground.Initialize(generateObstacles);
        _grounds.Add(go);
        ++offsetMultiplier;
    }

    private void PollTile()
    {
        // With three tiles already placed, the multiplier is 3 on the first recycle, so the bottom
        // tile moves to 56.1 above the generator. Rotating the list then makes it the last entry.
        _grounds[0].transform.position = transform.position + new Vector3(0, (offsetMultiplier*_yOffset), 0);
        _grounds.Add(_grounds[0]);
        _grounds.RemoveAt(0);
        ++offsetMultiplier;
    }

    public void ClearGrounds()
    {
        for (int i = 0; i < _grounds.Count; i++)
        {
            Destroy(_grounds[i]);
        }
        _grounds.Clear();
        // Resets the multiplier so the next Init places tiles from the generator's own position
        // again.
        offsetMultiplier = 0;
    }
}
