/*
 * Builds a 5x5 demonstration level with six linked teleporters and a character at (1,4), and gives
 * it to the dialog. It then starts a looping three-roll script and displays the localized
 * explanation. The nested factory reports 29 from GetLevelNo and creates this controller from the
 * dialog prefab. Each pass reloads the level first, so every replay starts from the same layout.
 */
using System.Collections;
using Garvetra.Unity;
using Garvetra.Unity.Localization;
using UnityEngine;

public class GameMechanicsDialogController_Teleport : GameMechanicsDialogControllerBase
{
    public class TeleportFactory : IFactory
    {
        public int GetLevelNo() => 29;

        public GameMechanicsDialog Create(Transform gameMechanicsDialogPrefab) =>
            Create<GameMechanicsDialogController_Teleport>(gameMechanicsDialogPrefab);
    }





    void Start()
    {
        LevelData.Level level = new LevelData.Level(5, 5);

        // The links come in three mutual pairs: (1,0) and (0,2) name each other, (3,0) and (2,3)
        // name each other, and (2,1) and (4,2) name each other.
        level.AddEntity(1, 0, LevelData.EntityType.TELEPORTER).Extras =
            new LevelData.TeleporterExtras(new MapPosition(0, 2));
        level.AddEntity(3, 0, LevelData.EntityType.TELEPORTER).Extras =
            new LevelData.TeleporterExtras(new MapPosition(2, 3));
        level.AddEntity(2, 1, LevelData.EntityType.TELEPORTER).Extras =
            new LevelData.TeleporterExtras(new MapPosition(4, 2));
        level.AddEntity(0, 2, LevelData.EntityType.TELEPORTER).Extras =
            new LevelData.TeleporterExtras(new MapPosition(1, 0));
        level.AddEntity(4, 2, LevelData.EntityType.TELEPORTER).Extras =
            new LevelData.TeleporterExtras(new MapPosition(2, 1));
        level.AddEntity(2, 3, LevelData.EntityType.TELEPORTER).Extras =
            new LevelData.TeleporterExtras(new MapPosition(3, 0));
        level.AddEntity(1, 4, LevelData.EntityType.CHARACTER);

        dialog.SetLevelData(level);

        StartCoroutine(playTestLevel(dialog.Player));

        dialog.Display(Translator.T("GAMEMECHANICS_TELEPORT"));
    }





    protected override IEnumerator playTestLevel(GameMechanicsPlayer player)
    {
        while (true)
        {
            player.LoadLevel();
            yield return player.WaitForFadeIn();

            // The rolls go down, then right, then up. Each RollCharacter step returns only when
            // the character is ready to roll again or the round is won or lost, and the fixed
            // pauses come after that.
            yield return player.RollCharacter(MapDirection.DOWN);
            yield return new WaitForSeconds(1f);

            yield return player.RollCharacter(MapDirection.RIGHT);
            yield return new WaitForSeconds(1f);

            yield return player.RollCharacter(MapDirection.UP);
            yield return new WaitForSeconds(2f);
        }
    }
}
