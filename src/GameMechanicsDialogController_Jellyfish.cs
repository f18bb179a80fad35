/*
 * Serves the dialog for level 19 and loops a demo on a 5x5 level. The level holds a character at
 * (3,1), jellyfish at (0,1) and (2,4), and blocks at (1,0), (0,3) and (3,4). Each pass reloads the
 * level, waits for the fade-in, rolls up, left and down, and then pauses for two seconds.
 */
using UnityEngine;
using System.Collections;

//Game mechanics use for level 19
public class GameMechanicsDialogController_Jellyfish : GameMechanicsDialogControllerBase
{
	public class JellyfishFactory : IFactory
	{
		public int GetLevelNo()
		{
			return 19;
		}

		public GameMechanicsDialog Create(Transform gameMechanicsDialogPrefab)
		{
			return Create<GameMechanicsDialogController_Jellyfish>(gameMechanicsDialogPrefab);
		}
	}

	void Start()
    {
        var level = new LevelData.Level(5, 5);
        level.AddEntity(1, 0, LevelData.EntityType.BLOCK);
        level.AddEntity(0, 1, LevelData.EntityType.JELLYFISH);
        level.AddEntity(3, 1, LevelData.EntityType.CHARACTER);
        level.AddEntity(0, 3, LevelData.EntityType.BLOCK);
        level.AddEntity(2, 4, LevelData.EntityType.JELLYFISH);
        level.AddEntity(3, 4, LevelData.EntityType.BLOCK);

        dialog.SetLevelData(level);
        StartCoroutine(playTestLevel(dialog.Player));

        dialog.Display(Garvetra.Unity.Localization.Translator.T("GAMEMECHANICS_JELLYFISH"));
    }

    protected override IEnumerator playTestLevel(GameMechanicsPlayer player)
    {
        while (true)
        {
            // Reloading resets every entity to its starting cell, so each pass plays the same
            // sequence.
            player.LoadLevel();
            yield return player.WaitForFadeIn();

            yield return player.RollCharacter(MapDirection.UP);

            yield return player.RollCharacter(MapDirection.LEFT);
            yield return player.RollCharacter(MapDirection.DOWN);

            yield return new WaitForSeconds(2);
        }
    }

}
