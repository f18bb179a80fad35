/*
 * Chooses and builds the demo dialog for a level. On first use, reflection finds every concrete
 * type in the loaded assemblies that implements IFactory and creates one instance of each. The
 * dialog then comes from the first factory whose level number matches the level name. Each
 * subclass supplies a factory, a Start that builds a small level and shows the dialog, and a
 * looping playTestLevel coroutine.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using System.Linq;
using System.Reflection;

//Base class for game mechanics dialogs
public abstract class GameMechanicsDialogControllerBase : MonoBehaviour
{
	protected interface IFactory
	{
		int GetLevelNo();
		GameMechanicsDialog Create(Transform gameMechanicsDialogPrefab);
	}

    protected GameMechanicsDialog dialog;
    /// <summary>
    /// Filled lazily on the first CreateGameMechanicsDialog call and kept for as long as the app
    /// runs.
    /// </summary>
    private static List<IFactory> factories;
    protected abstract IEnumerator playTestLevel(GameMechanicsPlayer player);

	//create dialog and prepare player
    protected static GameMechanicsDialog Create<T>(Transform gameMechanicsDialogPrefab)
        where T : GameMechanicsDialogControllerBase
    {
        //Instantiate
		GameObject go = Instantiate(gameMechanicsDialogPrefab.gameObject);
        // The controller is added to the clone's root and given its child dialog here, before its
        // Start runs and reads dialog.
        T controller = go.AddComponent<T>();
        controller.dialog = go.GetComponentInChildren<GameMechanicsDialog>();

        return controller.dialog;
    }

    public static GameMechanicsDialog CreateGameMechanicsDialog(Transform gameMechanicsDialogPrefab, string levelName)
    {
		if (factories == null)
		{
			factories = new List<IFactory>(20);
			var types =
				from assembly in AppDomain.CurrentDomain.GetAssemblies()
				from type in assembly.GetTypes()
				where typeof(IFactory).IsAssignableFrom(type)
				select type;

			foreach (var type in types)
			{
				if(type.IsAbstract)
					continue;

				// Activator.CreateInstance needs a public parameterless constructor, which the
				// nested factories shown here get implicitly.
				factories.Add((IFactory)Activator.CreateInstance(type));
			}
		}

		for (int i = 0; i < factories.Count; i++)
		{
			var factory = factories[i];
			// Matching compares the number as text, so levelName "9" selects the barrels factory
			// but "09" matches nothing and null is returned. If two factories share a number, the
			// first one found wins.
			if (factory.GetLevelNo().ToString() == levelName)
			{
				return factory.Create(gameMechanicsDialogPrefab);
			}
		}

		return null;
    }
}

//For Barrels level
public class GameMechanicsDialogController_Barrels : GameMechanicsDialogControllerBase
{
	public class BarrelsFactory : IFactory
	{
		public int GetLevelNo()
		{
			return 9;
		}

		public GameMechanicsDialog Create(Transform gameMechanicsDialogPrefab)
		{
			return Create<GameMechanicsDialogController_Barrels>(gameMechanicsDialogPrefab);
		}
	}

	void Start()
    {
		var level = new LevelData.Level(5, 5);
		level.AddEntity(0, 3, LevelData.EntityType.CHARACTER);
		level.AddEntity(1, 3, LevelData.EntityType.BARREL).Extras = new LevelData.BarrelExtras(false);
		level.AddEntity(4, 3, LevelData.EntityType.BLOCK);
		level.AddEntity(0, 2, LevelData.EntityType.BARREL).Extras = new LevelData.BarrelExtras(true);

        dialog.SetLevelData(level);
        StartCoroutine(playTestLevel(dialog.Player));

        dialog.Display(Garvetra.Unity.Localization.Translator.T("GAMEMECHANICS_BARRELS"));
    }

    //  Creating animation loop
    protected override IEnumerator playTestLevel(GameMechanicsPlayer player)
    {
        while (true)
        {
            player.LoadLevel();
            yield return player.WaitForFadeIn();

            yield return player.RollCharacter(MapDirection.DOWN);

            yield return player.RollCharacter(MapDirection.RIGHT);
            yield return new WaitForSeconds(2);
        }
    }
}
