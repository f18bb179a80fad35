/*
 * Swaps the sprite for one of four rocks, Rock_Minigame_01 to 04, at random.
 */
using System;
using UnityEngine;

public class ChubbyDriftRandomizeRockSprite : MonoBehaviour
{	
	void Start()
	{
		tk2dSprite s = GetComponent<tk2dSprite>();
		s.spriteId = s.Collection.GetSpriteIdByName("Rock_Minigame_0" + (UnityEngine.Random.Range(0,4)+1));
	}
}
