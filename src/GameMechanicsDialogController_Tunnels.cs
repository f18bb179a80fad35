/*
 * Builds a 5x5 demonstration level with four tunnels, a character at (4,3) and a block at (4,4),
 * and gives it to the dialog. It then starts a looping one-roll script and displays the localized
 * explanation. The nested factory reports 27 from GetLevelNo and creates this controller from the
 * dialog prefab.
 */
using System.Collections;
using Garvetra.Unity;
using Garvetra.Unity.Localization;
using UnityEngine;

public class GameMechanicsDialogController_Tunnels : GameMechanicsDialogControllerBase
{
    public class TunnelsFactory : IFactory
    {
        public int GetLevelNo() => 27;

        public GameMechanicsDialog Create(Transform gameMechanicsDialogPrefab) =>
            Create<GameMechanicsDialogController_Tunnels>(gameMechanicsDialogPrefab);
    }





    void Start()
    {
        LevelData.Level level = new LevelData.Level(5, 5);

        // The tunnels form two mutual pairs. (0,0) and (4,0) name each other, and (3,0) and (0,3)
        // name each other. Each entry has its own exit direction.
        level.AddEntity(0, 0, LevelData.EntityType.TUNNEL).Extras =
            new LevelData.TunnelExtras(new MapPosition(4, 0), MapDirection.RIGHT);
        level.AddEntity(3, 0, LevelData.EntityType.TUNNEL).Extras =
            new LevelData.TunnelExtras(new MapPosition(0, 3), MapDirection.LEFT);
        level.AddEntity(4, 0, LevelData.EntityType.TUNNEL).Extras =
            new LevelData.TunnelExtras(new MapPosition(0, 0), MapDirection.UP);
        level.AddEntity(0, 3, LevelData.EntityType.TUNNEL).Extras =
            new LevelData.TunnelExtras(new MapPosition(3, 0), MapDirection.RIGHT);
        level.AddEntity(4, 3, LevelData.EntityType.CHARACTER);
        level.AddEntity(4, 4, LevelData.EntityType.BLOCK);

        dialog.SetLevelData(level);

        StartCoroutine(playTestLevel(dialog.Player));

        dialog.Display(Translator.T("GAMEMECHANICS_TUNNELS"));
    }





    protected override IEnumerator playTestLevel(GameMechanicsPlayer player)
    {
        while (true)
        {
            player.LoadLevel();
            yield return player.WaitForFadeIn();

            // There is only one roll, to the LEFT from (4,3). The 2-second pause keeps the result
            // visible until the loop reloads the level.
            yield return player.RollCharacter(MapDirection.LEFT);
            yield return new WaitForSeconds(2f);
        }
    }
}
