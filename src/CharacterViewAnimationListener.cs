/// <summary>
/// Callbacks an observer receives when a character view starts or stops moving.
/// </summary>
public interface CharacterViewAnimationListener {

	void StartedMoving();
	void StoppedMoving();
}
