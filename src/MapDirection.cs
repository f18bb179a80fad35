/*
 * The four map directions, listed clockwise starting from up.
 */
using UnityEngine;

public enum MapDirection
{
	UP,
	RIGHT,
	DOWN,
	LEFT
}
