/*
 * Launches mini-games from a menu in exchange for energy and keeps the energy label current. A
 * play button does nothing while a game is active. Otherwise it tries to spend the cost, marks a
 * game active and animates energy icons toward the game's icon. When the icons arrive it starts
 * the game, forwards the game's fade values and displays it. The game's result adds its diamonds
 * and raises OnMinigameDone, which clears the active flag.
 */
using UnityEngine;
using System;
using GameData_ns;
using UnityEngine.UI;
using Garvetra.Unity;
using Garvetra.Unity.Localization;
using System.Runtime.CompilerServices;
using DG.Tweening;
using MiniGames;
using UniRx;

public class MinigamesDialog : DialogBase
{
	public GameObject NoEnergyDialogPrefab;
	public GameObject EnergyIconPrefab;
	public RectTransform driftIcon;
	public RectTransform endlessIcon;
	public RectTransform energyIcon;

	public GameObject EnergyUsedPrefab;

	[SerializeField]
	private Text energyCount;

	/// <summary>
	/// Empty default delegates let these events be raised with no subscribers; Start subscribes
	/// this dialog's own handlers to track minigameActive.
	/// </summary>
	public event Action OnMinigameLaunched = delegate {};
	public event Action OnMinigameDone = delegate {};
	public event Action<float> OnSetFade = delegate {};
	private bool minigameActive;

	/// <summary>
	/// Never set in this class, so energy updates are never skipped.
	/// </summary>
	private bool isFalseData;

	private void Start()
	{
		GameDataService.Instance.OnDataChanged += gameDataService_OnDataChanged;
		updateEnergy();

		OnMinigameLaunched += MinigamesDialog_OnMinigameLaunched;
		OnMinigameDone += MinigamesDialog_OnMinigameDone;

		FadeIn();
	}

	private void MinigamesDialog_OnMinigameLaunched()
	{
		minigameActive = true;
	}

	private void MinigamesDialog_OnMinigameDone()
	{
		minigameActive = false;
	}

	private void OnDestroy()
	{
		// The service instance may already be gone during teardown, so unsubscribing is skipped
		// then.
		if(GameDataService.Instance != null)
		{
			GameDataService.Instance.OnDataChanged -= gameDataService_OnDataChanged;
		}
	}

	private void gameDataService_OnDataChanged(GameDataService.DataChangedReason reason)
	{
		// Only energy changes and data resets refresh the label; other reasons are ignored.
		if(reason == GameDataService.DataChangedReason.ENERGY_CHANGE || reason == GameDataService.DataChangedReason.DATA_RESET)
		{
			if(isFalseData)
				return;
			
			updateEnergy();
		}
	}


	/// <summary>
	/// cost is an energy amount; when UseEnergy fails the player gets a notification and the
	/// no-energy dialog instead.
	/// </summary>
	public void _button_playEndlessCarPressed(int cost)
	{
		if(minigameActive)
			return;

		// Only energy is charged; the game starts only if the deduction succeeds.
		if(GameDataService.Instance.UseEnergy(cost))
		{
			OnMinigameLaunched();

			// Icons fly for 2 seconds here and 1.25 seconds for ChubbyDrift before the game loads.
			SpawnEnergyFromUIToGame(cost, endlessIcon, delegate
			{
				Debug.Log("Starting endless car!");
				EndlessCar.StartGame(delegate(MiniGameResult result)
				{
					GameDataService.Instance.EarnedExtraDiamonds(result.DiamondsCollected);
					OnMinigameDone();
				}).Subscribe(delegate(MiniGameBase minigamebase)
				{
					// Assignment replaces the game's default fade delegate, so fade values reach
					// only this dialog's OnSetFade.
					minigamebase.OnSetFade = delegate(float v)
					{
						OnSetFade(v);
					};

					minigamebase.Display();
				});
			}, 2.0f);
		}
		else
		{
			notifyNotEnoughEnergy();
			displayNoEnergyDialog();
		}
	}

	public void _button_playChubbyDriftPressed(int cost)
	{
		if(minigameActive)
			return;

		if(GameDataService.Instance.UseEnergy(cost))
		{
			OnMinigameLaunched();

			SpawnEnergyFromUIToGame(cost, driftIcon, delegate
			{
				Debug.Log("Starting ChubbyDrift!");
				ChubbyDrift.StartGame(delegate(MiniGameResult result)
				{
					GameDataService.Instance.EarnedExtraDiamonds(result.DiamondsCollected);
					OnMinigameDone();
				}).Subscribe(delegate(MiniGameBase minigamebase)
				{
					minigamebase.OnSetFade = delegate(float v)
					{
						OnSetFade(v);
					};

					minigamebase.Display();
				});
			}, 1.25f);
		}
		else
		{
			notifyNotEnoughEnergy();
			displayNoEnergyDialog();
		}
	}

	private void spendDiamonds(int cost)
	{
		GameDataService.Instance.SpendDiamonds(cost);
	}

	private void updateEnergy()
	{
		energyCount.text = GameDataService.Data.GetEnergyRichText();
	}

	private void displayNoEnergyDialog()
	{
		GameObject noEnergyDialogObject = Instantiate(NoEnergyDialogPrefab);
		NoEnergyDialog noEnergyDialog = noEnergyDialogObject.GetComponent<NoEnergyDialog>();
		noEnergyDialog.Setup(CameraUI);
		noEnergyDialog.FadeIn();
	}

	private void notifyNotEnoughEnergy()
	{
		string notificationText = Translator.Instance.GetText("NOTIFICATION_ENERGY_NOT_ENOUGH");
		NotificationManager.Instance.DisplayNotification(notificationText);
	}

	/// <summary>
	/// At most ten icons fly, e.g. a cost of 25 spawns 10; a cost of zero or less skips the
	/// animation and calls OnEnd at once. The energy label shrinks to 0.75 over 0.25 seconds, then
	/// returns to 1 over 0.5 seconds. The spawner's first callback places the used-energy effect at
	/// the target and its second runs OnEnd.
	/// </summary>
	private void SpawnEnergyFromUIToGame(int diffEnergy, RectTransform targetRect, Action OnEnd, float time)
	{
		// Fancy animation
		if(diffEnergy > 0)
		{
			energyCount.transform.DOScale(0.75f, 0.25f).OnComplete(delegate()
			                                                       {
				energyCount.transform.DOScale(1, 0.5f);
			});
			
			int clampedDiffEnergy = Math.Min(10, diffEnergy);
			
			Vector3 spawnPos = IconSpawner.GetScreenSpacePos(CameraUI, energyIcon);
			Vector3 target = IconSpawner.GetScreenSpacePos(CameraUI, targetRect);
			IconSpawner.Instance.SpawnIcon(EnergyIconPrefab, spawnPos, target, time, clampedDiffEnergy, delegate(GameObject v) {
				
				IconSpawner.Instance.SpawnEffect(EnergyUsedPrefab, target);
			}, delegate() { if(OnEnd != null) OnEnd(); } );
		}
		else if(OnEnd != null)
			OnEnd();
	}
}
