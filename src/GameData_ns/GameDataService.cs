/*
 * Owns the player's live GameData: loaded from the game-state store on first use, saved back after
 * every change, and announced through OnDataChanged with the kind of change.
 */
using System;
using Boomlagoon.JSON;
using Garvetra.DataStore;
using UnityEngine;

namespace GameData_ns
{
	public class GameDataService : MonoBehaviour
	{
		public enum DataChangedReason
		{
			ALL,
			ENERGY_CHANGE,
			DIAMOND_CHANGE,
			GAME_SESSION,
			INIT,
			DATA_RESET
		}

		const string key_GameData = "GameData";

		static GameDataService instance;

		GameData data;
		GameDataReadOnly dataReadOnly;

		public event Action<DataChangedReason> OnDataChanged;

		/// <summary>Created and loaded on first use and kept across scene loads.</summary>
		public static GameDataService Instance {
			get {
				if (instance == null) {
					GameObject go = new GameObject(typeof(GameDataService).Name);
					DontDestroyOnLoad(go);
					instance = go.AddComponent<GameDataService>();
				}
				return instance;
			}
		}

		public static GameDataReadOnly Data {
			get { return Instance.dataReadOnly; }
		}

		public static int EnergyCount {
			get { return Instance.data.EnergyCount; }
		}

		public static bool IsEnergyMaxedOut {
			get { return Instance.data.IsEnergyMaxedOut; }
		}

		#region MonoBehaviour

		void Awake()
		{
			if (instance == null) {
				instance = this;
			}
			load();
		}

		void Start()
		{
			// Listeners subscribe in their Awake/Start; INIT tells them the data is in place.
			raise(DataChangedReason.INIT);
		}

		#endregion

		#region Load and save

		void load()
		{
			IDataStore store = DataStoreService.GameState();
			GameData loaded = null;
			if (store.HasValue(key_GameData)) {
				try {
					loaded = GameData.DeserializeJSON(JSONObject.Parse((string)store.GetValue(key_GameData)));
				} catch (Exception ex) {
					Debug.LogException(ex);
				}
			}
			data = loaded != null ? loaded : new GameData();
			dataReadOnly = new GameDataReadOnly(data);
		}

		public void Save()
		{
			IDataStore store = DataStoreService.GameState();
			store.SetValue(key_GameData, data.SerializeJSON().ToString());
			store.Save();
		}

		void changed(DataChangedReason reason)
		{
			Save();
			raise(reason);
		}

		void raise(DataChangedReason reason)
		{
			if (OnDataChanged != null) {
				OnDataChanged(reason);
			}
		}

		#endregion

		#region Energy

		/// <summary>Adds energy up to the current maximum.</summary>
		public void AddEnergy(int count)
		{
			data.EnergyCount = Math.Min(data.EnergyCount + count, data.CurrentMaxEnergy);
			changed(DataChangedReason.ENERGY_CHANGE);
		}

		public bool CanUseEnergy(int count)
		{
			return data.EnergyCount >= count;
		}

		/// <summary>
		/// False, and nothing used, when there is not enough energy. Using energy when full starts
		/// the refill period now.
		/// </summary>
		public bool UseEnergy(int count)
		{
			if (!CanUseEnergy(count)) {
				return false;
			}
			if (data.IsEnergyMaxedOut) {
				data.EnergyLastEarnTime = DateTime.UtcNow;
			}
			data.EnergyCount -= count;
			changed(DataChangedReason.ENERGY_CHANGE);
			return true;
		}

		/// <summary>
		/// One refill step: adds energy up to the maximum and restarts the period now, also when
		/// energy is already full.
		/// </summary>
		public void EarnEnergyWithTime(int count)
		{
			data.EnergyCount = Math.Min(data.EnergyCount + count, data.CurrentMaxEnergy);
			data.EnergyLastEarnTime = DateTime.UtcNow;
			changed(DataChangedReason.ENERGY_CHANGE);
		}

		public void IncreaseMaxEnergy(int count)
		{
			data.CurrentMaxEnergy = Math.Min(data.CurrentMaxEnergy + count, EnergyEarnWithTime.FinalMaxEnergy);
			changed(DataChangedReason.ENERGY_CHANGE);
		}

		/// <summary>UTC time of the next refill step.</summary>
		public DateTime NextEnergyEarnTime {
			get { return data.EnergyLastEarnTime.Add(EnergyEarnWithTime.EnergyEarnTimespan); }
		}

		/// <summary>UTC time at which energy is full again; now if it is full.</summary>
		public DateTime NextEnergyFullTime {
			get {
				if (data.IsEnergyMaxedOut) {
					return DateTime.UtcNow;
				}
				int missing = data.CurrentMaxEnergy - data.EnergyCount;
				return data.EnergyLastEarnTime.Add(TimeSpan.FromTicks(EnergyEarnWithTime.EnergyEarnTimespan.Ticks * missing));
			}
		}

		#endregion

		#region Diamonds and unlocks

		public void PurchasedDiamonds(int count)
		{
			data.PurchasedDiamonds += count;
			changed(DataChangedReason.DIAMOND_CHANGE);
		}

		public void EarnedExtraDiamonds(int count)
		{
			data.ExtraDiamonds += count;
			changed(DataChangedReason.DIAMOND_CHANGE);
		}

		/// <summary>Refused (false, nothing spent) when the balance is smaller than the amount.</summary>
		public bool SpendDiamonds(int count)
		{
			if (count < 0 || count > data.Diamonds) {
				Debug.LogWarningFormat("Can't spend {0} diamonds, the balance is {1}", count, data.Diamonds);
				return false;
			}
			data.DiamondsSpent += count;
			changed(DataChangedReason.DIAMOND_CHANGE);
			return true;
		}

		public void UnlockSolution(string levelName)
		{
			if (data.UnlockSolution(levelName)) {
				changed(DataChangedReason.ALL);
			}
		}

		public void UnsetNewUserFlag()
		{
			data.IsNewUser = false;
			changed(DataChangedReason.ALL);
		}

		#endregion

		#region Wheel of fortune

		public DateTime NextWheelSpin {
			get { return data.WheelLastSpinTime.Add(WheelUnlockWithTime.SpinInterval); }
		}

		public bool WheelUnlocked {
			get { return DateTime.UtcNow >= NextWheelSpin; }
		}

		public void UnlockWheelOfFortune()
		{
			data.WheelLastSpinTime = DateTime.UtcNow.Subtract(WheelUnlockWithTime.SpinInterval);
			changed(DataChangedReason.ALL);
		}

		/// <summary>Records a spin of the wheel: the next one is a spin interval from now.</summary>
		public void RecordWheelSpin()
		{
			data.WheelLastSpinTime = DateTime.UtcNow;
			changed(DataChangedReason.ALL);
		}

		#endregion

		#region Games, achievements and scores

		public void RecordGameSession(string levelName, bool completed, int diamonds, int stars, int moveCount, float playTime)
		{
			data.RecordGameSession(levelName, completed, diamonds, stars, moveCount, playTime);
			changed(DataChangedReason.GAME_SESSION);
		}

		public int getAchievementStep(string achievementId)
		{
			int step;
			data.Achievements.TryGetValue(achievementId, out step);
			return step;
		}

		/// <summary>Keeps the larger of the stored and the given step.</summary>
		public void setAchievementStep(string achievementId, int step)
		{
			if (step > getAchievementStep(achievementId)) {
				data.Achievements[achievementId] = step;
				changed(DataChangedReason.ALL);
			}
		}

		public void resetAchievements()
		{
			data.Achievements.Clear();
			changed(DataChangedReason.ALL);
		}

		/// <summary>Keeps the larger of the stored and the given score.</summary>
		public void setScore(string scoreId, long score)
		{
			long stored;
			if (!data.Scores.TryGetValue(scoreId, out stored) || score > stored) {
				data.Scores[scoreId] = score;
				changed(DataChangedReason.ALL);
			}
		}

		#endregion

		/// <summary>
		/// Three-way merge of another copy (e.g. the server's) into the live data, baseData being
		/// their common ancestor.
		/// </summary>
		public void Merge(GameData baseData, GameData otherData)
		{
			data.Merge(baseData, otherData);
			changed(DataChangedReason.ALL);
		}
	}
}
