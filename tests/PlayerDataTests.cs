/*
 * Checks GameDataService's local player data: energy refill and its notification, spending energy
 * and diamonds, session records surviving a restart, merging two copies, and a failed purchase.
 * The constructor gives each test a new engine and an empty data folder, so GameDataService starts
 * from its defaults, 3 energy among them. EngineStandIn.Reset inside a test acts as a restart,
 * with the saved store kept. Snapshot copies the current data through JSON.
 */
using System;
using System.IO;
using Boomlagoon.JSON;
using GameData_ns;
using IAP;
using UnityEngine;
using Xunit;

[Collection("Engine")]
public class PlayerDataTests
{
	public PlayerDataTests()
	{
		EngineStandIn.Reset();
		string dir = Path.Combine(Path.GetTempPath(), "player-data-tests-" + Guid.NewGuid().ToString("N"));
		Directory.CreateDirectory(dir);
		EngineStandIn.DataPath = dir;
	}

	static GameData Snapshot()
	{
		// The JSON round trip gives a copy that later changes to the live data do not touch.
		return GameData.DeserializeJSON(JSONObject.Parse(GameDataService.Data.SerializeJSON().ToString()));
	}

	[Fact]
	public void Energy_TwoUnitsEarnedAfter45Minutes_AndEnergyFullNotificationScheduled()
	{
		// A game saved 45 minutes ago with no energy left.
		var saved = new GameData();
		saved.EnergyCount = 0;
		saved.EnergyLastEarnTime = DateTime.UtcNow.AddMinutes(-45);
		// The save is written to the store file before GameDataService loads anything, so it is
		// read as the saved game.
		var store = Garvetra.DataStoreService.DataStoreService.Get(Path.Combine(Application.persistentDataPath, "garvetraGame.bin"));
		store.SetValue("GameData", saved.SerializeJSON().ToString());
		store.Save();
		ConfigurationOptions.Set(ConfigurationOptions.NOTIFICATIONS, true);
		AndroidScheduledNotifications.Notifications.Scheduled.Clear();

		// The refill timer GameInitialize starts (internal to the game).
		new GameObject("EnergyEarnWithTime").AddComponent(typeof(GameDataService).Assembly.GetType("GameData_ns.EnergyEarnWithTime"));
		EngineStandIn.RunFrames(3);

		Assert.Equal(2, GameDataService.EnergyCount);
		Assert.Equal("2<color=#707070>/3</color>", GameDataService.Data.GetEnergyRichText());
		// The next unit is due 19 to 20.1 minutes from now.
		Assert.InRange((GameDataService.Instance.NextEnergyEarnTime - DateTime.UtcNow).TotalMinutes, 19, 20.1);
		var scheduled = AndroidScheduledNotifications.Notifications.Scheduled.Find(n => n.Id == 1212);
		Assert.NotNull(scheduled);
		// The notification must fire within 2 s of the moment energy is full.
		Assert.InRange((scheduled.FireTimeUtc - GameDataService.Instance.NextEnergyFullTime).TotalSeconds, -2, 2);
	}

	[Fact]
	public void Energy_UsedWhenEnoughAndRefusedOtherwise()
	{
		Assert.Equal(3, GameDataService.EnergyCount);
		Assert.True(GameDataService.IsEnergyMaxedOut);

		// Spending 2 of 3 leaves 1, too few for another 2; the refused call leaves the count
		// unchanged.
		Assert.True(GameDataService.Instance.UseEnergy(2));
		Assert.Equal(1, GameDataService.EnergyCount);
		Assert.False(GameDataService.Instance.CanUseEnergy(2));
		Assert.False(GameDataService.Instance.UseEnergy(2));
		Assert.Equal(1, GameDataService.EnergyCount);

		// Energy is capped: adding 1000 only brings it back to 3.
		GameDataService.Instance.AddEnergy(1000);
		Assert.Equal(3, GameDataService.EnergyCount);
	}

	[Fact]
	public void Diamonds_BalanceSumsLevelPurchasedAndExtraLessSpent_OverspendRefused()
	{
		GameDataService.Instance.RecordGameSession("1", true, 5, 3, 10, 12f);
		GameDataService.Instance.PurchasedDiamonds(200);
		GameDataService.Instance.EarnedExtraDiamonds(10);
		Assert.True(GameDataService.Instance.SpendDiamonds(15));
		// 5 diamonds from the won level, 200 bought and 10 extra, less 15 spent, is 200.
		Assert.Equal(5 + 200 + 10 - 15, GameDataService.Data.Diamonds);

		// 201 is more than the 200 held, so the spend is refused and the balance unchanged.
		Assert.False(GameDataService.Instance.SpendDiamonds(201));
		Assert.Equal(200, GameDataService.Data.Diamonds);
	}

	[Fact]
	public void GameSession_RecordedIntoBestScore_AndReloadedFromStore()
	{
		GameDataService.Instance.RecordGameSession("1", true, 2, 2, 20, 30f);
		GameDataService.Instance.RecordGameSession("1", true, 3, 1, 25, 40f);
		GameDataService.Instance.RecordGameSession("1", false, 0, 0, 5, 8f);

		// A restart: the running objects are gone, the saved store stays.
		EngineStandIn.Reset();
		LevelInfoReadOnly level = GameDataService.Data.GetLevel("1");

		// All three sessions count as started and the two wins as completed; the lost one adds
		// nothing to the best score.
		Assert.Equal(3, level.StartedTotal);
		Assert.Equal(2, level.CompletedTotal);
		// Each field is kept apart: most diamonds (3) and stars (2), fewest moves (20) and least
		// time (30), though no single run had all four.
		Assert.Equal(3, level.BestScore.Diamonds);
		Assert.Equal(2, level.BestScore.Stars);
		Assert.Equal(20, level.BestScore.Moves);
		Assert.Equal(30f, level.BestScore.Time);
		Assert.True(level.BestScore.ScoreTotal > 0);
		Assert.Equal(2, GameDataService.Data.GetNextLevel());
	}

	[Fact]
	public void Merge_TwoChangedCopiesOfOneBase()
	{
		GameDataService.Instance.RecordGameSession("1", true, 1, 1, 30, 50f);
		GameData baseData = Snapshot();

		// This device: extra diamonds and a better run of level 1.
		GameDataService.Instance.EarnedExtraDiamonds(10);
		GameDataService.Instance.RecordGameSession("1", true, 2, 3, 12, 20f);
		// The other copy: a purchase, a run of level 1 and level 2 played.
		GameData other = GameData.DeserializeJSON(JSONObject.Parse(baseData.SerializeJSON().ToString()));
		other.PurchasedDiamonds += 200;
		other.RecordGameSession("1", true, 1, 2, 40, 60f);
		other.RecordGameSession("2", true, 4, 2, 15, 25f);

		// A three-way merge: baseData is the common base of the live data and other.
		GameDataService.Instance.Merge(baseData, other);
		EngineStandIn.Reset();

		GameDataReadOnly data = GameDataService.Data;
		// Base 1 start, plus one on each copy, is 3.
		Assert.Equal(3, data.GetLevel("1").StartedTotal);
		Assert.Equal(3, data.GetLevel("1").BestScore.Stars);
		Assert.Equal(4, data.GetLevel("2").BestScore.Diamonds);
		// Best diamonds of level 1 (2) and level 2 (4), plus the 200 bought on the other copy and
		// 10 extra earned here.
		Assert.Equal(2 + 4 + 200 + 10, data.Diamonds);
		Assert.Equal(3, data.GetNextLevel());
	}

	[Fact]
	public void Purchase_AnsweredUnpaid_NoDiamondsAndFailureReported()
	{
		int balance = GameDataService.Data.Diamonds;
		int failures = 0;
		Action onFailed = () => failures++;
		PurchaseStore.Instance.OnPurchaseFailed += onFailed;
		// The handler is removed in finally, so a failed assert cannot leave it on the shared
		// PurchaseStore.
		try {
			PurchaseStore.Instance.Purchase(PurchaseStore.Item_Diamonds1000);
			EngineStandIn.RunFrames(2);
		} finally {
			PurchaseStore.Instance.OnPurchaseFailed -= onFailed;
		}

		Assert.Equal(1, failures);
		Assert.Equal(balance, GameDataService.Data.Diamonds);
		// The pack is still priced at 1000 diamonds, though none were added.
		Assert.Equal(1000, PurchaseStore.Instance.GetDiamonds(PurchaseStore.Item_Diamonds1000));
	}
}
