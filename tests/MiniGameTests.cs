using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using GameData_ns;
using MiniGames;
using TouchScript.Gestures;
using UniRx;
using UnityEngine;
using Xunit;

/// <summary>
/// The four minigames on the stand-in engine, loaded from the host's own scenes by
/// MiniGameBase.StartGame as their callers do (the wheel, the minigames dialog, a board's minigame
/// starter), played by taps to their end.
/// </summary>
[Collection("Engine")]
public class MiniGameTests
{
	readonly List<string> errors = new List<string>();
	readonly List<MiniGameResult> results = new List<MiniGameResult>();

	public MiniGameTests()
	{
		BoardRun.Reset("minigame-tests", errors);
		Host.Setup.DataScenes.Register();
		Host.Setup.GameScene.Register();
		Host.Setup.MiniGameScenes.Register();
	}

	[Fact]
	public void EndlessCar_StartedAsTheWheelDoes_TutorialThenPlayToAWall_HandsBackItsDiamondsOnce()
	{
		Application.targetFrameRate = 60;
		EndlessCar.StartGame(results.Add).Subscribe(game => game.Display());
		EngineStandIn.RunFrames(2);
		MiniGameBase game = Game();
		Assert.Equal(-1, Application.targetFrameRate);
		Assert.True(game.HasTutorial());

		PlayEndlessCar(3);
		Assert.False(game.HasTutorial());
		FinishAtWinScreen();

		Assert.Single(results);
		Assert.True(results[0].DiamondsCollected >= 3, "diamonds: " + results[0].DiamondsCollected);
		Assert.Null(GameObject.Find("/MiniGame"));
		// OnDestroy gives the frame rate back.
		Assert.Equal(60, Application.targetFrameRate);
		Assert.Empty(errors);
	}

	[Fact]
	public void EndlessCar_TutorialFlag_IsKeptForTheNextRun()
	{
		EndlessCar.StartGame(results.Add).Subscribe(game => game.Display());
		EngineStandIn.RunFrames(2);
		Assert.True(Game().HasTutorial());
		Assert.NotNull(GameObject.Find("EndlessCarTutorial(Clone)"));
		EngineStandIn.RunSeconds(1f);
		for (int i = 0; i < 5; i++)
		{
			Press(i % 2 == 0 ? 0.8f : 0.2f);
			EngineStandIn.RunSeconds(0.3f);
		}
		Assert.Null(GameObject.Find("EndlessCarTutorial(Clone)"));
		FinishAtWinScreen();
		Assert.Single(results);

		// A new process: the saved flag skips the tutorial and the countdown runs.
		EngineStandIn.Reset();
		EndlessCar.StartGame(results.Add).Subscribe(game => game.Display());
		EngineStandIn.RunFrames(2);
		Assert.False(Game().HasTutorial());
		Assert.Null(GameObject.Find("EndlessCarTutorial(Clone)"));
		EngineStandIn.RunSeconds(1f);
		Assert.True(Game().GamePaused);
		Assert.Equal("3", GameObject.Find("Countdown").GetComponent<UnityEngine.UI.Text>().text);
		EngineStandIn.RunSeconds(3f);
		Assert.False(Game().GamePaused);
		// No lane change this time: straight on into a wall.
		FinishAtWinScreen();
		Assert.Equal(2, results.Count);
		Assert.Empty(errors);
	}

	[Fact]
	public void EndlessCar_BackgroundRows_ArePooledOnce()
	{
		EndlessCar.StartGame(results.Add).Subscribe(game => game.Display());
		EngineStandIn.RunFrames(2);
		MiniGameBackgroundInstantiator background = UnityEngine.Object.FindObjectOfType<MiniGameBackgroundInstantiator>();
		// The tutorial's end resets the rows; then the camera climbs far past the first ones.
		PlayEndlessCar(12);

		foreach (string pool in new[] { "backgroundLeftPool", "backgroundRightPool" })
		{
			var list = (List<GameObject>)typeof(MiniGameBackgroundInstantiator).GetField(pool, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(background);
			Assert.Equal(list.Count, list.Distinct().Count());
			Assert.All(list, row => Assert.False(row.activeSelf));
		}
		int rows = background.transform.Cast<Transform>().Count();
		int pooled = ((List<GameObject>)typeof(MiniGameBackgroundInstantiator).GetField("backgroundLeftPool", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(background)).Count
			+ ((List<GameObject>)typeof(MiniGameBackgroundInstantiator).GetField("backgroundRightPool", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(background)).Count;
		Assert.Equal(40, rows);
		Assert.Equal(rows, pooled + background.transform.Cast<Transform>().Count(t => t.gameObject.activeSelf));
		Assert.Empty(errors);
	}

	[Fact]
	public void MinigamesDialog_ChargesEnergyOnly_AndCreditsTheDiamondsWon()
	{
		MinigamesDialog dialog = OpenDialog();
		GameDataService.Instance.EarnedExtraDiamonds(5);
		Assert.Equal(3, GameDataService.EnergyCount);
		dialog._button_playChubbyDriftPressed(1);
		Assert.Equal(2, GameDataService.EnergyCount);
		EngineStandIn.RunSeconds(2f);
		Assert.NotNull(GameObject.Find("/MiniGame"));
		// A second launch is ignored while the game runs.
		dialog._button_playEndlessCarPressed(1);
		Assert.Equal(2, GameDataService.EnergyCount);

		// Tutorial (four turns) and play: turn back near the edges until two diamonds are taken, then drift into a wall.
		ChubbyDriftMovement movement = UnityEngine.Object.FindObjectOfType<ChubbyDriftMovement>();
		FieldInfo moveLeft = typeof(ChubbyDriftMovement).GetField("_moveLeft", BindingFlags.NonPublic | BindingFlags.Instance);
		FieldInfo alive = typeof(ChubbyDrift).GetField("_playerAlive", BindingFlags.NonPublic | BindingFlags.Instance);
		int aliveFrames = 0;
		for (int i = 0; i < 60 * 120 && (bool)alive.GetValue(Game()); i++)
		{
			float x = movement.transform.position.x;
			bool left = (bool)moveLeft.GetValue(movement);
			if (Score() < 2 && ((x > 0.8f && !left) || (x < -0.8f && left)))
				Press(0.5f);
			EngineStandIn.RunFrame();
			if (!Game().GamePaused && (bool)alive.GetValue(Game()))
				aliveFrames++;
		}
		Assert.True(UnityEngine.PlayerPrefs.HasKey("minigame_ChubbyDrift_tutorialPassed"));
		int won = Score();
		Assert.True(won >= 2, "diamonds: " + won);
		FinishAtWinScreen(watchVideo: true);
		// The drift achievements get the whole time survived, the tutorial's and the run's.
		Assert.InRange(GameDataService.Instance.getAchievementStep("a_drift30"), aliveFrames / 60 - 1, aliveFrames / 60 + 1);

		// Doubled by the rewarded video; no diamonds charged for the launch.
		Assert.Equal(5 + 2 * won, GameDataService.Data.Diamonds);
		Assert.Equal(2, GameDataService.EnergyCount);

		// The other game costs energy only too.
		dialog._button_playEndlessCarPressed(1);
		EngineStandIn.RunSeconds(3f);
		Assert.IsType<EndlessCar>(Game());
		Assert.Equal(1, GameDataService.EnergyCount);
		Assert.Equal(5 + 2 * won, GameDataService.Data.Diamonds);
		Assert.Empty(errors);
	}

	[Fact]
	public void MinigamesDialog_WithoutEnergy_ShowsTheNoEnergyDialog_AndStartsNothing()
	{
		MinigamesDialog dialog = OpenDialog();
		GameDataService.Instance.UseEnergy(3);
		GameDataService.Instance.EarnedExtraDiamonds(5);
		dialog._button_playEndlessCarPressed(1);
		EngineStandIn.RunSeconds(1f);

		Assert.NotNull(UnityEngine.Object.FindObjectOfType<NoEnergyDialog>());
		Assert.Equal(Garvetra.Unity.Localization.Translator.T("NOTIFICATION_ENERGY_NOT_ENOUGH"), UnityEngine.Object.FindObjectOfType<Notification>().NotificationText.text);
		Assert.Null(GameObject.Find("/MiniGame"));
		Assert.Equal(0, GameDataService.EnergyCount);
		Assert.Equal(5, GameDataService.Data.Diamonds);
		Assert.Empty(errors);
	}

	[Fact]
	public void Wheel_MinigamePrize_StartsItsGame_CreditsItsDiamondsOnce_AndTheWheelGoesOn()
	{
		Host.Setup.WheelOfFortuneScene.Register();
		GameInitialize.Initialize();
		int diamonds = GameDataService.Data.Diamonds;
		EngineStandIn.LoadScene("WheelOfFortune");
		EngineStandIn.RunFrames(3);
		// With full energy segment 1 is the triple lane game; this spin stops it under the pointer.
		UnityEngine.Object.FindObjectOfType<Wheel>().Spin(0.7303f);
		EngineStandIn.RunSeconds(5f);
		Assert.IsType<EndlessCar>(Game());

		PlayEndlessCar(2);
		int won = Score();
		FinishAtWinScreen();
		Assert.True(won >= 2, "diamonds: " + won);
		Assert.Equal(diamonds + won, GameDataService.Data.Diamonds);
		Assert.Null(GameObject.Find("/MiniGame"));
		// No reward dialog for a minigame; the wheel goes on to its roll-again offer.
		Assert.Null(UnityEngine.Object.FindObjectOfType<RewardDialog>());
		Assert.NotNull(UnityEngine.Object.FindObjectOfType<WatchAdToRollAgainDialog>());
		Assert.Empty(errors);
	}

	[Fact]
	public void GameScene_MinigameStarterOnTheBoard_StartsItsGame_AndAddsItsDiamondsToTheLevel()
	{
		// A board with the character below a triple-lane minigame starter.
		// Level 1 with a triple-lane minigame starter where its diamond was: up collects it.
		EngineStandIn.s_Assets["maps/minigame|" + typeof(TextAsset).FullName] = new TextAsset(
			Resources.Load<TextAsset>("maps/1").text.Replace("{\"Type\": 4, \"X\": 0, \"Y\": 5}", "{\"Type\": 14, \"X\": 0, \"Y\": 5, \"Extras\": {\"Type\": \"TRIPLE_LANE\"}}"));
		SceneDataInjection.Set<string>("LevelName", "minigame");
		EngineStandIn.LoadScene("Game");
		EngineStandIn.RunFrames(3);
		GameController controller = UnityEngine.Object.FindObjectOfType<GameController>();
		EngineStandIn.PressKey(KeyCode.UpArrow);
		EngineStandIn.RunSeconds(3f);
		Assert.NotNull(GameObject.Find("/MiniGame"));
		Assert.NotNull(GameObject.Find("/GameController"));

		PlayEndlessCar(2);
		int won = Score();
		FinishAtWinScreen();

		Assert.Null(GameObject.Find("/MiniGame"));
		Assert.Equal(won.ToString(), controller.CanvasController.GetCanvasData().DiamondCountText.text);
		Assert.Empty(errors);
	}

	[Fact]
	public void CollectDiamonds_TappedDiamondsCount_UntilItsTimeRunsOut()
	{
		CollectDiamonds.StartGame(results.Add).Subscribe(game => game.Display());
		int tapped = 0;
		for (int i = 0; i < 60 * 30 && results.Count == 0; i++)
		{
			if (i % 30 == 0)
			{
				TapGesture diamond = UnityEngine.Object.FindObjectsOfType<TapGesture>().FirstOrDefault();
				if (diamond != null && diamond.RaiseTap(Vector2.zero))
					tapped++;
			}
			EngineStandIn.RunFrame();
		}
		Assert.Single(results);
		Assert.True(tapped > 10);
		Assert.Equal(tapped, results[0].DiamondsCollected);
		Assert.Null(GameObject.Find("/MiniGame"));
		Assert.Empty(errors);
	}

	[Fact]
	public void EndlessRunner_RunsPickingDiamondsUntilAnObstacle_AndHandsThemBack()
	{
		EndlessRunnerGameController.StartGame(results.Add).Subscribe(game => game.Display());
		EngineStandIn.RunSeconds(5f);
		GameObject player = GameObject.Find("MiniGame/Player");
		Assert.Equal(0.5f, player.transform.position.y, 1);
		// A press on the ground jumps.
		Game().GetComponent<PressGesture>().RaisePress(Vector2.zero);
		EngineStandIn.RunSeconds(0.3f);
		Game().GetComponent<ReleaseGesture>().RaiseRelease(Vector2.zero);
		Assert.True(player.transform.position.y > 1.5f);
		// A press and release just before landing still jumps once it lands.
		while (player.transform.position.y > 0.9f)
			EngineStandIn.RunFrame();
		Game().GetComponent<PressGesture>().RaisePress(Vector2.zero);
		EngineStandIn.RunFrame();
		Game().GetComponent<ReleaseGesture>().RaiseRelease(Vector2.zero);
		EngineStandIn.RunSeconds(0.2f);
		Assert.True(player.transform.position.y > 1f, "y: " + player.transform.position.y);

		for (int i = 0; i < 60 * 120 && Game().MinigameGUIComponent.GetComponentInChildren<MiniWinScreen>() == null; i++)
			EngineStandIn.RunFrame();
		int won = Score();
		// The difficulty rises at 6 diamonds; the obstacles come after.
		Assert.True(won >= 6, "diamonds: " + won);
		FinishAtWinScreen();
		Assert.Single(results);
		Assert.Equal(won, results[0].DiamondsCollected);
		Assert.Empty(errors);
	}

	// ---- helpers ----

	static MiniGameBase Game()
	{
		return GameObject.Find("/MiniGame").GetComponent<MiniGameBase>();
	}

	static int Score()
	{
		return int.Parse(Game().MinigameGUIComponent.PointCounter.text);
	}

	/// <summary>A tap at that fraction of the screen's width, to the game's press gesture.</summary>
	static void Press(float x)
	{
		Game().GetComponent<PressGesture>().RaisePress(new Vector2(x * Screen.width, Screen.height / 2f));
	}

	static MinigamesDialog OpenDialog()
	{
		EngineStandIn.LoadScene("MiniGamesDialogTest");
		EngineStandIn.RunFrames(3);
		return UnityEngine.Object.FindObjectOfType<MinigamesDialog>();
	}

	/// <summary>
	/// The loaded EndlessCar: through the tutorial's five lane changes, then into the free lane of
	/// each wall row until that many diamonds are taken, then straight on into a wall.
	/// </summary>
	static void PlayEndlessCar(int diamonds)
	{
		EngineStandIn.RunSeconds(1f);
		EndlessCarMovement car = UnityEngine.Object.FindObjectOfType<EndlessCarMovement>();
		FieldInfo lane = typeof(EndlessCarMovement).GetField("_currentLane", BindingFlags.NonPublic | BindingFlags.Instance);
		if (Game().HasTutorial())
			for (int i = 0; i < 5; i++)
			{
				Press(i % 2 == 0 ? 0.8f : 0.2f);
				EngineStandIn.RunSeconds(0.3f);
			}
		EngineStandIn.RunSeconds(4f);
		for (int i = 0; i < 60 * 120 && Game().MinigameGUIComponent.GetComponentInChildren<MiniWinScreen>() == null; i++)
		{
			if (Score() < diamonds)
			{
				float y = car.transform.position.y;
				var row = UnityEngine.Object.FindObjectsOfType<GameObject>()
					.Where(go => go.CompareTag("MinigameObstacle") && go.transform.position.y > y - 0.9f)
					.GroupBy(go => Mathf.Round(go.transform.position.y * 10f)).OrderBy(g => g.Key).FirstOrDefault();
				if (row != null)
				{
					int free = new[] { 0, 1, 2 }.First(l => row.All(w => Mathf.Abs(w.transform.position.x - (-2f + 2f * l)) > 0.5f));
					int at = (int)lane.GetValue(car);
					if (free != at)
						Press(free > at ? 0.8f : 0.2f);
				}
			}
			EngineStandIn.RunFrame();
		}
	}

	/// <summary>Waits for the win screen (watches its video) and taps its next button; the game fades out and reports.</summary>
	static void FinishAtWinScreen(bool watchVideo = false)
	{
		for (int i = 0; i < 60 * 60 && Game().MinigameGUIComponent.GetComponentInChildren<MiniWinScreen>() == null; i++)
			EngineStandIn.RunFrame();
		MiniWinScreen screen = Game().MinigameGUIComponent.GetComponentInChildren<MiniWinScreen>();
		Assert.NotNull(screen);
		EngineStandIn.RunSeconds(2f);
		if (watchVideo)
		{
			screen.UI_WatchVideoAdDoubleEarnings();
			EngineStandIn.RunSeconds(2f);
		}
		screen._NextLevelButtonPressed();
		screen._NextLevelButtonPressed();
		EngineStandIn.RunSeconds(1f);
	}
}
