/*
 * What the character model tells its view (CharacterView).
 */
public interface ICharacterListener
{
	void Win();
	void Die();
	void Roll(MapDirection direction, bool immediate);
	void FailedRoll(MapDirection direction);
}
