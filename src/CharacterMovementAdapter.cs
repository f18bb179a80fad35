/*
 * Adapts a character entity to the movement interface used by the command queue, combining the
 * character's own readiness with its rolling component.
 */
using Garvetra;

public class CharacterMovementAdapter : CharacterMovementInterface {

	EntityTypes.Character character;
	EntityTypes.RollingComponent rollingComp;

	public CharacterMovementAdapter(EntityTypes.Character character) {
		this.character = character;
		rollingComp = character.GetComponent<EntityTypes.RollingComponent> ();
	}

	public bool Roll(MapDirection direction) {
		return character.Roll (direction);
	}

	public bool CanRoll(MapDirection direction) {
		// Any result other than BLOCKED counts as rollable.
		return (rollingComp.CanRoll (direction, false) != EntityTypes.RollingComponent.CanRollResult.BLOCKED);
	}

	public bool IsReadyRoll() {
		return character.IsReadyRoll() && !rollingComp.DisableRolling;
	}
}
