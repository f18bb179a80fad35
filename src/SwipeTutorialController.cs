/*
 * Shows a swipe hint animation on the first tutorial levels. Each level has a table that maps grid
 * positions to the swipe direction for that spot. When the player stops, a coroutine waits; if the
 * character is then still idle on a listed position, it sets the animator's Direction parameter.
 * ResetDirection state behaviours then place the animation, clear the parameter and restart the
 * wait once the hint state ends.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;

public class SwipeTutorialController : MonoBehaviour
{
	public GameObject swipeAnimatorPrefab;

	private GameObject swipeAnimation;
	private Animator animator;
	/// <summary>
	/// There is one table per level, indexed by level number minus one. Keys are compared exactly
	/// against the character's position.
	/// </summary>
	private List<Dictionary<Vector2, MapDirection>> directions = new List<Dictionary<Vector2, MapDirection>>();
	private EntityTypes.Character character;
	private Dictionary<Vector2, MapDirection> directionsChain;
	private Vector2 currentPos;
	private WaitForSeconds initialWaitTime = new WaitForSeconds(5f);
	private WaitForSeconds defaultWaitTime = new WaitForSeconds(2f);
	/// <summary>
	/// This holds initialWaitTime until the first check runs and defaultWaitTime after that, so the
	/// first hint waits 5 seconds and later ones wait 2.
	/// </summary>
	private WaitForSeconds waitTime;
	private Coroutine waitCoroutine;

	private void Awake()
	{
		//first level
		directions.Add(new Dictionary<Vector2, MapDirection>());
		directions[0].Add(new Vector2(1,1), MapDirection.RIGHT);
		directions[0].Add(new Vector2(4,1), MapDirection.UP);
		directions[0].Add(new Vector2(4,7), MapDirection.LEFT);
		directions[0].Add(new Vector2(1,7), MapDirection.DOWN);

		//second level
		directions.Add(new Dictionary<Vector2, MapDirection>());
		directions[1].Add(new Vector2(1,1), MapDirection.RIGHT);
		directions[1].Add(new Vector2(4,1), MapDirection.UP);
		directions[1].Add(new Vector2(4,3), MapDirection.LEFT);
		directions[1].Add(new Vector2(1,3), MapDirection.UP);
		directions[1].Add(new Vector2(1,5), MapDirection.RIGHT);
		directions[1].Add(new Vector2(4,5), MapDirection.UP);
		directions[1].Add(new Vector2(4,7), MapDirection.LEFT);

        //third level
        directions.Add(new Dictionary<Vector2, MapDirection>());
        directions[2].Add(new Vector2(3, 4), MapDirection.DOWN);
        directions[2].Add(new Vector2(3, 2), MapDirection.LEFT);
        directions[2].Add(new Vector2(1, 2), MapDirection.UP);
        directions[2].Add(new Vector2(1, 6), MapDirection.RIGHT);
        directions[2].Add(new Vector2(4, 6), MapDirection.DOWN);

        swipeAnimation = Instantiate(swipeAnimatorPrefab);
		swipeAnimation.transform.position = new Vector3(0f, 0f, 10f);
		animator = swipeAnimation.GetComponent<Animator>();

		ResetDirection[] resets = animator.GetBehaviours<ResetDirection>();
		
		foreach(ResetDirection r in resets)
		{
			r.OnStateEnterDelegate = _resetDirection_OnStateEnter;
			r.OnStateExitDelegate = _resetDirection_OnStateExit;
		}

		animator.speed = 1.5f;
	}

	public void Initialize(int index, EntityTypes.Character c)
	{
		character = c;
		// Level numbers are one-based: Initialize(3, c) selects directions[2] and starts at (3,
		// 4), which is that table's first key.
		index--;

		if(index < directions.Count)
		{
			directionsChain = directions[index];			
		}

        if (index == 2)
        {
            currentPos = new Vector2(3, 4);
        } else
        {
            currentPos = new Vector2(1, 1);
        }

		waitTime = initialWaitTime;
		waitCoroutine = StartCoroutine(TriggerPlay(currentPos));
	}

	public void PlayerStopped(Vector2 pos)
	{
		currentPos = pos;
		if(waitCoroutine != null)
		{
			StopCoroutine(waitCoroutine);
		}
		waitCoroutine = StartCoroutine(TriggerPlay(pos));
	}

	/// <summary>
	/// Gives the integer written to the animator's Direction parameter. An unlisted direction gives
	/// 0, the same value the state-enter handler resets it to.
	/// </summary>
	private int ConvertMapDirToInt(MapDirection dir)
	{
		switch(dir)
		{
			case MapDirection.UP:
			{
				return 8;
			}
			case MapDirection.DOWN:
			{
				return 2;
			}
			case MapDirection.LEFT:
			{
				return 4;
			}
			case MapDirection.RIGHT:
			{
				return 6;
			}
			default: break;
		}

		return 0;
	}

	private void _resetDirection_OnStateEnter(AnimatorStateInfo info)
	{
		// The direction is read before it is cleared to 0 because positionAnimation needs the
		// value the hint set, and any pending wait is stopped while the hint plays.
		positionAnimation(animator.GetInteger("Direction"));
		animator.SetInteger("Direction", 0);

		if(waitCoroutine != null)
		{
			StopCoroutine(waitCoroutine);
		}		
	}

	private void _resetDirection_OnStateExit(AnimatorStateInfo info)
	{
		waitCoroutine = StartCoroutine(TriggerPlay(currentPos));
	}

	/// <summary>
	/// Places the animation 1.8 units on the side opposite the swipe; for example, 8 (up) puts it
	/// at y = -1.8. Any other value leaves it where it is.
	/// </summary>
	private void positionAnimation(int dir)
	{
		//offset in respect to the actual game screen
		switch(dir)
		{
			case 8: animator.transform.position = new Vector3(0f, -1.8f, 10f); break;
			case 2: animator.transform.position = new Vector3(0f, 1.8f, 10f); break;
			case 4: animator.transform.position = new Vector3(1.8f, 0f, 10f); break;
			case 6: animator.transform.position = new Vector3(-1.8f, 0f, 10f); break;
			default: break;
		}
	}

	private IEnumerator TriggerPlay(Vector2 pos)
	{
		yield return waitTime;

		ShowHintIfAt(pos);
		waitTime = defaultWaitTime;
	}

	private void ShowHintIfAt(Vector2 pos)
	{
		if(directionsChain.ContainsKey(pos))
		{
			// No hint is shown while the move vector is non-zero, or if the character has left the
			// position recorded when the wait began.
			if(character.MoveVector.HasValue && character.MoveVector != Vector2.zero)
			{
				return;				
			}

			if(character.Position != pos) {
				return;
			}
			
			MapDirection direction = directionsChain[pos];
			
			animator.SetInteger("Direction", ConvertMapDirToInt(direction));
		}
	}
}
