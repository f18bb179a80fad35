/*
 * Drives a Spine skeleton's animations as a small state machine fed by a queue of sequence items.
 * Public triggers load a roll, death or success sequence into the queue and play its first item.
 * HandleComplete, called by Spine each time the playing animation completes, advances the queue
 * and raises movement events. When the queue runs out after a roll, the character idles in its
 * last facing. After idleToInactiveTime seconds a coroutine marks it inactive, and from then on
 * each completion plays randomly filled idle clips.
 */
using Spine;
using System.Collections.Generic;
using System.Linq;
using System.Collections;
using UnityEngine;

public class CharacterAnimationController : MonoBehaviour {

	public float idleToInactiveTime;
	public float inactiveAnimationChangeFrequency;
	private delegate void FillInactiveSequenceHandler();

	/// <summary>
	/// Percent chance that an inactive refill starts with a special clip; it is compared against a
	/// uniform draw from 0 to 100.
	/// </summary>
	public float inactiveChanceForSpecialAnimation; // 0% - 100%

	private SkeletonAnimation skeletonAnim;
	private Skeleton skeleton;

	public delegate void CharacterLeftHandler();
	public event CharacterLeftHandler OnCharacterLeft;

	public delegate void CharacterRightHandler();
	public event CharacterRightHandler OnCharacterRight;

	public delegate void CharacterUpHandler();
	public event CharacterUpHandler OnCharacterUp;

	public delegate void CharacterDownHandler();
	public event CharacterDownHandler OnCharacterDown;

	public delegate void CharacterStopMovingHandler();
	public event CharacterStopMovingHandler OnCharacterStopMoving;

	public delegate void CharacterStartedMovingHandler();
	public event CharacterStartedMovingHandler OnCharacterStartedMoving;

	public delegate void CharacterStoppedMovingHandler();
	public event CharacterStoppedMovingHandler OnCharacterStoppedMoving;

	public delegate void CharacterDeathHandler();
	public event CharacterDeathHandler OnCharacterDeath;

	public delegate void CharacterSuccessHandler();
	public event CharacterSuccessHandler OnCharacterSuccess;

	/// <summary>
	/// One step of a sequence. loopUntilExit items stay at the queue front and repeat until
	/// something replaces them. The flags say which events fire when this step starts moving or
	/// completes.
	/// </summary>
	public struct AnimationSequenceItem {
		public Spine.Animation animation;
		public bool loopUntilExit;
		public bool triggerStopMovingEventOnComplete;
		public bool triggerStartMovingEvent;

		public AnimationSequenceItem(Spine.Animation anim, bool loop, bool triggerStopOnComplete, bool triggerStart) {
			animation = anim;
			loopUntilExit = loop;
			triggerStopMovingEventOnComplete = triggerStopOnComplete;
			triggerStartMovingEvent = triggerStart;
		}
	}

	/// <summary>
	/// special covers death and success, where completion never returns to idle by itself; inactive
	/// is set only by the idle timer.
	/// </summary>
	private enum CharacterState {
		left,
		right, 
		up,
		down,
		idle,
		special,
		inactive
	}
		
	private Dictionary<string, Spine.Animation> anims = new Dictionary<string, Spine.Animation> ();
	private List<AnimationSequenceItem> leftSequence = new List<AnimationSequenceItem>();
	private List<AnimationSequenceItem> rightSequence = new List<AnimationSequenceItem>();
	private List<AnimationSequenceItem> upSequence = new List<AnimationSequenceItem>();
	private List<AnimationSequenceItem> downSequence = new List<AnimationSequenceItem>();
	/// <summary>
	/// Working queue. Outside the inactive state, its front is the item currently playing. Roll and
	/// success triggers replace it with a fresh copy of a template list, so the templates are never
	/// consumed.
	/// </summary>
	private List<AnimationSequenceItem> animationQueue = new List<AnimationSequenceItem>();
	private List<AnimationSequenceItem> deathAnimations = new List<AnimationSequenceItem>();
	private List<AnimationSequenceItem> success1Sequence = new List<AnimationSequenceItem>();
	private List<AnimationSequenceItem> success2Sequence = new List<AnimationSequenceItem>();
	private List<AnimationSequenceItem> inactiveAnimations = new List<AnimationSequenceItem>();
	private List<AnimationSequenceItem> inactiveSpecialAnimations = new List<AnimationSequenceItem>();
	private FillInactiveSequenceHandler animationInactiveListSequencer;

	/// <summary>
	/// Last item passed to PlayAnimation; HandleComplete reads it to decide whether the finished
	/// clip ends a movement.
	/// </summary>
	private AnimationSequenceItem? currentAnimItem = null;
	private AnimationSequenceItem jellyfishDeathAnim;

	AnimationSequenceItem idleLeft;
	AnimationSequenceItem idleRight;
	AnimationSequenceItem idleUp;
	AnimationSequenceItem idleDown;

	CharacterState characterState = CharacterState.idle;
	Coroutine inactiveCoroutine;

	void Start() {
		// Needs a SkeletonAnimation on the same object. Every name lookup below throws
		// KeyNotFoundException if the skeleton data lacks that animation.
		skeletonAnim = GetComponent<SkeletonAnimation> ();
		skeleton = skeletonAnim.skeleton;

		foreach (var anim in skeleton.data.animations) {
			anims [anim.name] = anim;
		}

		// This subscription drives all sequencing; without it the queue would never advance past
		// its first item.
		skeletonAnim.state.Complete += HandleComplete;

		// Each roll has three steps: an enter clip that raises started-moving when it completes, a
		// loop held until stopped, and an end clip that raises stopped-moving when it completes.
		leftSequence.Add (new AnimationSequenceItem(anims["rollEnterLeft"], false, false, true));
		leftSequence.Add (new AnimationSequenceItem(anims["rollLeft"], true, false, false));
		leftSequence.Add (new AnimationSequenceItem(anims["rollEndLeft"], false, true, false));

		rightSequence.Add (new AnimationSequenceItem(anims["rollEnterRight"], false, false, true));
		rightSequence.Add (new AnimationSequenceItem(anims["rollRight"], true, false, false));
		rightSequence.Add (new AnimationSequenceItem(anims["rollEndRight"], false, true, false));

		upSequence.Add (new AnimationSequenceItem(anims["rollEnterUp"], false, false, true));
		upSequence.Add (new AnimationSequenceItem(anims["rollUp"], true, false, false));
		upSequence.Add (new AnimationSequenceItem(anims["rollEndUp"], false, true, false));

		downSequence.Add (new AnimationSequenceItem(anims["rollEnterDown"], false, false, true));
		downSequence.Add (new AnimationSequenceItem(anims["rollDown"], true, false, false));
		downSequence.Add (new AnimationSequenceItem(anims["rollEndDown"], false, true, false));

		deathAnimations.Add (new AnimationSequenceItem(anims["death1"], false, false, false));
		deathAnimations.Add (new AnimationSequenceItem(anims["death2"], false, false, false));
		jellyfishDeathAnim = new AnimationSequenceItem(anims["death3"], false, false, false);

		success1Sequence.Add (new AnimationSequenceItem(anims["success1_smoke"], false, false, false));
		success1Sequence.Add (new AnimationSequenceItem(anims["success1"], true, false, false));

		success2Sequence.Add (new AnimationSequenceItem(anims["success2"], false, false, false));
		success2Sequence.Add (new AnimationSequenceItem(anims["success1"], true, false, false));

		// Idle
		idleLeft = new AnimationSequenceItem(anims["idleLeft"], true, false, false);
		idleRight = new AnimationSequenceItem(anims["idleRight"], true, false, false);
		idleUp = new AnimationSequenceItem(anims["idleUp"], true, false, false);
		idleDown = new AnimationSequenceItem(anims["idleDown"], true, false, false);

		inactiveSpecialAnimations.Add (new AnimationSequenceItem(anims["idleDown_wave"], false, false, false));

		inactiveAnimations.Add (new AnimationSequenceItem(anims["idleLeft"], true, false, false));
		inactiveAnimations.Add (new AnimationSequenceItem(anims["idleRight"], true, false, false));
		inactiveAnimations.Add (new AnimationSequenceItem(anims["idleUp"], true, false, false));
		inactiveAnimations.Add (new AnimationSequenceItem(anims["idleDown"], true, false, false));

		animationInactiveListSequencer = FillInactiveSequence;
	}

	/// <summary>
	/// Starts the roll sequence for a direction. With immediate, it drops the enter clip and jumps
	/// straight into the loop, so OnCharacterStartedMoving is not raised for that roll.
	/// </summary>
	public void TriggerRoll(MapDirection direction, bool immediate = false) {
		switch (direction) {
		case MapDirection.LEFT:
			GoLeft ();
			break;
		case MapDirection.RIGHT:
			GoRight ();
			break;
		case MapDirection.UP:
			GoUp ();
			break;
		case MapDirection.DOWN:
			GoDown ();
			break;
		}

		if (immediate) {
			animationQueue.RemoveAt (0);
			PlayAnimation (animationQueue [0]);
		}
	}

	private void GoDown() {
		// Stopping the idle timer keeps it from switching the state to inactive mid-roll;
		// otherwise HandleComplete would treat the roll queue as idle filler.
		if (inactiveCoroutine != null) {
			StopCoroutine (inactiveCoroutine);
		}
		characterState = CharacterState.down;
		animationQueue = new List<AnimationSequenceItem> (downSequence);
		PlayAnimation (animationQueue [0]);
		if (OnCharacterDown != null) {
			OnCharacterDown ();
		}
	}

	private void GoUp() {
		if (inactiveCoroutine != null) {
			StopCoroutine (inactiveCoroutine);
		}
		characterState = CharacterState.up;
		animationQueue = new List<AnimationSequenceItem> (upSequence);
		PlayAnimation (animationQueue [0]);
		if (OnCharacterUp != null) {
			OnCharacterUp ();
		}
	}

	private void GoRight() {
		if (inactiveCoroutine != null) {
			StopCoroutine (inactiveCoroutine);
		}
		characterState = CharacterState.right;
		animationQueue = new List<AnimationSequenceItem> (rightSequence);
		PlayAnimation (animationQueue [0]);
		if (OnCharacterRight != null) {
			OnCharacterRight ();
		}
	}

	private void GoLeft() {
		if (inactiveCoroutine != null) {
			StopCoroutine (inactiveCoroutine);
		}
		characterState = CharacterState.left;
		animationQueue = new List<AnimationSequenceItem> (leftSequence);
		PlayAnimation (animationQueue [0]);
		if (OnCharacterLeft != null) {
			OnCharacterLeft ();
		}
	}

	/// <summary>
	/// A non-immediate stop plays the queue's end clip at once and drops everything up to it, so
	/// OnCharacterStoppedMoving arrives later from HandleComplete. An immediate stop cuts to idle
	/// and raises both events now.
	/// </summary>
	public void TriggerStopMoving(bool immediate = false) {
		if (immediate) {
			GoIdle ();
			if (OnCharacterStopMoving != null) {
				OnCharacterStopMoving ();
			}
			if (OnCharacterStoppedMoving != null) {
				OnCharacterStoppedMoving ();
			}
		} else {
			// If no queued item carries the stop flag, for example when the queue is empty,
			// nothing new plays but OnCharacterStopMoving still fires.
			for (var i = 0; i < animationQueue.Count; i++) {
				if (animationQueue [i].triggerStopMovingEventOnComplete) {
					PlayAnimation (animationQueue [i]);
					// Example: the queue [loop, end] finds end at i=1 and removes both, leaving it
					// empty, so the end clip's completion sends the character to idle.
					animationQueue.RemoveRange (0, i + 1);
					break;
				}
			}
			if (OnCharacterStopMoving != null) {
				OnCharacterStopMoving ();
			}
		}
	}

	public void TriggerRandomDeath() {
		if (inactiveCoroutine != null) {
			StopCoroutine (inactiveCoroutine);
		}
		characterState = CharacterState.special;
		// With the queue cleared and the state set to special, the death clip's completion
		// triggers nothing further.
		animationQueue.Clear ();
		PlayAnimation (deathAnimations [Random.Range (0, deathAnimations.Count)]);
		if (OnCharacterDeath != null) {
			OnCharacterDeath ();
		}
	}	

	public void TriggerJellyfishDeath() {
		if (inactiveCoroutine != null) {
			StopCoroutine (inactiveCoroutine);
		}
		characterState = CharacterState.special;
		animationQueue.Clear ();
		PlayAnimation (jellyfishDeathAnim);
		if (OnCharacterDeath != null) {
			OnCharacterDeath ();
		}
	}	

	public void TriggerSuccess() {
		if (inactiveCoroutine != null) {
			StopCoroutine (inactiveCoroutine);
		}
		characterState = CharacterState.special;
		animationQueue.Clear ();
		// Integer Range excludes the upper bound, so this picks 0 or 1 for the two success
		// sequences.
		int successRand = Random.Range (0, 2);
		if (successRand == 0) {
			animationQueue = new List<AnimationSequenceItem> (success1Sequence);
			PlayAnimation (animationQueue [0]);
		} else if (successRand == 1) {
			animationQueue = new List<AnimationSequenceItem> (success2Sequence);
			PlayAnimation (animationQueue [0]);
		}

		if (OnCharacterSuccess != null) {
			OnCharacterSuccess ();
		}
	}

	/// <summary>
	/// Reads the state before overwriting it to choose the facing. From idle, special or inactive,
	/// no idle clip plays and the current animation keeps running. It then restarts the timer that
	/// later switches to inactive.
	/// </summary>
	private void GoIdle() {
		animationQueue.Clear ();
		if (characterState == CharacterState.left) {
			PlayAnimation (idleLeft);
		}
		if (characterState == CharacterState.right) {
			PlayAnimation (idleRight);
		}
		if (characterState == CharacterState.up) {
			PlayAnimation (idleUp);
		}
		if (characterState == CharacterState.down) {
			PlayAnimation (idleDown);
		}
		characterState = CharacterState.idle;
		if (inactiveCoroutine != null) {
			StopCoroutine (inactiveCoroutine);
		}
		inactiveCoroutine = StartCoroutine(IdleTimerCoroutine ());
	}

	/// <summary>
	/// Appends one inactive round: an optional special clip, then one randomly chosen standing clip
	/// repeated several times.
	/// </summary>
	private void FillInactiveSequence() {
		if (inactiveChanceForSpecialAnimation > Random.Range (0f, 100f)) {
			animationQueue.Add (inactiveSpecialAnimations [Random.Range (0, inactiveSpecialAnimations.Count)]);
		}

		var stand = inactiveAnimations[Random.Range(0, inactiveAnimations.Count)];
		// The bound is redrawn on every check, so 3 to 5 copies are added. The first three always
		// pass, a fourth needs a draw of 4 or 5, and a fifth needs a draw of 5.
		for (int i = 0; i < Random.Range (3, 6); i++) {
			animationQueue.Add(stand);
		}
	}

	/// <summary>
	/// Spine fires this at the end of each one-shot clip and at the end of every cycle of a looping
	/// one, so looped items are revisited once per cycle.
	/// </summary>
	private void HandleComplete (Spine.AnimationState state, int trackIndex, int loopCount) {
		if (currentAnimItem != null) {
			var anim = (AnimationSequenceItem)(currentAnimItem);
			if (anim.triggerStopMovingEventOnComplete) {
				if (OnCharacterStoppedMoving != null) {
					OnCharacterStoppedMoving ();
				}
			}
		}

		// The inactive state uses a different convention: the front is played and removed at once,
		// with a refill when the queue is empty, so each completion moves to the next queued clip.
		if (characterState == CharacterState.inactive) {
			if (animationQueue.Count == 0) {
				animationInactiveListSequencer();
			}
			PlayAnimation (animationQueue [0]);
			animationQueue.RemoveAt (0);
		} else if (animationQueue.Count > 0) {
			var higherPriorityEvent = animationQueue [0];
			// The front here is the clip that just finished, so an enter clip raises
			// started-moving when it completes, not when it begins.
			if (higherPriorityEvent.triggerStartMovingEvent) {
				if (OnCharacterStartedMoving != null) {
					OnCharacterStartedMoving ();
				}
			}

			// Looping items stay in place and keep playing. Only one-shot items are popped, and
			// the next item, if any, starts.
			if (animationQueue [0].loopUntilExit == false) {
				animationQueue.RemoveAt (0);
				if (animationQueue.Count > 0) {
					PlayAnimation (animationQueue [0]);
				}
			}
		} else if (characterState != CharacterState.special && characterState != CharacterState.idle) {
			GoIdle ();
		}
	}

	/// <summary>
	/// Replaces whatever plays on track 0 and resets the bones to the setup pose so keys from the
	/// previous clip do not linger. It then updates with zero delta so the new pose applies without
	/// waiting for the next frame.
	/// </summary>
	private void PlayAnimation(AnimationSequenceItem item) {
		currentAnimItem = item;
		skeletonAnim.state.SetAnimation (0, item.animation, item.loopUntilExit);
		skeleton.SetToSetupPose ();
		skeletonAnim.Update (0f);
		skeletonAnim.LateUpdate ();
	}

	/// <summary>
	/// Only changes the state; the inactive clips start at the next completion of the looping idle
	/// clip.
	/// </summary>
	IEnumerator IdleTimerCoroutine() {
		yield return new WaitForSeconds (idleToInactiveTime);
		characterState = CharacterState.inactive;
	}
}
