/*
 * Replays stored move solutions level after level. Start sorts the solution resources by their
 * numeric names. PlayNextLevel then loads the matching map, builds a movement queue for the
 * character the instantiator reported, plays the commands back and starts a timeout. A win, a
 * death or a timeout each calls PlayNextLevel again, and after the last level it wraps to the
 * first, so the cycle keeps going.
 */
using System.Collections.Generic;
using System.Linq;
using Garvetra.Unity;
using LevelData;
using UnityEngine;

namespace InGameLevelEditor
{
	public class SceneTestingController : GarvetraBehaviour
	{
		[System.NonSerialized]
		public IGridTool gridTool;

		private List<CharacterMovementQueue.Command> recordedCommands = new List<CharacterMovementQueue.Command>(10);

		private LevelManager levelObjectManager;

		public CameraAlignWithMap CameraMapAlign;
		
		private EntityTypes.Character character;

		public Transform LevelRootObject;

		private GameObject instantiatedMapGameObject;

		private CharacterMovementQueue movementQueue;
		 
		private List<string> solutionNames;

		/// <summary>
		/// The inspector value is one-based, and Start subtracts one to turn it into an index into
		/// solutionNames.
		/// </summary>
		[Range(1, 40)]
		[SerializeField]
		private int startLevel;

		private int currentLevel;

		private float gamePlayTime;

		private Coroutine skipToNextLevelCoroutine;

		private void Awake()
		{
			GameInitialize.Initialize();
		}

		// Use this for initialization
		private void Start()
		{
			currentLevel = startLevel - 1;

			var instantiator = new LevelInstantiator(LevelRootObject);
			levelObjectManager = new LevelManager(instantiator);

			instantiator.OnCreatedEntity += instantiator_OnCreatedEntity;
			instantiator.OnNewMap += instantiator_OnNewMap;

			solutionNames = new List<string>();

			var solutions = new List<Object>(Resources.LoadAll("mapSolutions/"));
            // The comparer puts larger numbers first, and Reverse turns that into ascending order,
            // so names 10, 2 and 3 play as 2, 3, 10 rather than in string order. Every resource
            // name must parse as an integer.
            solutions.Sort((map1, map2) => System.Int32.Parse(map1.name) <= System.Int32.Parse(map2.name) ? 1 : -1);
            solutions.Reverse();
            foreach(Object o in solutions)
			{
				solutionNames.Add(o.name);
			}

			PlayNextLevel();
		}

		// Update is called once per frame
		private void Update()
		{
			gamePlayTime += Time.deltaTime;

			levelObjectManager.Update(Time.deltaTime, true);
		}

		private void LateUpdate()
		{
			if(movementQueue != null)
			{
				movementQueue.Process(gamePlayTime);
			}
		}

		private void instantiator_OnNewMap(int mapSizeX, int mapSizeY)
		{
			Debug.LogFormat("New map {0}x{1}", mapSizeX, mapSizeY);

			// Destroy waits until the end of the frame, so the old children stay until then, while
			// the previous map object is removed at once before the new one is created.
			for(int i = 0; i < LevelRootObject.childCount; i++)
			{
				GameObject.Destroy(LevelRootObject.GetChild(i).gameObject);
			}
			if(instantiatedMapGameObject != null)
			{
				GameObject.DestroyImmediate(instantiatedMapGameObject);
				instantiatedMapGameObject = null;
			}

			LevelManager.CreateMapObject(mapSizeX, mapSizeY, out instantiatedMapGameObject);
			RunNextFrame(() => LevelManager.OptimizeMapObject(instantiatedMapGameObject));
			CameraMapAlign.MapSpriteTransform = instantiatedMapGameObject.transform;

			// The instantiator is given this new grid tool, so it works on the new map's grid and
			// not the old one.
			gridTool = new GridTool(instantiatedMapGameObject);

			(levelObjectManager.Instantiator as LevelInstantiator).GridTool = gridTool;
		}

		private void instantiator_OnCreatedEntity(Entity entity, LevelData.Entity entityData, GameObject gameObject)
		{
			if(entity is EntityTypes.Character)
			{
				character = entity as EntityTypes.Character;

				character.OnWin += character_OnWin;
				character.OnDie += character_OnDie;
			}
		}

		private void character_OnDie(AttackType attackType)
		{
			// PlayNextLevel has already advanced currentLevel, so currentLevel - 1 names the level
			// that failed.
			Debug.LogErrorFormat("Level {0} using solution failed to resolve correctly!", solutionNames[currentLevel - 1]);

			PlayNextLevel();
		}

		private void character_OnWin()
		{
			PlayNextLevel();
		}

		public string GetLevelSolutionJSON()
		{
			return CommandSerializerToJSON.SaveToJSON(recordedCommands);
		}

		public void LoadSolution(string solutionJSON)
		{
			recordedCommands = CommandProcessor.Process(CommandSerializerToJSON.LoadFromJSON(solutionJSON));
		}

		private void PlayNextLevel()
		{
			if(currentLevel >= solutionNames.Count)
			{
				currentLevel = 0;
			}

			Debug.Log(solutionNames[currentLevel]);

			var mapFile = Resources.Load<TextAsset>("maps/" + solutionNames[currentLevel]);
			var level = LevelLoaderJSON.Load(mapFile.text);
			levelObjectManager.Load(level);

			// LateUpdate drives the queue with gamePlayTime, so resetting the clock here times
			// playback from the start of this level.
			gamePlayTime = 0f;

			movementQueue = new CharacterMovementQueue(0f, new CharacterMovementAdapter(character));
			movementQueue.OnCommandExecute = () =>
			{
			};

			movementQueue.OnCommandQueued = (CharacterMovementQueue.Command v) =>  
			{
			};

			var solutionFile = Resources.Load<TextAsset>("mapSolutions/" + solutionNames[currentLevel]);
			var commands = CommandProcessor.Process(CommandSerializerToJSON.LoadFromJSON(solutionFile.text));

			movementQueue.Playback(commands);

			// This is incremented only after playback is set up, and the failure and timeout
			// messages rely on it pointing one past the level being played.
			currentLevel++;

			// Stopping the earlier timer keeps only one timeout pending, so a finished level's
			// timer cannot skip a later level.
			if(skipToNextLevelCoroutine != null)
			{
				StopCoroutine(skipToNextLevelCoroutine);
			}

			skipToNextLevelCoroutine = RunAfter(100f, () =>
			{
				Debug.LogErrorFormat("Level {0} couldn't be completed within 100 secs.", solutionNames[currentLevel - 1]);
				PlayNextLevel();
			});
		}
	}
}
