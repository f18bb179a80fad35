/*
 * The Game scene ("Game": cameras, the level root, the HUD canvas with its normal and tablet
 * layouts, the swipe hint and the GameController with its sound manager) and the prefabs its
 * controller instantiates (win, lose, pause, solution, tutorial and no-energy dialogs, icons), in
 * their plainest working form: the components and named children the code looks up, buttons
 * calling their handlers, blank art. Also the development scenes of this part: the win/lose
 * screen dummies ("winScreenTest", "loseScreenTest"), "PauseMenuMainControllerDummy",
 * "GameMechanicsDialogTest" and the animation benches ("animationTestScene",
 * "movementWithAnimationTestScene").
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using Garvetra.Unity.Audio;
using TouchScript.Gestures;
using UnityEngine;
using UnityEngine.UI;
using static Host.Setup.UiKit;

namespace Host.Setup
{
	/// <summary>
	/// Scene builders are registered by name in Register, while prefab builders are passed to
	/// BuildAsset wherever a scene or another prefab needs the object.
	/// </summary>
	public static class GameScene
	{
		public static void Register()
		{
			EngineStandIn.RegisterScene("Game", BuildGame);
			// The win and lose test scenes share BuildScreenDummy and differ only in the WinOrLose
			// value they pass.
			EngineStandIn.RegisterScene("winScreenTest", () => BuildScreenDummy(GameControllerDummy.WinOrLose.win));
			EngineStandIn.RegisterScene("loseScreenTest", () => BuildScreenDummy(GameControllerDummy.WinOrLose.lose));
			EngineStandIn.RegisterScene("PauseMenuMainControllerDummy", () =>
			{
				Camera ui = NewCamera("Main Camera");
				PauseMenuMainControllerDummy dummy = new GameObject("PauseMenuMainControllerDummy").AddComponent<PauseMenuMainControllerDummy>();
				dummy.PauseMenuPrefab = EngineStandIn.BuildAsset(PauseMenuPrefab);
			});
			EngineStandIn.RegisterScene("GameMechanicsDialogTest", () =>
			{
				GameMechanicsDialogTest test = new GameObject("GameMechanicsDialogTest").AddComponent<GameMechanicsDialogTest>();
				test.CameraUI = NewCamera("Main Camera");
				// DialogPrefab is given the built asset's transform rather than its GameObject;
				// BuildGame does the same for GameMechanicsDialogPrefab.
				test.DialogPrefab = EngineStandIn.BuildAsset(GameMechanicsDialogPrefab).transform;
			});
			EngineStandIn.RegisterScene("animationTestScene", BuildAnimationBench);
			EngineStandIn.RegisterScene("movementWithAnimationTestScene", BuildMovementBench);
		}

		// ---- the Game scene ----

		static void BuildGame()
		{
			// The tagged main camera carries the audio listener and the map alignment and fit
			// components; cameraUI is then handed to the fit component, the canvas and the
			// controller, and cameraFX only to the controller.
			Camera main = NewCamera("Main Camera");
			main.gameObject.tag = "MainCamera";
			main.gameObject.AddComponent<AudioListener>();
			CameraAlignWithMap align = main.gameObject.AddComponent<CameraAlignWithMap>();
			CameraViewFitUI fit = main.gameObject.AddComponent<CameraViewFitUI>();
			Camera cameraUI = NewCamera("Camera UI");
			Camera cameraFX = NewCamera("Camera FX");
			fit.CameraUI = cameraUI;

			GameObject controllerObject = new GameObject("GameController");
			controllerObject.AddComponent<FlickGesture>();
			// The sound manager gets its own object, made with Child from the controller object,
			// and fresh data from SoundData.
			GameObject sounds = Child(controllerObject, "GameSoundManager");
			sounds.AddComponent<GameSoundManager>().SoundData = SoundData();
			// GameController is added only after the gesture and the sound object exist; its
			// fields are then filled from objects made in this method.
			GameController controller = controllerObject.AddComponent<GameController>();
			controller.LevelRootObject = new GameObject("LevelRoot").transform;
			controller.CameraMapAlign = align;
			controller.CameraUI = cameraUI;
			controller.CameraFX = cameraFX;
			controller.MusicDJ = DJ("Music/Game");

			GameObject canvas = Ui(null, "GameCanvas");
			canvas.AddComponent<Canvas>().worldCamera = cameraUI;
			GameCanvasController canvasController = canvas.AddComponent<GameCanvasController>();
			// Both layouts are built by Hud with their buttons wired to the same controller, so
			// either layout drives the one GameController.
			canvasController.Canvas_Normal = Hud(canvas, "Canvas_Normal", controller);
			canvasController.Canvas_iPad = Hud(canvas, "Canvas_iPad", controller);
			canvasController.CameraFitUI = fit;
			// Controller and canvas controller point at each other: the controller holds the
			// canvas controller, which holds both HUD layouts and the fit component.
			controller.CanvasController = canvasController;
			controller.PanelController = canvas.AddComponent<GamePanelController>();

			SwipeTutorialController swipe = new GameObject("SwipeTutorial").AddComponent<SwipeTutorialController>();
			// The swipe hint prefab is only an object with an Animator, built as an asset and
			// handed to the tutorial controller, which the game controller then references.
			swipe.swipeAnimatorPrefab = EngineStandIn.BuildAsset(() =>
			{
				GameObject hint = new GameObject("SwipeHint");
				hint.AddComponent<Animator>();
				return hint;
			});
			controller.SwipeTutorial = swipe;

			// Each prefab builder runs once per Game scene build; the community win screen comes
			// from CommunityScenes, the others from this class.
			controller.WinScreenPrefab = EngineStandIn.BuildAsset(WinScreenPrefab);
			controller.CommunityWinScreenPrefab = EngineStandIn.BuildAsset(CommunityScenes.CommunityWinScreenPrefab);
			controller.LoseScreenPrefab = EngineStandIn.BuildAsset(LoseScreenPrefab);
			controller.PauseMenuPrefab = EngineStandIn.BuildAsset(PauseMenuPrefab);
			controller.SolutionDialogPrefab = EngineStandIn.BuildAsset(SolutionDialogPrefab);
			controller.NoEnergyDialogPrefab = EngineStandIn.BuildAsset(NoEnergyDialogPrefab);
			controller.GameMechanicsDialogPrefab = EngineStandIn.BuildAsset(GameMechanicsDialogPrefab).transform;
			controller.EnergyIconPrefab = EngineStandIn.BuildAsset(() => new GameObject("EnergyIcon"));
		}

		/// <summary>One HUD layout: the texts, stars and rects GameCanvasData holds, plus pause and restart buttons.</summary>
		static GameCanvasData Hud(GameObject canvas, string name, GameController controller)
		{
			// The layout gets its own Canvas, and every reference set below is built from this
			// object.
			GameObject go = Ui(canvas, name);
			go.AddComponent<Canvas>();
			GameCanvasData data = go.AddComponent<GameCanvasData>();
			data.GameArea = Ui(go, "GameArea").GetComponent<RectTransform>();
			data.LevelTitleText = Label(go, "LevelTitle", "Level");
			data.LevelNameText = Label(go, "LevelName");
			data.DiamondCountText = Label(go, "Diamonds");
			data.MoveCountText = Label(go, "Moves");
			data.EnergyCountText = Label(go, "Energy");
			data.EnergySourceRect = Ui(go, "EnergyIcon").GetComponent<RectTransform>();
			data.StarsTransformsList = new List<Transform>();
			// The loop makes Star1, Star2 and Star3, each starting inactive, and adds them in that
			// order, so StarsTransformsList[0] is Star1 and [2] is Star3.
			for (int i = 1; i <= 3; i++)
			{
				GameObject star = Ui(go, "Star" + i);
				star.SetActive(false);
				data.StarsTransformsList.Add(star.transform);
			}
			// The restart button is kept as a RectTransform; the pause button needs no reference
			// and is only wired to UI_PauseButtonPressed.
			data.RestartButtonRect = ButtonTo(go, "RestartButton", controller, "UI_RestartButtonPressed").GetComponent<RectTransform>();
			ButtonTo(go, "PauseButton", controller, "UI_PauseButtonPressed");
			return data;
		}

		/// <summary>
		/// A new ScriptableObject per call, with every sound slot given an empty AudioUnit or
		/// GameAudio rather than left unset.
		/// </summary>
		static GameSoundManagerData SoundData()
		{
			GameSoundManagerData data = ScriptableObject.CreateInstance<GameSoundManagerData>();
			data.RollStart = new AudioUnit();
			data.RollEnd = new AudioUnit();
			data.WinEat = new AudioUnit();
			data.Die = new AudioUnit();
			data.Fire = new GameSoundManagerData.GameAudio();
			return data;
		}

		// ---- prefabs ----

		static GameObject WinScreenPrefab()
		{
			// The root holds the Canvas, an AudioSource and WinScreen; score labels and icons are
			// built from MainPanel, while Vignette, BackgroundStripes and Village are built from
			// the root.
			GameObject go = Ui(null, "WinScreen");
			go.AddComponent<Canvas>();
			go.AddComponent<AudioSource>();
			WinScreen screen = go.AddComponent<WinScreen>();
			GameObject main = Ui(go, "MainPanel");
			screen.MainPanel = main.GetComponent<RectTransform>();
			screen.BadgePanel = Ui(main, "Badge").GetComponent<RectTransform>();
			screen.RibbonPanel = Ui(main, "Ribbon").GetComponent<RectTransform>();
			screen.StarsText = Label(main, "Stars");
			screen.StarsScore = Label(main, "StarsScore");
			screen.TimeText = Label(main, "Time");
			screen.TimeScore = Label(main, "TimeScore");
			screen.MovesText = Label(main, "Moves");
			screen.MovesScore = Label(main, "MovesScore");
			screen.DiamondsText = Label(main, "Diamonds");
			screen.DiamondsScore = Label(main, "DiamondsScore");
			screen.TotalScore = Label(main, "TotalScore");
			// The four icons use ImageTK2D; only Vignette is a plain Image.
			screen.StarIcon = Ui(main, "StarIcon").AddComponent<ImageTK2D>();
			screen.TimeIcon = Ui(main, "TimeIcon").AddComponent<ImageTK2D>();
			screen.MovesIcon = Ui(main, "MovesIcon").AddComponent<ImageTK2D>();
			screen.DiamondsIcon = Ui(main, "DiamondsIcon").AddComponent<ImageTK2D>();
			screen.Vignette = Ui(go, "Vignette").AddComponent<Image>();
			screen.BackgroundStripes = Ui(go, "BackgroundStripes").AddComponent<ImageTK2D>();
			screen.CollisionParticles = EngineStandIn.BuildAsset(() =>
			{
				GameObject particles = new GameObject("CollisionParticles");
				particles.AddComponent<ParticleSystem>();
				return particles;
			});
			// The Fireworks component sits on the prefab's own object and its ParticleSystem on
			// the Burst object made with Child, unlike CollisionParticles, whose ParticleSystem is
			// on its own object.
			screen.FireworksPrefab = EngineStandIn.BuildAsset(() =>
			{
				GameObject fireworks = new GameObject("Fireworks");
				Child(fireworks, "Burst").AddComponent<ParticleSystem>();
				fireworks.AddComponent<Fireworks>();
				return fireworks;
			});
			// Handlers are named by string, so renaming _RestartButtonPressed or the other two
			// handlers on WinScreen is not caught by the compiler.
			screen.restartButton = ButtonTo(main, "RestartButton", screen, "_RestartButtonPressed").GetComponent<RectTransform>();
			ButtonTo(main, "MainMenuButton", screen, "_MainMenuButtonPressed");
			ButtonTo(main, "NextLevelButton", screen, "_NextLevelButtonPressed");
			screen.positionHelper = Ui(main, "PositionHelper").GetComponent<RectTransform>();
			// One empty AudioUnit for each of the three stars.
			screen.AudioOnStar1 = new AudioUnit();
			screen.AudioOnStar2 = new AudioUnit();
			screen.AudioOnStar3 = new AudioUnit();
			GameObject stars = Ui(main, "StarsAnimator");
			// The Animator and AnimationEventListener share the StarsAnimator object.
			screen.StarsAnimator = stars.AddComponent<Animator>();
			stars.AddComponent<AnimationEventListener>();
			screen.VillageAnimation = Child(go, "Village").AddComponent<Animation>();
			screen.MusicDJ = DJ("Music/Game");
			return go;
		}

		/// <summary>
		/// Internal, as is NoEnergyDialogPrefab; the other prefab builders in this class are
		/// private.
		/// </summary>
		internal static GameObject LoseScreenPrefab()
		{
			GameObject go = Ui(null, "LoseScreen");
			go.AddComponent<Canvas>();
			LoseScreen screen = go.AddComponent<LoseScreen>();
			// The character prefab is a bare object with a SkeletonAnimation, built as its own
			// asset.
			screen.CharacterPrefab = EngineStandIn.BuildAsset(() =>
			{
				GameObject character = new GameObject("LoseCharacter");
				character.AddComponent<SkeletonAnimation>();
				return character;
			});
			GameObject main = Ui(go, "MainPanel");
			screen.MainPanel = main.GetComponent<RectTransform>();
			screen.BadgePanel = Ui(main, "Badge").GetComponent<RectTransform>();
			screen.RibbonPanel = Ui(main, "Ribbon").GetComponent<RectTransform>();
			// EnergySourceRect, CharacterContainer and LevelName are built from MainPanel;
			// Background and Vignette from the root.
			screen.EnergySourceRect = Ui(main, "EnergySource").GetComponent<RectTransform>();
			screen.Background = Ui(go, "Background").AddComponent<Image>();
			screen.Vignette = Ui(go, "Vignette").AddComponent<Image>();
			screen.CharacterContainer = Ui(main, "CharacterContainer");
			screen.LevelName = Label(main, "LevelName");
			// Both icon prefabs are empty objects with only a name.
			screen.EnergyIconPrefab = EngineStandIn.BuildAsset(() => new GameObject("EnergyIcon"));
			screen.EnergyUsedPrefab = EngineStandIn.BuildAsset(() => new GameObject("EnergyUsed"));
			screen.restartButton = ButtonTo(main, "RestartButton", screen, "_RestartButtonPressed").GetComponent<RectTransform>();
			ButtonTo(main, "MainMenuButton", screen, "_MainMenuButtonPressed");
			return go;
		}

		/// <summary>
		/// The private PauseMenu fields are filled by SetField with their names as strings, so the
		/// compiler does not check those names.
		/// </summary>
		static GameObject PauseMenuPrefab()
		{
			GameObject go = Dialog("PauseMenu");
			PauseMenu menu = go.AddComponent<PauseMenu>();
			menu.DiamondIconPrefab = EngineStandIn.BuildAsset(() => new GameObject("DiamondIcon"));
			menu.diamondIcon = Ui(go, "DiamondIcon").GetComponent<RectTransform>();
			SetField(menu, "DiamondsLeft", Label(go, "DiamondsLeft"));
			SetField(menu, "EnergyLeft", Label(go, "EnergyLeft"));
			ButtonTo(go, "PlayButton", menu, "_playButtonPressed");
			ButtonTo(go, "HomeButton", menu, "_homeButtonPressed");
			// SolutionLocked and SolutionUnlocked are separate panels; both their buttons call
			// _solutionPressed, and solutionIcon is the unlock button's RectTransform.
			GameObject locked = Ui(go, "SolutionLocked");
			Button unlock = ButtonTo(locked, "SolutionUnlockButton", menu, "_solutionPressed");
			menu.solutionIcon = unlock.GetComponent<RectTransform>();
			SetField(menu, "SolutionUnlockButton", unlock);
			SetField(menu, "SolutionCost", Label(locked, "SolutionCost"));
			GameObject unlocked = Ui(go, "SolutionUnlocked");
			ButtonTo(unlocked, "ShowSolutionButton", menu, "_solutionPressed");
			// The two panels are handed over as RectTransforms, the same objects created above.
			SetField(menu, "SolutionLockedTransform", locked.GetComponent<RectTransform>());
			SetField(menu, "SolutionUnlockedTransform", unlocked.GetComponent<RectTransform>());
			return go;
		}

		static GameObject SolutionDialogPrefab()
		{
			GameObject go = Dialog("SolutionDialog");
			// BoardView builds the board camera and level root from the dialog root, and the
			// player component is pointed at both.
			BoardView(go, out CameraAlignWithMap align, out Transform levelRoot);
			// SolutionPlayer sits on the dialog root, whereas GameMechanicsDialogPrefab puts its
			// player on an object named Player.
			SolutionPlayer player = go.AddComponent<SolutionPlayer>();
			player.CameraMapAlign = align;
			player.LevelRootObject = levelRoot;
			SolutionDialog dialog = go.AddComponent<SolutionDialog>();
			dialog.PlayerTargetTransform = Ui(go, "PlayerArea").GetComponent<RectTransform>();
			dialog.textField = Label(go, "Text");
			// The close button calls UI_quit on the dialog, as in GameMechanicsDialogPrefab.
			ButtonTo(go, "CloseButton", dialog, "UI_quit");
			return go;
		}

		static GameObject GameMechanicsDialogPrefab()
		{
			GameObject go = Dialog("GameMechanicsDialog");
			BoardView(go, out CameraAlignWithMap align, out Transform levelRoot);
			GameMechanicsPlayer player = Child(go, "Player").AddComponent<GameMechanicsPlayer>();
			player.CameraMapAlign = align;
			player.LevelRootObject = levelRoot;
			GameMechanicsDialog dialog = go.AddComponent<GameMechanicsDialog>();
			dialog.PlayerTargetTransform = Ui(go, "PlayerArea").GetComponent<RectTransform>();
			dialog.textField = Label(go, "Text");
			ButtonTo(go, "CloseButton", dialog, "UI_quit");
			return go;
		}

		/// <summary>The root child "Camera" a dialog's board is drawn by, and its level root.</summary>
		static void BoardView(GameObject root, out CameraAlignWithMap align, out Transform levelRoot)
		{
			// The camera is orthographic and carries both the fit and map alignment components;
			// only the alignment component is returned, together with the LevelRoot transform.
			GameObject camera = Child(root, "Camera");
			camera.AddComponent<Camera>().orthographic = true;
			camera.AddComponent<CameraViewFitUI>();
			align = camera.AddComponent<CameraAlignWithMap>();
			levelRoot = Child(root, "LevelRoot").transform;
		}

		/// <summary>
		/// Two counters, two icon prefabs and the on-screen icon rects, plus buy, video and close
		/// buttons.
		/// </summary>
		internal static GameObject NoEnergyDialogPrefab()
		{
			GameObject go = Dialog("NoEnergyDialog");
			NoEnergyDialog dialog = go.AddComponent<NoEnergyDialog>();
			dialog.EnergyDisplay = Label(go, "Energy");
			dialog.DiamondsDisplay = Label(go, "Diamonds");
			dialog.DiamondIconPrefab = EngineStandIn.BuildAsset(() => new GameObject("DiamondIcon"));
			dialog.EnergyIconPrefab = EngineStandIn.BuildAsset(() => new GameObject("EnergyIcon"));
			dialog.energyIcon = Ui(go, "EnergyIcon").GetComponent<RectTransform>();
			dialog.diamondIcon = Ui(go, "DiamondIcon").GetComponent<RectTransform>();
			dialog.BuyEnergWithDiamondsButton = ButtonTo(go, "BuyEnergyButton", dialog, "UI_BuyEnergyButtonPressed");
			// Reads the field set on the previous line, so the button must be assigned first;
			// buyIcon is that button's RectTransform.
			dialog.buyIcon = dialog.BuyEnergWithDiamondsButton.GetComponent<RectTransform>();
			ButtonTo(go, "WatchVideoButton", dialog, "UI_WatchVideoButtonPressed");
			ButtonTo(go, "CloseButton", dialog, "UI_quit");
			return go;
		}

		// ---- development scenes ----

		static void BuildScreenDummy(GameControllerDummy.WinOrLose which)
		{
			// Two cameras, Main Camera and Camera FX, and no UI camera.
			NewCamera("Main Camera");
			NewCamera("Camera FX");
			GameControllerDummy dummy = new GameObject("GameControllerDummy").AddComponent<GameControllerDummy>();
			// The dummy receives both prefabs regardless of which outcome WhatToFeedIn names.
			dummy.WhatToFeedIn = which;
			dummy.winScreenPrefab = EngineStandIn.BuildAsset(WinScreenPrefab);
			dummy.loseScreenPrefab = EngineStandIn.BuildAsset(LoseScreenPrefab);
		}

		/// <summary>The character's Spine animations, played one by one with Prev/Next buttons.</summary>
		static void BuildAnimationBench()
		{
			NewCamera("Main Camera");
			GameObject character = SpineCharacter();
			GameObject canvas = Ui(null, "Canvas");
			canvas.AddComponent<Canvas>();
			// The bench sits on the canvas and is given the character's transform; PrevAnim and
			// NextAnim are wired by name.
			TestSceneScripts.AnimationDebugController bench = canvas.AddComponent<TestSceneScripts.AnimationDebugController>();
			bench.skeletonTransform = character.transform;
			bench.animNameText = Label(canvas, "AnimationName");
			ButtonTo(canvas, "PrevButton", bench, "PrevAnim");
			ButtonTo(canvas, "NextButton", bench, "NextAnim");
		}

		/// <summary>WASD rolls the character (animation and body), Q stops, E dies, R succeeds.</summary>
		static void BuildMovementBench()
		{
			NewCamera("Main Camera");
			GameObject character = SpineCharacter();
			CharacterAnimationController animation = character.AddComponent<CharacterAnimationController>();
			animation.idleToInactiveTime = 3f;
			animation.inactiveAnimationChangeFrequency = 2f;
			animation.inactiveChanceForSpecialAnimation = 20f;
			TestSceneScripts.MovementController movement = character.AddComponent<TestSceneScripts.MovementController>();
			// The Rigidbody2D is added to the character and handed to the movement controller in
			// one step.
			movement.rigid = character.AddComponent<Rigidbody2D>();
			movement.speedModifier = 0.05f;
			// Input lives on its own object and reaches the character only through the references
			// set on the next two lines.
			TestSceneScripts.ExampleInputClass input = new GameObject("Input").AddComponent<TestSceneScripts.ExampleInputClass>();
			input.CAC = animation;
			input.MC = movement;
		}

		/// <summary>
		/// Both benches take their character from here, so a change to the skeleton setup reaches
		/// both.
		/// </summary>
		static GameObject SpineCharacter()
		{
			GameObject character = new GameObject("Character");
			BoardPrefabs.AddCharacterSkeleton(character);
			return character;
		}

	}
}
