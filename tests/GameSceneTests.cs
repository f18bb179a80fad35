using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using GameData_ns;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// The Game scene played through GameController on the stand-in engine: a plain scene (cameras,
/// HUD, the dialogs' prefabs with the parts their code looks up, blank maps and elements) with
/// level 1 injected as SceneTransition does.
/// </summary>
[Collection("Engine")]
public class GameSceneTests
{
	GameController controller;
	readonly List<string> errors = new List<string>();

	public GameSceneTests()
	{
		EngineStandIn.Reset();
		string dir = Path.Combine(Path.GetTempPath(), "game-scene-tests-" + Guid.NewGuid().ToString("N"));
		Directory.CreateDirectory(dir);
		EngineStandIn.DataPath = dir;
		EngineStandIn.LogMessage += (type, message) =>
		{
			if (type == LogType.Exception)
				errors.Add(message);
		};
		typeof(LevelInstantiator).GetField("factories", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
		GameAudioMixerGroupsData mixer = GameAudioMixerGroupsData.Instance;
		mixer.MasterMixer = mixer.MusicMixer = mixer.SFXMixer = new UnityEngine.Audio.AudioMixer();
		mixer.SnapshotGame = mixer.MasterMixer.FindSnapshot("Game");
		Host.Setup.BoardPrefabs.Register();
		EngineStandIn.RegisterPrefab("IconSpawnerCanvas", () =>
		{
			GameObject canvas = Ui(null, "IconSpawnerCanvas");
			canvas.AddComponent<Canvas>();
			Add<Camera>(canvas, "Camera").orthographic = true;
			return canvas;
		});
		EngineStandIn.RegisterPrefab("Notifications/Notification", () =>
		{
			GameObject go = Ui(null, "Notification");
			go.AddComponent<Notification>().NotificationText = Add<Text>(go, "NotificationText");
			return go;
		});
	}

	[Fact]
	public void Level1_WonByItsSolution_RecordsTheSessionAndShowsTheScore()
	{
		StartLevel("1");
		// Level 1: up collects the diamond, right the star, down reaches the target.
		Roll(KeyCode.UpArrow);
		Assert.Equal("1", Find<Text>("Diamonds").text);
		Roll(KeyCode.RightArrow);
		Roll(KeyCode.DownArrow);
		EngineStandIn.RunSeconds(4f);

		LevelInfoReadOnly level = GameDataService.Data.GetLevel("1");
		Assert.True(level.IsFinished);
		Assert.Equal(1, level.BestScore.Stars);
		Assert.Equal(1, level.BestScore.Diamonds);
		Assert.Equal(3, level.BestScore.Moves);
		Assert.Equal(2, GameDataService.Data.GetNextLevel());
		Assert.Equal(3, GameDataService.EnergyCount);
		var score = new ScoreCalculator(1, 1, 3, controller.GamePlayTime, ScoreCalculator.GetScoreInfo("1"));
		Assert.Equal(score.Score.ToString(), Find<Text>("TotalScore").text);
	}

	[Fact]
	public void Level1_RollingOffTheEdge_ShowsTheLoseScreenAndUsesAnEnergy()
	{
		StartLevel("1");
		Roll(KeyCode.LeftArrow);
		EngineStandIn.RunSeconds(2f);

		Assert.NotNull(UnityEngine.Object.FindObjectOfType<LoseScreen>());
		Assert.Null(UnityEngine.Object.FindObjectOfType<WinScreen>());
		Assert.Equal(2, GameDataService.EnergyCount);
		LevelInfoReadOnly level = GameDataService.Data.GetLevel("1");
		Assert.False(level.IsFinished);
	}

	[Fact]
	public void PauseMenu_UnlocksTheSolutionForDiamonds_AndRefusesWithoutThem()
	{
		StartLevel("1");
		controller.UI_PauseButtonPressed();
		EngineStandIn.RunFrames(2);
		PauseMenu menu = UnityEngine.Object.FindObjectOfType<PauseMenu>();
		Assert.Equal("x1", Find<Text>("SolutionCost").text);

		// No diamonds yet: nothing is spent and no solution is shown.
		menu._solutionPressed();
		EngineStandIn.RunSeconds(2f);
		Assert.Equal(Garvetra.Unity.Localization.Translator.T("NOTIFICATION_DIAMONDS_NOT_ENOUGH"), Find<Text>("NotificationText").text);
		Assert.False(GameDataService.Data.IsSolutionUnlocked("1"));
		Assert.Null(UnityEngine.Object.FindObjectOfType<SolutionDialog>());

		GameDataService.Instance.EarnedExtraDiamonds(5);
		menu._solutionPressed();
		EngineStandIn.RunSeconds(3f);
		Assert.True(GameDataService.Data.IsSolutionUnlocked("1"));
		Assert.Equal(4, GameDataService.Data.Diamonds);
		SolutionDialog dialog = UnityEngine.Object.FindObjectOfType<SolutionDialog>();
		Assert.NotNull(dialog);

		// The dialog's board replays the solution to the target.
		EngineStandIn.RunSeconds(1f);
		Vector2 start = dialog.Player.character.Position;
		bool won = false;
		dialog.Player.character.OnWin += () => won = true;
		for (int i = 0; i < 60 * 30 && !won; i++)
			EngineStandIn.RunFrame();
		Assert.True(won);
		Assert.Equal(new Vector2(5, 4), dialog.Player.character.Position);
		Assert.NotEqual(start, dialog.Player.character.Position);
	}

	[Fact]
	public void EdgesTutorial_DemoBoardRollsToItsEndAndLoops()
	{
		GameObject prefab = EngineStandIn.BuildAsset(DialogPrefab<GameMechanicsPlayer, GameMechanicsDialog>);
		GameMechanicsDialog dialog = GameMechanicsDialogControllerBase.CreateGameMechanicsDialog(prefab.transform, "3");
		dialog.SetCameras(NewCamera("Camera UI"));
		dialog.FadeIn();
		Assert.Null(GameMechanicsDialogControllerBase.CreateGameMechanicsDialog(prefab.transform, "2"));

		// Right until the block at (4,2), then down over the edge; then the demo starts again.
		var positions = new List<Vector2>();
		var deaths = new List<AttackType>();
		EntityTypes.Character first = null;
		for (int i = 0; i < 60 * 20 && (first == null || dialog.Player.character == first); i++)
		{
			EngineStandIn.RunFrame();
			EntityTypes.Character c = dialog.Player.character;
			if (c == null)
				continue;
			if (first == null)
			{
				first = c;
				c.OnDie += t => deaths.Add(t);
			}
			if (c == first && c.IsReadyRoll() && !positions.Contains(c.Position))
				positions.Add(c.Position);
		}
		Assert.Equal(new[] { new Vector2(0, 2), new Vector2(3, 2) }, positions);
		Assert.Equal(new[] { AttackType.FALLOFF }, deaths);
		Assert.NotSame(first, dialog.Player.character);
		Assert.Equal(new Vector2(0, 2), dialog.Player.character.Position);
	}

	[Fact]
	public void EveryTutorialDialog_PlaysItsDemoBoard()
	{
		GameObject prefab = EngineStandIn.BuildAsset(DialogPrefab<GameMechanicsPlayer, GameMechanicsDialog>);
		foreach (string level in new[] { "3", "5", "9", "13", "16", "19", "27", "29", "34" })
		{
			GameMechanicsDialog dialog = GameMechanicsDialogControllerBase.CreateGameMechanicsDialog(prefab.transform, level);
			dialog.SetCameras(NewCamera("Camera UI"));
			dialog.FadeIn();
			// Each scripted demo waits for its rolls to end, then loads its board again.
			EntityTypes.Character first = null;
			bool looped = false;
			for (int i = 0; i < 60 * 60 && !looped; i++)
			{
				EngineStandIn.RunFrame();
				first = first ?? dialog.Player.character;
				looped = first != null && dialog.Player.character != first;
			}
			// Level 5's demo only shows a minigame starter: no character, nothing to replay.
			Assert.True(level == "5" ? first == null : looped, "the demo of level " + level + " did not loop");
			Assert.True(errors.Count == 0, level + ": " + string.Join("\n", errors));
			UnityEngine.Object.Destroy(dialog.transform.root.gameObject);
			EngineStandIn.RunFrame();
		}
	}

	// ---- the scene ----

	void StartLevel(string levelName)
	{
		SceneDataInjection.Set<string>("LevelName", levelName);
		EngineStandIn.BuildDeferred(BuildGameScene);
		EngineStandIn.RunFrames(3);
		Assert.True(errors.Count == 0, string.Join("\n", errors));
	}

	/// <summary>Presses an arrow key and lets the roll play out.</summary>
	void Roll(KeyCode key)
	{
		EngineStandIn.PressKey(key);
		EngineStandIn.RunSeconds(3f);
	}

	void BuildGameScene()
	{
		Camera main = NewCamera("Main Camera");
		Camera ui = NewCamera("Camera UI");
		CameraViewFitUI fit = main.gameObject.AddComponent<CameraViewFitUI>();
		fit.CameraUI = ui;

		GameObject go = new GameObject("GameController");
		go.AddComponent<TouchScript.Gestures.FlickGesture>();
		controller = go.AddComponent<GameController>();
		controller.LevelRootObject = new GameObject("LevelRoot").transform;
		controller.CameraMapAlign = main.gameObject.AddComponent<CameraAlignWithMap>();
		controller.CameraUI = ui;
		controller.CameraFX = NewCamera("Camera FX");
		controller.MusicDJ = DJ();

		GameObject canvas = Ui(null, "GameCanvas");
		canvas.AddComponent<Canvas>();
		GameCanvasController canvasController = canvas.AddComponent<GameCanvasController>();
		canvasController.Canvas_Normal = Hud(canvas, "Normal");
		canvasController.Canvas_iPad = Hud(canvas, "iPad");
		canvasController.CameraFitUI = fit;
		controller.CanvasController = canvasController;
		controller.PanelController = canvas.AddComponent<GamePanelController>();

		controller.SwipeTutorial = new GameObject("SwipeTutorial").AddComponent<SwipeTutorialController>();
		controller.SwipeTutorial.swipeAnimatorPrefab = EngineStandIn.BuildAsset(() => Add<Animator>(null, "Hint").gameObject);

		controller.WinScreenPrefab = EngineStandIn.BuildAsset(WinScreenPrefab);
		controller.LoseScreenPrefab = EngineStandIn.BuildAsset(LoseScreenPrefab);
		controller.PauseMenuPrefab = EngineStandIn.BuildAsset(PauseMenuPrefab);
		controller.SolutionDialogPrefab = EngineStandIn.BuildAsset(DialogPrefab<SolutionPlayer, SolutionDialog>);
	}

	static GameCanvasData Hud(GameObject canvas, string name)
	{
		GameObject go = Ui(canvas, name);
		go.AddComponent<Canvas>();
		GameCanvasData data = go.AddComponent<GameCanvasData>();
		data.GameArea = Ui(go, "GameArea").GetComponent<RectTransform>();
		data.LevelTitleText = Add<Text>(go, "LevelTitle");
		data.LevelNameText = Add<Text>(go, "LevelName");
		data.DiamondCountText = Add<Text>(go, "Diamonds");
		data.MoveCountText = Add<Text>(go, "Moves");
		data.EnergyCountText = Add<Text>(go, "Energy");
		data.StarsTransformsList = new List<Transform> { Ui(go, "Star1").transform };
		data.StarsTransformsList[0].gameObject.SetActive(false);
		data.RestartButtonRect = Ui(go, "Restart").GetComponent<RectTransform>();
		data.EnergySourceRect = Ui(go, "EnergySource").GetComponent<RectTransform>();
		return data;
	}

	static GameObject WinScreenPrefab()
	{
		GameObject go = Ui(null, "WinScreen");
		go.AddComponent<Canvas>();
		go.AddComponent<AudioSource>();
		WinScreen s = go.AddComponent<WinScreen>();
		s.MainPanel = Ui(go, "Main").GetComponent<RectTransform>();
		s.BadgePanel = Ui(go, "Badge").GetComponent<RectTransform>();
		s.RibbonPanel = Ui(go, "Ribbon").GetComponent<RectTransform>();
		foreach (string text in new[] { "StarsText", "StarsScore", "TimeText", "TimeScore", "MovesText", "MovesScore", "DiamondsText", "DiamondsScore", "TotalScore" })
			typeof(WinScreen).GetField(text).SetValue(s, Add<Text>(go, text));
		foreach (string icon in new[] { "StarIcon", "TimeIcon", "MovesIcon", "DiamondsIcon", "BackgroundStripes" })
			typeof(WinScreen).GetField(icon).SetValue(s, Add<ImageTK2D>(go, icon));
		s.Vignette = Add<Image>(go, "Vignette");
		s.CollisionParticles = EngineStandIn.BuildAsset(() => Add<ParticleSystem>(null, "Particles").gameObject);
		s.FireworksPrefab = EngineStandIn.BuildAsset(() => Add<Fireworks>(null, "Fireworks").gameObject);
		s.StarsAnimator = Add<Animator>(go, "Stars");
		s.StarsAnimator.gameObject.AddComponent<AnimationEventListener>();
		s.VillageAnimation = Add<Animation>(go, "Village");
		s.MusicDJ = DJ();
		return go;
	}

	static GameObject LoseScreenPrefab()
	{
		GameObject go = Ui(null, "LoseScreen");
		go.AddComponent<Canvas>();
		LoseScreen s = go.AddComponent<LoseScreen>();
		s.CharacterPrefab = EngineStandIn.BuildAsset(() => Add<SkeletonAnimation>(null, "Character").gameObject);
		s.MainPanel = Ui(go, "Main").GetComponent<RectTransform>();
		s.BadgePanel = Ui(go, "Badge").GetComponent<RectTransform>();
		s.RibbonPanel = Ui(go, "Ribbon").GetComponent<RectTransform>();
		s.EnergySourceRect = Ui(go, "EnergySource").GetComponent<RectTransform>();
		s.Background = Add<Image>(go, "Background");
		s.Vignette = Add<Image>(go, "Vignette");
		s.CharacterContainer = Ui(go, "CharacterContainer");
		s.LevelName = Add<Text>(go, "LevelName");
		s.EnergyIconPrefab = EngineStandIn.BuildAsset(() => new GameObject("EnergyIcon"));
		s.EnergyUsedPrefab = EngineStandIn.BuildAsset(() => new GameObject("EnergyUsed"));
		return go;
	}

	static GameObject PauseMenuPrefab()
	{
		GameObject go = Ui(null, "PauseMenu");
		go.AddComponent<Canvas>();
		go.AddComponent<CanvasGroup>();
		PauseMenu menu = go.AddComponent<PauseMenu>();
		menu.DiamondIconPrefab = EngineStandIn.BuildAsset(() => new GameObject("DiamondIcon"));
		menu.diamondIcon = Ui(go, "DiamondIcon").GetComponent<RectTransform>();
		foreach (string text in new[] { "DiamondsLeft", "EnergyLeft", "SolutionCost" })
			SetField(menu, text, Add<Text>(go, text));
		SetField(menu, "SolutionUnlockButton", Add<Button>(go, "Unlock"));
		SetField(menu, "SolutionLockedTransform", Ui(go, "Locked").GetComponent<RectTransform>());
		SetField(menu, "SolutionUnlockedTransform", Ui(go, "Unlocked").GetComponent<RectTransform>());
		return go;
	}

	/// <summary>A dialog with its own board: the root child "Camera" and a level root.</summary>
	static GameObject DialogPrefab<TPlayer, TDialog>() where TPlayer : MonoBehaviour where TDialog : DialogBase
	{
		GameObject go = Ui(null, typeof(TDialog).Name);
		go.AddComponent<Canvas>();
		go.AddComponent<CanvasGroup>();
		Camera camera = Add<Camera>(go, "Camera");
		camera.gameObject.AddComponent<CameraViewFitUI>();
		TPlayer player = go.AddComponent<TPlayer>();
		typeof(TPlayer).GetField("CameraMapAlign").SetValue(player, camera.gameObject.AddComponent<CameraAlignWithMap>());
		typeof(TPlayer).GetField("LevelRootObject").SetValue(player, new GameObject("LevelRoot").transform);
		((Transform)typeof(TPlayer).GetField("LevelRootObject").GetValue(player)).SetParent(go.transform, false);
		TDialog dialog = go.AddComponent<TDialog>();
		typeof(TDialog).GetField("PlayerTargetTransform").SetValue(dialog, Ui(go, "PlayerArea").GetComponent<RectTransform>());
		typeof(TDialog).GetField("textField").SetValue(dialog, Add<Text>(go, "Text"));
		return go;
	}

	// ---- helpers ----

	static Camera NewCamera(string name)
	{
		Camera camera = new GameObject(name).AddComponent<Camera>();
		camera.orthographic = true;
		return camera;
	}

	static MusicManagerDJ DJ()
	{
		MusicManagerDJ dj = new MusicManagerDJ();
		SetField(dj, "Musics", new[] { Resources.Load<AudioClip>("Music/Game") });
		return dj;
	}

	static GameObject Ui(GameObject parent, string name)
	{
		GameObject go = new GameObject(name, typeof(RectTransform));
		if (parent != null)
			go.transform.SetParent(parent.transform, false);
		return go;
	}

	static T Add<T>(GameObject parent, string name) where T : Component
	{
		return Ui(parent, name).AddComponent<T>();
	}

	static T Find<T>(string name) where T : Component
	{
		return GameObject.Find(name).GetComponent<T>();
	}

	static void SetField(object target, string name, object value)
	{
		target.GetType().GetField(name, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance).SetValue(target, value);
	}
}
