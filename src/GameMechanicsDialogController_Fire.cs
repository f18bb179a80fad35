/*
 * Serves the dialog for level 16 and demonstrates fire tiles on a 5x5 level with the character in
 * the centre at (2,2). The loop rolls the character once in each of the four directions. It
 * reloads the level and waits for the fade-in before each roll, then pauses two seconds after it.
 */
using UnityEngine;
using System.Collections;

//Mechanics_Fire level
public class GameMechanicsDialogController_Fire : GameMechanicsDialogControllerBase
{
	public class FireFactory : IFactory
	{
		public int GetLevelNo()
		{
			return 16;
		}

		public GameMechanicsDialog Create(Transform gameMechanicsDialogPrefab)
		{
			return Create<GameMechanicsDialogController_Fire>(gameMechanicsDialogPrefab);
		}
	}

    void Start()
    {
        // Fire goes on all 16 border cells, so the character in the centre is two cells away from
        // fire in every direction.
        var level = new LevelData.Level(5, 5);
		level.AddEntity(0, 0, LevelData.EntityType.FIRE);
		level.AddEntity(2, 2, LevelData.EntityType.CHARACTER);
		level.AddEntity(0, 1, LevelData.EntityType.FIRE);
		level.AddEntity(0, 2, LevelData.EntityType.FIRE);
		level.AddEntity(0, 3, LevelData.EntityType.FIRE);
		level.AddEntity(0, 4, LevelData.EntityType.FIRE);
		level.AddEntity(1, 0, LevelData.EntityType.FIRE);
		level.AddEntity(1, 4, LevelData.EntityType.FIRE);
		level.AddEntity(2, 0, LevelData.EntityType.FIRE);
		level.AddEntity(2, 4, LevelData.EntityType.FIRE);
		level.AddEntity(3, 0, LevelData.EntityType.FIRE);
		level.AddEntity(3, 4, LevelData.EntityType.FIRE);
		level.AddEntity(4, 0, LevelData.EntityType.FIRE);
		level.AddEntity(4, 1, LevelData.EntityType.FIRE);
		level.AddEntity(4, 2, LevelData.EntityType.FIRE);
		level.AddEntity(4, 3, LevelData.EntityType.FIRE);
		level.AddEntity(4, 4, LevelData.EntityType.FIRE);

        dialog.SetLevelData(level);
        StartCoroutine(playTestLevel(dialog.Player));

        dialog.Display(Garvetra.Unity.Localization.Translator.T("GAMEMECHANICS_FIRE"));
    }

    protected override IEnumerator playTestLevel(GameMechanicsPlayer player)
    {
        while (true)
        {
            player.LoadLevel();
            yield return player.WaitForFadeIn();

			yield return player.RollCharacter(MapDirection.RIGHT);

			yield return new WaitForSeconds(2);
			
			// Each direction starts from a fresh load, because the previous roll has moved the
			// character away from the centre.
			player.LoadLevel();
			yield return player.WaitForFadeIn();
			
			yield return player.RollCharacter(MapDirection.LEFT);
			
			yield return new WaitForSeconds(2);
			
			player.LoadLevel();
			yield return player.WaitForFadeIn();
			
			yield return player.RollCharacter(MapDirection.UP);
			
			yield return new WaitForSeconds(2);
			
			player.LoadLevel();
			yield return player.WaitForFadeIn();
			
			yield return player.RollCharacter(MapDirection.DOWN);

			yield return new WaitForSeconds(2);
        }
    }
}
