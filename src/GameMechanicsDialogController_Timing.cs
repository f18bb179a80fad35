/*
 * Builds a 5x5 demonstration level with a character at (2,4), a barrel at (3,4), a target at (4,2)
 * and two tunnels linked to each other. It starts a looping roll script and displays the localized
 * explanation. The nested factory reports 34 from GetLevelNo and creates this controller from the
 * dialog prefab.
 */
using System.Collections;
using Garvetra.Unity;
using Garvetra.Unity.Localization;
using UnityEngine;

public class GameMechanicsDialogController_Timing : GameMechanicsDialogControllerBase
{
    public class TimingFactory : IFactory
    {
        public int GetLevelNo() => 34;

        public GameMechanicsDialog Create(Transform gameMechanicsDialogPrefab) =>
            Create<GameMechanicsDialogController_Timing>(gameMechanicsDialogPrefab);
    }





    void Start()
    {
        LevelData.Level level = new LevelData.Level(5, 5);

        // The tunnel at (0,1) points to (4,4) with RIGHT, and the tunnel at (4,4) points back to
        // (0,1) with LEFT, so the two form one linked pair.
        level.AddEntity(0, 1, LevelData.EntityType.TUNNEL).Extras =
            new LevelData.TunnelExtras(new MapPosition(4, 4), MapDirection.RIGHT);
        level.AddEntity(4, 2, LevelData.EntityType.TARGET);
        level.AddEntity(2, 4, LevelData.EntityType.CHARACTER);
        level.AddEntity(3, 4, LevelData.EntityType.BARREL).Extras = new LevelData.BarrelExtras(false);
        level.AddEntity(4, 4, LevelData.EntityType.TUNNEL).Extras =
            new LevelData.TunnelExtras(new MapPosition(0, 1), MapDirection.LEFT);

        dialog.SetLevelData(level);

        StartCoroutine(playTestLevel(dialog.Player));

        dialog.Display(Translator.T("GAMEMECHANICS_TIMING"));
    }





    protected override IEnumerator playTestLevel(GameMechanicsPlayer player)
    {
        while (true)
        {
            player.LoadLevel();
            yield return player.WaitForFadeIn();

            yield return player.RollCharacter(MapDirection.RIGHT);
            yield return new WaitForSeconds(1);
            // The DOWN roll and the following RIGHT roll run with no pause between them, unlike
            // the one-second wait after the first roll.
            yield return player.RollCharacter(MapDirection.DOWN);
            yield return player.RollCharacter(MapDirection.RIGHT);
            yield return new WaitForSeconds(2);
        }
    }
}
