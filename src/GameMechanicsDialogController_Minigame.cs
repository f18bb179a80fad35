/*
 * Builds a 5x5 demonstration level with one MINIGAME_STARTER entity at (2,2), gives it to the
 * dialog, starts the playback coroutine and then displays the localized text. The nested factory
 * reports 5 from GetLevelNo and creates this controller from the dialog prefab.
 */
using System.Collections;
using Garvetra.Unity;
using Garvetra.Unity.Localization;
using UnityEngine;

public class GameMechanicsDialogController_Minigame : GameMechanicsDialogControllerBase
{
    public class MinigameFactory : IFactory
    {
        public int GetLevelNo() => 5;

        public GameMechanicsDialog Create(Transform gameMechanicsDialogPrefab) =>
            Create<GameMechanicsDialogController_Minigame>(gameMechanicsDialogPrefab);
    }





    void Start()
    {
        LevelData.Level level = new LevelData.Level(5, 5);

        level.AddEntity(2, 2, LevelData.EntityType.MINIGAME_STARTER);

        dialog.SetLevelData(level);

        StartCoroutine(playTestLevel(dialog.Player));

        dialog.Display(Translator.T("GAMEMECHANICS_MINIGAME"));
    }





    protected override IEnumerator playTestLevel(GameMechanicsPlayer player)
    {
        while (true)
        {
            player.LoadLevel();
            yield return player.WaitForFadeIn();

            // No roll is scripted for this level, so waiting float.MaxValue seconds keeps the
            // loaded level on screen, and the outer loop in practice never runs a second time.
            yield return new WaitForSeconds(float.MaxValue);
        }
    }
}
