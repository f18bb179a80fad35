/*
 * The four minigame scenes ("MiniGame_EndlessCar", "MiniGame_ChubbyDrift",
 * "MiniGame_CollectDiamonds", "MiniGame_EndlessRunner"), each the one root "/MiniGame" that
 * MiniGameBase reads (its game class, "Camera" with "CameraFX", "CameraGUI", "Canvas" with the HUD
 * (MinigameGUI and its win screen prefab) and the countdown), the game's objects and prefabs, blank
 * art; the "MiniGame_TouchScript" resource a standalone run loads; the main menu's minigames dialog
 * prefab and its development scene "MiniGamesDialogTest".
 */
using System.Collections.Generic;
using System.Reflection;
using Garvetra.Unity.Audio;
using Garvetra.Unity.Localization;
using MiniGames;
using TouchScript;
using UnityEngine;
using UnityEngine.UI;
using static Host.Setup.UiKit;

namespace Host.Setup
{
	/// <summary>
	/// Registers builders for four minigame scenes, a test scene for the minigames dialog and a
	/// prefab holding a TouchScript TouchManager, and builds each minigame in code under one root
	/// object named MiniGame. Root&lt;T&gt; creates what every game shares: a main camera with an
	/// FX child camera, a GUI camera, a HUD canvas with point counter, win screen prefab and
	/// countdown, audio units and music. It then returns the game component. Each Build method adds
	/// the player, ground, obstacles, diamonds and tutorial its game class needs, finding the
	/// shared children by the names Root gives them. Player, Trigger, SpritePrefab and Collidable
	/// set the tags MinigamePlayer, MinigameObstacle and MinigameDiamond and the trigger boxes
	/// those objects carry.
	/// </summary>
	public static class MiniGameScenes
	{
		/// <summary>
		/// Only stores delegates; each scene or prefab is built when it is requested.
		/// </summary>
		public static void Register()
		{
			EngineStandIn.RegisterScene("MiniGame_EndlessCar", BuildEndlessCar);
			EngineStandIn.RegisterScene("MiniGame_ChubbyDrift", BuildChubbyDrift);
			EngineStandIn.RegisterScene("MiniGame_CollectDiamonds", BuildCollectDiamonds);
			EngineStandIn.RegisterScene("MiniGame_EndlessRunner", BuildEndlessRunner);
			EngineStandIn.RegisterScene("MiniGamesDialogTest", () =>
			{
				MiniGamesDialogTest test = new GameObject("MiniGamesDialogTest").AddComponent<MiniGamesDialogTest>();
				test.miniGameDialogPrefab = EngineStandIn.BuildAsset(MinigamesDialogPrefab);
			});
			EngineStandIn.RegisterPrefab("MiniGame_TouchScript", () =>
			{
				GameObject go = new GameObject("MiniGame_TouchScript");
				go.AddComponent<TouchManager>();
				return go;
			});
		}

		// ---- the root every minigame shares ----

		/// <summary>"/MiniGame" with its cameras, HUD canvas, win screen and countdown, and the game class T.</summary>
		static T Root<T>(float cameraSize, Vector3 cameraPosition) where T : MiniGameBase
		{
			// The Build methods later find the children "Camera" and "Canvas" with transform.Find,
			// so these names must not change.
			GameObject root = new GameObject("MiniGame");
			T game = root.AddComponent<T>();
			Camera camera = Child(root, "Camera").AddComponent<Camera>();
			camera.orthographic = true;
			// The size is half the view height: EndlessCar passes 10 and sees 20 units;
			// ChubbyDrift and EndlessRunner pass 6 and see 12.
			camera.orthographicSize = cameraSize;
			camera.transform.position = cameraPosition;
			camera.gameObject.AddComponent<AudioListener>();
			// The FX camera is a child of the main camera, so it moves with it.
			Child(camera.gameObject, "CameraFX").AddComponent<Camera>().orthographic = true;
			Child(root, "CameraGUI").AddComponent<Camera>().orthographic = true;

			GameObject canvas = Ui(root, "Canvas");
			canvas.AddComponent<Canvas>();
			MinigameGUI gui = canvas.AddComponent<MinigameGUI>();
			// Starts at "0"; ChubbyDrift also uses this label as its DiamondsText.
			gui.PointCounter = Label(canvas, "PointCounter", "0");
			// The win screen is stored as a template and is not instantiated here.
			gui.WinScreen = EngineStandIn.BuildAsset(MiniWinScreenPrefab);
			// The countdown component sits on its own label object under the canvas.
			CountdownController countdown = Label(canvas, "Countdown").gameObject.AddComponent<CountdownController>();
			countdown.Audio_Countdown1 = new AudioUnit();
			countdown.Audio_Countdown2 = new AudioUnit();

			game.AudioCollectDiamond = new AudioUnit();
			game.AudioEnd = new AudioUnit();
			game.AudioDie = new AudioUnit();
			game.MinigameGUIComponent = gui;
			game.Music = new MusicManagerDJ();
			// Musics is set by name and holds a single clip loaded from Resources at
			// "Music/Minigame".
			SetField(game.Music, "Musics", new[] { Resources.Load<AudioClip>("Music/Minigame") });
			return game;
		}

		static GameObject MiniWinScreenPrefab()
		{
			GameObject go = Ui(null, "MiniWinScreen");
			MiniWinScreen screen = go.AddComponent<MiniWinScreen>();
			screen.Background = Ui(go, "Background").AddComponent<Image>();
			GameObject main = Ui(go, "MainPanel");
			screen.MainPanel = main.GetComponent<RectTransform>();
			screen.DiamondsScore = Label(main, "DiamondsScore");
			screen.DiamondsIcon = Ui(main, "DiamondsIcon").AddComponent<ImageTK2D>();
			// The next and watch-video buttons sit inside MainPanel, and their RectTransforms are
			// stored on the screen.
			screen.NextLevelButton = ButtonTo(main, "NextButton", screen, "_NextLevelButtonPressed").GetComponent<RectTransform>();
			screen.WatchVideoAdButton = ButtonTo(main, "WatchVideoButton", screen, "UI_WatchVideoAdDoubleEarnings").GetComponent<RectTransform>();
			screen.CollisionParticles = EngineStandIn.BuildAsset(() => new GameObject("CollisionParticles"));
			return go;
		}

		/// <summary>The player's body: a Spine skeleton child with the character's animations (death1, death2, ...).</summary>
		static GameObject Player(GameObject root, Vector3 position)
		{
			// Tagged MinigamePlayer at the given position, with a character skeleton added on a
			// "Skeleton" child.
			GameObject player = Child(root, "Player");
			player.tag = "MinigamePlayer";
			player.transform.position = position;
			BoardPrefabs.AddCharacterSkeleton(Child(player, "Skeleton"));
			return player;
		}

		/// <summary>
		/// Sets the tag and adds a trigger BoxCollider2D of the given size, then returns the same
		/// object so callers can chain further components.
		/// </summary>
		static GameObject Trigger(GameObject go, string tag, Vector2 size)
		{
			go.tag = tag;
			BoxCollider2D box = go.AddComponent<BoxCollider2D>();
			box.size = size;
			box.isTrigger = true;
			return go;
		}

		/// <summary>A sprite prefab with a trigger box (a wall, rock or diamond).</summary>
		static GameObject SpritePrefab(string name, string tag, Vector2 size)
		{
			GameObject go = Trigger(new GameObject(name), tag, size);
			go.AddComponent<tk2dSprite>();
			return go;
		}

		// ---- EndlessCar ("triple lane") ----

		static void BuildEndlessCar()
		{
			// The camera sits 6 units above the track's origin and 10 units back from the z 0
			// plane.
			EndlessCar car = Root<EndlessCar>(10f, new Vector3(0f, 6f, -10f));
			GameObject root = car.gameObject;
			GameObject lanes = Child(root, "Lanes");
			// Three lanes at x -2, 0 and 2, since lane i is at -2 + 2i.
			for (int i = 0; i < 3; i++)
				Child(lanes, "Lane" + i).transform.position = new Vector3(-2f + 2f * i, 0f, 0f);

			GameObject player = Player(root, Vector3.zero);
			// Unity reports trigger contacts only if one of the two colliders has a Rigidbody2D;
			// the body is kinematic, so physics does not move it.
			Trigger(player, "MinigamePlayer", new Vector2(1f, 1f)).AddComponent<Rigidbody2D>().isKinematic = true;
			player.AddComponent<EndlessCarMovement>().Audio_LaneChange = new AudioUnit();
			car.playerNode = player;
			root.transform.Find("Camera").gameObject.AddComponent<EndlessCarCameraFollow>().target = player.transform;

			car.groundGeneratorNode = Child(root, "Ground");
			car.groundPrefab = EngineStandIn.BuildAsset(() =>
			{
				// 18.7 long; the 3x10 slot grid runs between the markers.
				GameObject tile = new GameObject("GroundTile");
				// The markers are 4 units apart in x, matching the lanes at x -2 to 2, and 16.2
				// units apart in y.
				Child(tile, "GridBottomLeft").transform.localPosition = new Vector3(-2f, 1f, 0f);
				Child(tile, "GridTopRight").transform.localPosition = new Vector3(2f, 17.2f, 0f);
				return tile;
			});
			// The 1.6 wide wall is narrower than the 2 unit lane spacing, so it blocks a single
			// lane.
			car.obstaclePrefab = EngineStandIn.BuildAsset(() => SpritePrefab("Wall", "MinigameObstacle", new Vector2(1.6f, 0.6f)));
			car.diamondPrefab = EngineStandIn.BuildAsset(() =>
			{
				GameObject diamond = SpritePrefab("Diamond", "MinigameDiamond", new Vector2(0.8f, 0.8f));
				diamond.AddComponent<EndlessCarDiamond>();
				return diamond;
			});
			car.tutorialPrefab = EngineStandIn.BuildAsset(() =>
			{
				GameObject tutorial = Ui(null, "EndlessCarTutorial");
				Label(tutorial, "Hint", "Tap left or right to change lanes");
				return tutorial;
			});

			// The background instantiator follows the main camera's transform and has one left and
			// one right prefab.
			MiniGameBackgroundInstantiator background = Child(root, "Background").AddComponent<MiniGameBackgroundInstantiator>();
			background.cameraTransform = root.transform.Find("Camera");
			background.BackgroundPrefabLeft = EngineStandIn.BuildAsset(() => new GameObject("BackgroundLeft"));
			background.BackgroundPrefabRight = EngineStandIn.BuildAsset(() => new GameObject("BackgroundRight"));
			car.backgroundInstantiator = background;
		}

		// ---- ChubbyDrift ----

		static void BuildChubbyDrift()
		{
			// A camera size of 6 centred 3 units up the track.
			ChubbyDrift drift = Root<ChubbyDrift>(6f, new Vector3(0f, 3f, -10f));
			GameObject root = drift.gameObject;
			GameObject player = Player(root, Vector3.zero);
			Trigger(player, "MinigamePlayer", new Vector2(0.8f, 0.8f)).AddComponent<Rigidbody2D>().isKinematic = true;
			drift.PlayerNode = player;
			// The camera rides with the player up the track.
			root.transform.Find("Camera").gameObject.AddComponent<EndlessCarCameraFollow>().target = player.transform;
			drift.GroundPollerNode = Child(root, "Ground");
			drift.GroundPrefab = EngineStandIn.BuildAsset(() =>
			{
				// 8 long, walled on both sides.
				GameObject tile = new GameObject("GroundTile");
				tile.AddComponent<ChubbyDriftGround>();
				GameObject walls = Child(tile, "Persistent");
				// Each wall is 1 wide and 8 tall, centred at x ±4.5 and y 4, so its inner face is
				// at x ±4 and it covers y 0 to 8, the tile's length.
				Trigger(Child(walls, "WallLeft"), "MinigameObstacle", new Vector2(1f, 8f)).transform.localPosition = new Vector3(-4.5f, 4f, 0f);
				Trigger(Child(walls, "WallRight"), "MinigameObstacle", new Vector2(1f, 8f)).transform.localPosition = new Vector3(4.5f, 4f, 0f);
				return tile;
			});
			// The rock prefab carries a four-sprite collection and a component that picks among
			// those sprites.
			GameObject rock = EngineStandIn.BuildAsset(() =>
			{
				GameObject go = SpritePrefab("Rock", "MinigameObstacle", new Vector2(1f, 1f));
				go.GetComponent<tk2dSprite>().Collection = RockSprites();
				go.AddComponent<ChubbyDriftRandomizeRockSprite>();
				return go;
			});
			GameObject diamond = EngineStandIn.BuildAsset(() => SpritePrefab("Diamond", "MinigameDiamond", new Vector2(0.8f, 0.8f)));
			// Obstacles: rocks (x, y) and diamonds (x, y) laid out on a tile.
			drift.ObstaclesEasyPrefabs = new List<GameObject>
			{
				Obstacle("EasyLeft", rock, diamond, new[] { -3f, 4f }, new[] { 0f, 2f, 0f, 4f, 0f, 6f }),
				Obstacle("EasyRight", rock, diamond, new[] { 3f, 4f }, new[] { 0f, 2f, 0f, 4f, 0f, 6f }),
			};
			// Medium: MediumLeft places rocks at (-3, 2) and (3, 6) and diamonds at (0, 2) and (0,
			// 6); MediumRight mirrors the rocks and has one diamond at (0, 4).
			drift.ObstaclesMediumPrefabs = new List<GameObject>
			{
				Obstacle("MediumLeft", rock, diamond, new[] { -3f, 2f, 3f, 6f }, new[] { 0f, 2f, 0f, 6f }),
				Obstacle("MediumRight", rock, diamond, new[] { 3f, 2f, -3f, 6f }, new[] { 0f, 4f }),
			};
			// Hard: HardMiddle has three rocks, at (0, 4), (-3, 2) and (3, 6), with diamonds
			// between them at (-1.5, 2) and (1.5, 6).
			drift.ObstaclesHardPrefabs = new List<GameObject>
			{
				Obstacle("HardMiddle", rock, diamond, new[] { 0f, 4f, -3f, 2f, 3f, 6f }, new[] { -1.5f, 2f, 1.5f, 6f }),
				Obstacle("HardSides", rock, diamond, new[] { -1.5f, 2f, 1.5f, 6f }, new[] { 0f, 4f }),
			};
			drift.TutorialPrefab = EngineStandIn.BuildAsset(() =>
			{
				GameObject tutorial = Ui(null, "ChubbyDriftTutorial");
				Label(tutorial, "Hint", "Tap to turn");
				return tutorial;
			});
			GameObject canvas = root.transform.Find("Canvas").gameObject;
			drift.TutorialTapAlertNode = Label(canvas, "TapAlert", "Tap!").gameObject;
			// The tap alert starts hidden.
			drift.TutorialTapAlertNode.SetActive(false);
			// Shares the HUD's PointCounter label instead of creating a second counter.
			drift.DiamondsText = canvas.GetComponent<MinigameGUI>().PointCounter;
		}

		/// <summary>An obstacle prefab: spawn points (ChubbyDriftSpawnPrefab) of rocks and of diamonds.</summary>
		static GameObject Obstacle(string name, GameObject rock, GameObject diamond, float[] rocks, float[] diamonds)
		{
			// Both arrays are flat x, y pairs and must have even length, because element i + 1 is
			// read. For example, {-3, 4} yields one RockSpawn at (-3, 4).
			return EngineStandIn.BuildAsset(() =>
			{
				GameObject go = new GameObject(name);
				for (int i = 0; i < rocks.Length; i += 2)
					Spawn(go, "RockSpawn", rock, ChubbyDriftSpawnPrefab.MeshType.box, rocks[i], rocks[i + 1]);
				for (int i = 0; i < diamonds.Length; i += 2)
					Spawn(go, "DiamondSpawn", diamond, ChubbyDriftSpawnPrefab.MeshType.sphere, diamonds[i], diamonds[i + 1]);
				return go;
			});
		}

		static void Spawn(GameObject parent, string name, GameObject prefab, ChubbyDriftSpawnPrefab.MeshType type, float x, float y)
		{
			// The spawn point is placed in the obstacle's local space and stores the prefab and
			// mesh type it will spawn.
			GameObject point = Child(parent, name);
			point.transform.localPosition = new Vector3(x, y, 0f);
			ChubbyDriftSpawnPrefab spawn = point.AddComponent<ChubbyDriftSpawnPrefab>();
			spawn.Prefab = prefab;
			spawn.type = type;
		}

		static tk2dSpriteCollectionData RockSprites()
		{
			tk2dSpriteCollectionData collection = new GameObject("MinigameSprites").AddComponent<tk2dSpriteCollectionData>();
			collection.spriteDefinitions = new tk2dSpriteDefinition[4];
			for (int i = 0; i < 4; i++)
				collection.spriteDefinitions[i] = new tk2dSpriteDefinition { name = "Rock_Minigame_0" + (i + 1) };
			return collection;
		}

		// ---- CollectDiamonds ----

		static void BuildCollectDiamonds()
		{
			// The camera is centred on the origin with size 5; the game adds DiamondCount and
			// TimeLeft labels to the shared canvas.
			CollectDiamonds game = Root<CollectDiamonds>(5f, new Vector3(0f, 0f, -10f));
			GameObject canvas = game.transform.Find("Canvas").gameObject;
			game.diamondCountText = Label(canvas, "DiamondCount", "0");
			game.timeLeftText = Label(canvas, "TimeLeft");
			game.diamondPrefab = EngineStandIn.BuildAsset(() =>
			{
				// The diamond prefab gets a tag and a sprite but no collider here.
				GameObject diamond = new GameObject("Diamond");
				diamond.tag = "MinigameDiamond";
				diamond.AddComponent<tk2dSprite>();
				return diamond;
			});
		}

		// ---- EndlessRunner ----

		static void BuildEndlessRunner()
		{
			// The camera is centred at x 10, the middle of the first ground segment.
			EndlessRunnerGameController game = Root<EndlessRunnerGameController>(6f, new Vector3(10f, 4f, -10f));
			GameObject root = game.gameObject;
			game.InitialSpeed = 0.15f;
			game.GroundLevel = 0f;
			game.GapWidth = 3f;
			game.JumpForce = 400f;
			game.MaxJumpLength = 0.2f;
			game.JumpPrefireTime = 0.15f;
			game.RightEdge = 20f;

			// A 1 unit box centred at y 0.5 rests on the ground top at y 0. The box is not a
			// trigger, so with gravity scale 2 the player lands on the ground colliders.
			GameObject player = Player(root, new Vector3(4f, 0.5f, 0f));
			player.AddComponent<BoxCollider2D>().size = new Vector2(1f, 1f);
			player.AddComponent<Rigidbody2D>().gravityScale = 2f;
			game.Player = player;

			// Segments 20 wide centred at x 10 and x 30 span x 0 to 20 and 20 to 40, meeting at x
			// 20, the RightEdge value.
			game.GroundOne = Ground(root, "GroundOne", 10f);
			game.GroundTwo = Ground(root, "GroundTwo", 30f);

			// Both obstacles start at x -10, left of the ground; ObstacleTwo sits higher, at y
			// 4.25.
			game.Obstacle = Collidable(Child(root, "Obstacle"), "MinigameObstacle", -10f, 1f);
			game.ObstacleTwo = Collidable(Child(root, "ObstacleTwo"), "MinigameObstacle", -10f, 4.25f);
			game.ObstacleAnim = Child(root, "ObstacleAnim");
			game.ObstacleAnim.transform.position = new Vector3(-10f, 0f, 0f);
			// The animated obstacle's collidable is its Body child, placed at world (-10, 1).
			Collidable(Child(game.ObstacleAnim, "Body"), "MinigameObstacle", -10f, 1f);

			// Two low diamonds on the run's line and one above to jump for.
			game.DiamondSet = Child(root, "DiamondSet");
			// The diamonds are placed in world space after parenting, so their offsets from the
			// set are (-1.5, 0), (0, 2) and (1.5, 0).
			game.DiamondSet.transform.position = new Vector3(14f, 0.5f, 0f);
			game.diamondL = Collidable(Child(game.DiamondSet, "DiamondL"), "MinigameDiamond", 12.5f, 0.5f);
			game.diamondT = Collidable(Child(game.DiamondSet, "DiamondT"), "MinigameDiamond", 14f, 2.5f);
			game.diamondR = Collidable(Child(game.DiamondSet, "DiamondR"), "MinigameDiamond", 15.5f, 0.5f);

			game.cloudNear = Child(root, "CloudNear");
			game.cloudNear.transform.position = new Vector3(40f, 8f, 0f);
			game.cloudFar = Child(root, "CloudFar");
			game.cloudFar.transform.position = new Vector3(30f, 9f, 0f);
			game.particles = Child(root, "Particles");
			// The particle object is given a 0.5 second duration and starts inactive.
			game.particles.AddComponent<ParticleSystem>().duration = 0.5f;
			game.particles.SetActive(false);
		}

		/// <summary>A ground segment 20 wide whose top is at y 0: a solid box and a mesh.</summary>
		static GameObject Ground(GameObject root, string name, float x)
		{
			GameObject ground = Child(root, name);
			// Centred at y -0.5 with a 1 tall box, so the box spans x - 10 to x + 10 horizontally.
			ground.transform.position = new Vector3(x, -0.5f, 0f);
			Child(ground, "Collider").AddComponent<BoxCollider2D>().size = new Vector2(20f, 1f);
			Child(ground, "Mesh").AddComponent<MeshRenderer>().sharedMaterial = new Material(Shader.Find("tk2d/BlendVertexColor"));
			return ground;
		}

		static GameObject Collidable(GameObject go, string tag, float x, float y)
		{
			// Sets the world position, then adds a 1 by 1 trigger with a CollidableController.
			go.transform.position = new Vector3(x, y, 0f);
			Trigger(go, tag, new Vector2(1f, 1f)).AddComponent<CollidableController>();
			return go;
		}

		// ---- the minigames dialog ----

		/// <summary>The main menu's MinigamesDialogPrefab: energy label, the two games' buttons (cost 1 each), icons.</summary>
		public static GameObject MinigamesDialogPrefab()
		{
			GameObject go = Ui(null, "MinigamesDialog");
			// The dialog has its own Canvas and a CanvasGroup.
			Canvas canvas = go.AddComponent<Canvas>();
			go.AddComponent<CanvasGroup>();
			MinigamesDialog dialog = go.AddComponent<MinigamesDialog>();
			// Its own UI camera until the menu sets its camera (SetCamera).
			dialog.CameraUI = Child(go, "Camera").AddComponent<Camera>();
			dialog.CameraUI.orthographic = true;
			canvas.worldCamera = dialog.CameraUI;
			SetField(dialog, "energyCount", Label(go, "Energy"));
			dialog.energyIcon = Ui(go, "EnergyIcon").GetComponent<RectTransform>();
			// Each play button passes the string "1" to its handler.
			Button car = ButtonTo(go, "PlayEndlessCarButton", dialog, "_button_playEndlessCarPressed", "1");
			// The label text is a localization key, and the added LocalizedText component is what
			// translates it.
			Label(car.gameObject, "Text", "MINIGAMES_DIALOG_PLAY_TRIPPLE_LANE").gameObject.AddComponent<LocalizedText>();
			dialog.endlessIcon = car.GetComponent<RectTransform>();
			Button drift = ButtonTo(go, "PlayChubbyDriftButton", dialog, "_button_playChubbyDriftPressed", "1");
			Label(drift.gameObject, "Text", "MINIGAMES_DIALOG_PLAY_CHUBBY_DRIFT").gameObject.AddComponent<LocalizedText>();
			dialog.driftIcon = drift.GetComponent<RectTransform>();
			ButtonTo(go, "CloseButton", dialog, "UI_quit");
			dialog.EnergyIconPrefab = EngineStandIn.BuildAsset(() => new GameObject("EnergyIcon"));
			dialog.EnergyUsedPrefab = EngineStandIn.BuildAsset(() => new GameObject("EnergyUsed"));
			// Reuses the no-energy dialog factory that GameScene provides.
			dialog.NoEnergyDialogPrefab = EngineStandIn.BuildAsset(GameScene.NoEnergyDialogPrefab);
			return go;
		}
	}
}
