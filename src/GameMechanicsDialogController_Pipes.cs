/*
 * Builds a 5x5 demonstration level of direction-carrying pipes, a character at (4,4) and a target
 * at (2,2), and gives it to the dialog. It then starts a looping script that makes one roll, and
 * displays the localized explanation. The nested factory reports 13 from GetLevelNo and creates
 * this controller from the dialog prefab. Start fills the level before the coroutine is started,
 * because the script reloads the player's level at the top of every pass.
 */
using System.Collections;
using Garvetra.Unity;
using Garvetra.Unity.Localization;
using UnityEngine;

public class GameMechanicsDialogController_Pipes : GameMechanicsDialogControllerBase
{
    public class PipesFactory : IFactory
    {
        public int GetLevelNo() => 13;

        public GameMechanicsDialog Create(Transform gameMechanicsDialogPrefab) =>
            Create<GameMechanicsDialogController_Pipes>(gameMechanicsDialogPrefab);
    }





    void Start()
    {
        LevelData.Level level = new LevelData.Level(5, 5);

        // Each PIPE entity is given its own PipeExtras holding a MapDirection, so every pipe
        // carries a direction of its own.
        level.AddEntity(0, 4, LevelData.EntityType.PIPE).Extras = new LevelData.PipeExtras(MapDirection.RIGHT);
        level.AddEntity(4, 4, LevelData.EntityType.CHARACTER);
        level.AddEntity(1, 3, LevelData.EntityType.PIPE).Extras = new LevelData.PipeExtras(MapDirection.RIGHT);
        level.AddEntity(4, 3, LevelData.EntityType.PIPE).Extras = new LevelData.PipeExtras(MapDirection.DOWN);
        level.AddEntity(2, 2, LevelData.EntityType.TARGET);
        level.AddEntity(3, 2, LevelData.EntityType.PIPE).Extras = new LevelData.PipeExtras(MapDirection.DOWN);
        level.AddEntity(1, 1, LevelData.EntityType.PIPE).Extras = new LevelData.PipeExtras(MapDirection.UP);
        level.AddEntity(3, 1, LevelData.EntityType.PIPE).Extras = new LevelData.PipeExtras(MapDirection.LEFT);
        level.AddEntity(0, 0, LevelData.EntityType.PIPE).Extras = new LevelData.PipeExtras(MapDirection.UP);
        level.AddEntity(4, 0, LevelData.EntityType.PIPE).Extras = new LevelData.PipeExtras(MapDirection.LEFT);

        dialog.SetLevelData(level);

        StartCoroutine(playTestLevel(dialog.Player));

        dialog.Display(Translator.T("GAMEMECHANICS_PIPES"));
    }





    protected override IEnumerator playTestLevel(GameMechanicsPlayer player)
    {
        while (true)
        {
            player.LoadLevel();
            yield return player.WaitForFadeIn();

            // The script makes a single leftward roll from (4,4) and then pauses for 2 seconds.
            // After that the loop reloads the level, which resets it for the next pass.
            yield return player.RollCharacter(MapDirection.LEFT);
            yield return new WaitForSeconds(2f);
        }
    }
}
