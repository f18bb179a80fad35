/*
 * Turns swipe deltas or arrow keys into a single roll direction passed to OnRoll, which must be
 * assigned before input arrives.
 */
using Garvetra;
using UnityEngine;

public class CharacterMovementController  {

	public System.Action<MapDirection> OnRoll;

	public CharacterMovementController() {
	}

	public void SendInput(Vector2 fingerPositionDelta) {
		// The angle is unsigned, from 0 to 180 measured from the right. Exactly 45 goes right,
		// above 45 up to 135 splits by the sign of y, and above 135 goes left.
		float angle = Vector2.Angle (Vector2.right, fingerPositionDelta);
		if (angle <= 45) {
			OnRoll (MapDirection.RIGHT);
		} else if (angle >= 45 && angle <= 135) {
			if (fingerPositionDelta.y > 0) {
				OnRoll (MapDirection.UP);
			} else {
				OnRoll (MapDirection.DOWN);
			}
		} else {
			OnRoll (MapDirection.LEFT);
		}
	}

	//KEEP THIS for instant keyboard inputs.

	public void Update() {
		// Not a MonoBehaviour, so its owner must call this each frame; only the first pressed key
		// in this order counts.
		if (Input.GetKeyDown (KeyCode.RightArrow)) {
			OnRoll (MapDirection.RIGHT);
		} else if (Input.GetKeyDown (KeyCode.LeftArrow)) {
			OnRoll (MapDirection.LEFT);
		} else if (Input.GetKeyDown (KeyCode.UpArrow)) {
			OnRoll (MapDirection.UP);
		} else if (Input.GetKeyDown (KeyCode.DownArrow)) {
			OnRoll (MapDirection.DOWN);
		}
	}
}
