using System;
using System.Collections.Generic;
using GameData_ns;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// The Game scene played through GameController on the stand-in engine: the host's own "Game"
/// scene and prefabs, with the level injected as SceneTransition does.
/// </summary>
[Collection("Engine")]
public class GameSceneTests
{
	GameController controller;
	readonly List<string> errors = new List<string>();

	public GameSceneTests()
	{
		BoardRun.Reset("game-scene-tests", errors);
		Host.Setup.DataScenes.Register();
		Host.Setup.GameScene.Register();
	}

	[Fact]
	public void Level1_WonByItsSolution_RecordsTheSessionAndShowsTheScore()
	{
		StartLevel("1");
		// Level 1: up collects the diamond, right the star, down reaches the target.
		Roll(KeyCode.UpArrow);
		Assert.Equal("1", controller.CanvasController.GetCanvasData().DiamondCountText.text);
		Roll(KeyCode.RightArrow);
		Roll(KeyCode.DownArrow);
		// The win screen's ribbon has landed: the scores count up one after another, and a touch
		// finishes the count.
		WinScreen screen = UnityEngine.Object.FindObjectOfType<WinScreen>();
		Assert.Equal("0", screen.MovesScore.text);
		EngineStandIn.Touch(new Vector2(10, 10), TouchPhase.Began);
		EngineStandIn.RunFrame();
		// Three moves, the level's best count: the full move score.
		Assert.Equal("1000", screen.MovesScore.text);

		LevelInfoReadOnly level = GameDataService.Data.GetLevel("1");
		Assert.True(level.IsFinished);
		Assert.Equal(1, level.BestScore.Stars);
		Assert.Equal(1, level.BestScore.Diamonds);
		Assert.Equal(3, level.BestScore.Moves);
		Assert.Equal(2, GameDataService.Data.GetNextLevel());
		Assert.Equal(3, GameDataService.EnergyCount);
		var score = new ScoreCalculator(1, 1, 3, controller.GamePlayTime, ScoreCalculator.GetScoreInfo("1"));
		Assert.Equal(score.Score.ToString(), screen.TotalScore.text);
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
		Assert.Equal("x1", GameObject.Find("SolutionCost").GetComponent<Text>().text);

		// No diamonds yet: nothing is spent and no solution is shown.
		menu._solutionPressed();
		EngineStandIn.RunSeconds(2f);
		Assert.Equal(Garvetra.Unity.Localization.Translator.T("NOTIFICATION_DIAMONDS_NOT_ENOUGH"), UnityEngine.Object.FindObjectOfType<Notification>().NotificationText.text);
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
		// Level 3 opens the Edges tutorial before play; level 2 has none.
		StartLevel("3");
		GameMechanicsDialog dialog = UnityEngine.Object.FindObjectOfType<GameMechanicsDialog>();
		Assert.NotNull(dialog);
		Assert.Null(GameMechanicsDialogControllerBase.CreateGameMechanicsDialog(controller.GameMechanicsDialogPrefab, "2"));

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
		StartLevel("1");
		foreach (string level in new[] { "3", "5", "9", "13", "16", "19", "27", "29", "34" })
		{
			GameMechanicsDialog dialog = GameMechanicsDialogControllerBase.CreateGameMechanicsDialog(controller.GameMechanicsDialogPrefab, level);
			dialog.SetCameras(controller.CameraUI);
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

	/// <summary>Loads the host's Game scene on the level, as SceneTransition does.</summary>
	void StartLevel(string levelName)
	{
		SceneDataInjection.Set<string>("LevelName", levelName);
		EngineStandIn.LoadScene("Game");
		EngineStandIn.RunFrames(3);
		controller = UnityEngine.Object.FindObjectOfType<GameController>();
		Assert.True(errors.Count == 0, string.Join("\n", errors));
	}

	/// <summary>Presses an arrow key and lets the roll play out.</summary>
	void Roll(KeyCode key)
	{
		EngineStandIn.PressKey(key);
		EngineStandIn.RunSeconds(3f);
	}
}
