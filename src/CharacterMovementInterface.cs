/*
 * Contract for rolling a character toward a map direction, with readiness and feasibility checks.
 */
using UnityEngine;

public interface CharacterMovementInterface {

	bool Roll(MapDirection direction);
	bool CanRoll(MapDirection direction);
	bool IsReadyRoll();
}
