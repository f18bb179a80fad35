/*
 * Serves the dialog for level 3 and loops a demo on a 5x5 level with a character at (0,2) and a
 * block at (4,2) in the same row. Each pass reloads the level, waits for the fade-in, rolls right
 * and then down, and pauses for two seconds.
 */
using UnityEngine;
using System.Collections;

//Game mechanics use for level 3
public class GameMechanicsDialogController_Edges : GameMechanicsDialogControllerBase
{
	public class EdgesFactory : IFactory
	{
		public int GetLevelNo()
		{
			return 3;
		}

		public GameMechanicsDialog Create(Transform gameMechanicsDialogPrefab)
		{
			return Create<GameMechanicsDialogController_Edges>(gameMechanicsDialogPrefab);
		}
	}

    void Start()
    {
        var level = new LevelData.Level(5, 5);
		level.AddEntity(0, 2, LevelData.EntityType.CHARACTER);
        level.AddEntity(4, 2, LevelData.EntityType.BLOCK);

        dialog.SetLevelData(level);
        StartCoroutine(playTestLevel(dialog.Player));
        dialog.Display(Garvetra.Unity.Localization.Translator.T("GAMEMECHANICS_EDGES"));
    }

    protected override IEnumerator playTestLevel(GameMechanicsPlayer player)
    {
        while (true)
        {
            // Reloading at the top of each pass restores the starting layout after the previous
            // pass's rolls.
            player.LoadLevel();
            yield return player.WaitForFadeIn();

            yield return player.RollCharacter(MapDirection.RIGHT);
			yield return player.RollCharacter(MapDirection.DOWN);

            yield return new WaitForSeconds(2);
        }
    }
}
