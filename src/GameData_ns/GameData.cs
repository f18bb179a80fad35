/*
 * Holds one player's saved progress: per-level records, diamond counters, energy, wheel time,
 * unlocked solutions, achievements and scores. It converts this to and from JSON and keeps keys it
 * does not recognize. Diamond and star totals are not stored; they are recomputed on each read
 * from the levels' best scores. Merge combines two copies against a common base. Merge and
 * DeserializeJSON both end by clamping energy through FixupInconsistencies. GameDataReadOnly wraps
 * an instance and forwards reads to it.
 */
using System;
using System.Collections.Generic;
using Boomlagoon.JSON;
using UnityEngine;

namespace GameData_ns
{

public class GameData
{
	public Dictionary<string, LevelInfo> Levels = new Dictionary<string, LevelInfo>();
	
	public int ExtraDiamonds = 0;
	public int PurchasedDiamonds = 0;
	public int DiamondsSpent = 0;
	
	public int EnergyCount = EnergyEarnWithTime.InitialMaxEnergy;
	public int CurrentMaxEnergy = EnergyEarnWithTime.InitialMaxEnergy;
	public DateTime EnergyLastEarnTime = DateTime.UtcNow;

	/// <summary>
	/// A new profile starts with its last wheel spin one day in the past.
	/// </summary>
	public DateTime WheelLastSpinTime = DateTime.UtcNow.Subtract(TimeSpan.FromDays(1));
	
	public bool IsNewUser = true;

	public List<string> UnlockedSolutions = new List<string>(50);
	
	public Dictionary<string, int> Achievements = new Dictionary<string, int>();
	public Dictionary<string, long> Scores = new Dictionary<string, long>();
	
	public bool IsEnergyMaxedOut {
		get { return EnergyCount >= CurrentMaxEnergy; }
	}
	
	/// <summary>
	/// Skips null levels and levels without a best score. Example: best-score diamonds 3 and 2,
	/// purchased 10, extra 1, spent 4 gives 12.
	/// </summary>
	public int Diamonds {
		get {
			int runningDiamonds = 0;

			foreach(LevelInfo level in Levels.Values){
				if(level == null || level.BestScore == null)
					continue;

				runningDiamonds+=level.BestScore.Diamonds;
			}
			
			runningDiamonds+=PurchasedDiamonds + ExtraDiamonds - DiamondsSpent;
			return runningDiamonds;
		}
	}
	
	public int TotalStars {
		get {
			int runningStars = 0;
			
			foreach(LevelInfo level in Levels.Values){
				if(level == null || level.BestScore == null)
					continue;
				
				runningStars+=level.BestScore.Stars;
			}
			
			return runningStars;
		}
	}
	
	public LevelInfo GetLevel(string levelName)
	{
		LevelInfo ret = null;
		Levels.TryGetValue(levelName, out ret);
		return ret;
	}
	
	/// <summary>
	/// Appends the keys to the caller's list without clearing it first.
	/// </summary>
	public void GetLevels(ref List<string> levels) 
	{
		foreach(string level in Levels.Keys)
			levels.Add(level);
	}
	
	/// <summary>
	/// Scans level names "1", "2", and so on, and returns the first index with no record or with
	/// CompletedTotal 0. For example, if 1 and 2 are completed and 3 is missing, it returns 3. It
	/// falls back to 1 only when 1 through 9999 are all completed.
	/// </summary>
	public int GetNextLevel()
	{
		for (int levelIndex = 1; levelIndex < 10000; levelIndex++) {
			LevelInfo levelInfo = null;
			if (Levels.TryGetValue(levelIndex.ToString(), out levelInfo)) {
				if (levelInfo.CompletedTotal > 0) {
					continue;
				}
				return levelIndex;
			} else {
				return levelIndex;
			}
		}
		return 1;
	}
	
	/// <summary>
	/// A level seen for the first time gets a fresh record stamped with the current UTC time. The
	/// indexer assignment is what stores a new record in Levels.
	/// </summary>
	public void RecordGameSession(string levelName, bool completed, int diamonds, int stars, int moveCount, float playTime)
	{
		LevelInfo levelInfo;
		if (!Levels.TryGetValue(levelName, out levelInfo)) {
			levelInfo = new LevelInfo();
			levelInfo.FirstPlayDate = System.DateTime.UtcNow;
		}
		levelInfo.AddGameSession(completed, diamonds, stars, moveCount, playTime, ScoreCalculator.GetScoreInfo(levelName));
		Levels[levelName] = levelInfo;
	}
	
	/// <summary>
	/// Returns true only on the first unlock, so the list holds each level name once.
	/// </summary>
	public bool UnlockSolution(string levelName)
	{
		if (!UnlockedSolutions.Contains(levelName)) {
			UnlockedSolutions.Add(levelName);
			return true;
		}
		return false;
	}	
	

	#region Merge

	/// <summary>
	/// Three-way merge: this instance is updated in place with what mergeData changed relative to
	/// baseData.
	/// </summary>
	public void Merge(GameData baseData, GameData mergeData)
	{
		// A null base counts as an empty profile, so every value in mergeData is treated as growth
		// from zero.
		if (baseData == null) {
			baseData = new GameData();
		}
		
		// levels
		foreach(var entry in mergeData.Levels) {
			LevelInfo baseLevelInfo = null;
			if (!baseData.Levels.TryGetValue(entry.Key, out baseLevelInfo)) {
				baseLevelInfo = new LevelInfo();
			}
			LevelInfo levelInfo = null;
			// A level present in both copies is merged field by field against the base record. A
			// level only in mergeData is taken as is.
			if (Levels.TryGetValue(entry.Key, out levelInfo)) {
				levelInfo.Merge(baseLevelInfo, entry.Value);
			} else {
				Levels[entry.Key] = entry.Value;
			}
		}

		// achievements
		foreach(var entry in mergeData.Achievements) {
			if (Achievements.ContainsKey(entry.Key)) {
				int baseFound;
				if (!baseData.Achievements.TryGetValue(entry.Key, out baseFound)) {
					baseFound = 0;
				}
				// Adds the other copy's change since the base. Example: base 3, this 5, merge 4
				// gives 5 + (4 - 3) = 6. Counts are not clamped, so a lower merge value lowers the
				// result.
				Achievements[entry.Key] += entry.Value - baseFound;
			} else {
				Achievements.Add(entry.Key, entry.Value); 
			}
		}

		// scores
		foreach(var entry in mergeData.Scores) {
			if (Scores.ContainsKey(entry.Key)) {
				long baseFound;
				if (!baseData.Scores.TryGetValue(entry.Key, out baseFound)) {
					baseFound = 0;
				}
				Scores[entry.Key] += entry.Value - baseFound;
			} else {
				Scores.Add(entry.Key, entry.Value); 
			}
		}
		
		// diamonds
		PurchasedDiamonds += Math.Max(0, mergeData.PurchasedDiamonds - baseData.PurchasedDiamonds);
		// Like PurchasedDiamonds above, each counter adds only the other copy's growth over the
		// base, and a drop counts as zero. Example: base 10, merge 15, this 12 gives 17.
		ExtraDiamonds += Math.Max(0, mergeData.ExtraDiamonds - baseData.ExtraDiamonds);
		DiamondsSpent += Math.Max(0, mergeData.DiamondsSpent - baseData.DiamondsSpent);
		
		PurchasedDiamonds = Math.Max(PurchasedDiamonds, 0);
		ExtraDiamonds = Math.Max(ExtraDiamonds, 0);
		DiamondsSpent = Math.Max(DiamondsSpent, 0);
		
		// energy
		if (mergeData.CurrentMaxEnergy > CurrentMaxEnergy) {
			// The higher maximum wins, but it stays capped at FinalMaxEnergy.
			CurrentMaxEnergy = mergeData.CurrentMaxEnergy;
		}
		CurrentMaxEnergy = Math.Min(CurrentMaxEnergy, EnergyEarnWithTime.FinalMaxEnergy);
		
		// Energy count travels with its earn time: whichever copy earned more recently supplies
		// both.
		if (mergeData.EnergyLastEarnTime > EnergyLastEarnTime) {
			EnergyLastEarnTime = mergeData.EnergyLastEarnTime;
			EnergyCount = mergeData.EnergyCount;
		}

		// free spin
		if(mergeData.WheelLastSpinTime > WheelLastSpinTime) {
			WheelLastSpinTime = mergeData.WheelLastSpinTime;
		}
		
		// The profile stays new only if both copies are new.
		IsNewUser = IsNewUser && mergeData.IsNewUser;
		
		// unknown data
		foreach(KeyValuePair<string, JSONValue> entry in mergeData.unknownData) {
			// When both copies carry the same unknown key, this instance's value is kept.
			if (!unknownData.ContainsKey(entry.Key)) {
				unknownData.Add(entry.Key, entry.Value);
			}
		}
		
		// normalize data
		FixupInconsistencies();
	}
	
	/// <summary>
	/// Caps the maximum at FinalMaxEnergy and the count at that maximum. An earn time later than
	/// now is pulled back to now.
	/// </summary>
	public void FixupInconsistencies()
	{
		CurrentMaxEnergy = Math.Min(CurrentMaxEnergy, EnergyEarnWithTime.FinalMaxEnergy);
		EnergyCount = Math.Min(EnergyCount, CurrentMaxEnergy);
		
		if (System.DateTime.Compare(EnergyLastEarnTime, System.DateTime.UtcNow) > 0) {
			EnergyLastEarnTime = System.DateTime.UtcNow;
		}
	}
	
	#endregion // Merge

	#region JSON Serialization

	/// <summary>
	/// JSON keys not read into fields at load time. SerializeJSON writes them out before the known
	/// fields.
	/// </summary>
	private Dictionary<string, JSONValue> unknownData = new Dictionary<string, JSONValue>();

	public JSONObject SerializeJSON()
	{
		JSONObject ret = new JSONObject();
		
		// store the original unknown data
		foreach(KeyValuePair<string, JSONValue> entry in unknownData) {
			ret.Add(entry.Key, entry.Value);
		}
		
		// then save known fields
		JSONObject levelsObject = new JSONObject();
		foreach(KeyValuePair<string, LevelInfo> entry in Levels) {
			levelsObject.Add(entry.Key, new JSONValue(entry.Value.SerializeJSON()));
		}
		ret.Add("Levels", levelsObject);
		
		ret.Add("PurchasedDiamonds", new JSONValue(PurchasedDiamonds));
		ret.Add("ExtraDiamonds", new JSONValue(ExtraDiamonds));		
		ret.Add("DiamondsSpent", new JSONValue(DiamondsSpent));
		
		ret.Add("MaxEnergy", new JSONValue(CurrentMaxEnergy));
		ret.Add("EnergyCount", new JSONValue(EnergyCount));
		// Times are saved as a decimal string of the Windows file time (100-ns intervals since
		// 1601 UTC). DeserializeJSON reads them back with long.TryParse and FromFileTimeUtc.
		ret.Add("EnergyLastEarnTime", new JSONValue(EnergyLastEarnTime.ToFileTimeUtc().ToString()));

		ret.Add("WheelLastSpinTime", new JSONValue(WheelLastSpinTime.ToFileTimeUtc().ToString()));
		
		JSONArray unlockedSolutionsArray = new JSONArray();
		foreach(string levelName in UnlockedSolutions) {
			unlockedSolutionsArray.Add(new JSONValue(levelName));
		}
		ret.Add("UnlockedSolutions", unlockedSolutionsArray);
		
		JSONObject achievementsObject = new JSONObject();
		foreach(string achievementId in Achievements.Keys) {
			achievementsObject.Add(achievementId, new JSONValue(Achievements[achievementId]));
		}
		ret.Add("Achievements", achievementsObject);
		
		JSONObject scoresObject = new JSONObject();
		foreach(string scoreId in Scores.Keys) {
			scoresObject.Add(scoreId, new JSONValue(Scores[scoreId]));
		}
		ret.Add("Scores", scoresObject);
	
		
		
		ret.Add("IsNewUser", new JSONValue(IsNewUser));
		
		return ret;
	}
	
	/// <summary>
	/// Returns null for null input. Energy and time keys that are absent or unparsable keep the
	/// constructor defaults; a parse failure is also logged. The json object is modified: the
	/// listed known keys are removed before the remaining keys are kept as unknown data.
	/// </summary>
	public static GameData DeserializeJSON(JSONObject json) 
	{
		if (json == null) {
			return null;
		}
		
		var ret = new GameData();
		
		// Levels
		JSONObject levelsObject = json.GetObject("Levels");
		if (levelsObject != null) {
			foreach(KeyValuePair<string, JSONValue> kvp in levelsObject) {
				// Each level entry is rebuilt through LevelInfo.DeserializeJSON.
				ret.Levels.Add(kvp.Key, LevelInfo.DeserializeJSON(kvp.Value.Obj));
			}
		}
		
		// Misc fields are values
		ret.PurchasedDiamonds = (int)json.GetNumber("PurchasedDiamonds");
		ret.ExtraDiamonds = (int)json.GetNumber("ExtraDiamonds");
		ret.DiamondsSpent = (int)json.GetNumber("DiamondsSpent");
		
		if (json.ContainsKey("MaxEnergy")) {
			ret.CurrentMaxEnergy = (int)json.GetNumber("MaxEnergy");
		}
		if (json.ContainsKey("EnergyCount")) {
			ret.EnergyCount = (int)json.GetNumber("EnergyCount");
		} 
		if (json.ContainsKey("EnergyLastEarnTime")) {
			long ticks = 0;
			if(long.TryParse(json.GetString("EnergyLastEarnTime"), out ticks)) {
				ret.EnergyLastEarnTime = System.DateTime.FromFileTimeUtc(ticks); 
			} else {
				Debug.LogError("Couldn't parse EnergyLastEarnTime in GameData JSON");
			}
		} 
		if (json.ContainsKey("WheelLastSpinTime")) {
			long ticks = 0;
			if(long.TryParse(json.GetString("WheelLastSpinTime"), out ticks)) {
				ret.WheelLastSpinTime = System.DateTime.FromFileTimeUtc(ticks); 
			} else {
				Debug.LogError("Couldn't parse WheelLastSpinTime in GameData JSON");
			}
		} 

		if (json.ContainsKey("UnlockedSolutions")) {
			JSONArray unlockedSolutionsArray = json.GetArray("UnlockedSolutions");
			foreach(JSONValue unlockedSolutionValue in unlockedSolutionsArray) {
				ret.UnlockedSolutions.Add(unlockedSolutionValue.Str);
			}
		}
		if (json.ContainsKey("Achievements")) {
			JSONObject achievementsObject = json.GetObject("Achievements");
			foreach(KeyValuePair<string, JSONValue> kvp in achievementsObject) {
				ret.Achievements.Add(kvp.Key, (int)kvp.Value.Number);
			}
		}
		if (json.ContainsKey("Scores")) {
			JSONObject scoresObject = json.GetObject("Scores");
			foreach(KeyValuePair<string, JSONValue> kvp in scoresObject) {
				ret.Scores.Add(kvp.Key, (long)kvp.Value.Number);
			}
		}
		if (json.ContainsKey("IsNewUser")) {
			ret.IsNewUser = json.GetBoolean("IsNewUser");
		}
		
		// Get rid of the known fields
		json.Remove("Levels");
		json.Remove("PurchasedDiamonds");
		json.Remove("ExtraDiamonds");
		json.Remove("DiamondsSpent");
		json.Remove("MaxEnergy");
		json.Remove("EnergyCount");
		json.Remove("EnergyLastEarnTime");
		json.Remove("WheelLastSpinTime");
		json.Remove("UnlockedSolutions");
		json.Remove("Achievements");
		json.Remove("IsNewUser");
		
		// And save the rest for later
		foreach(KeyValuePair<string, JSONValue> kvp in json) {
			ret.unknownData.Add(kvp.Key, kvp.Value);
		}
		
		// normalize data
		ret.FixupInconsistencies();
		
		return ret;
	}
	
	#endregion // JSON Serialization
}

/// <summary>
/// Read-only view over one GameData. It holds a reference, so reads reflect later changes to the
/// wrapped instance.
/// </summary>
public class GameDataReadOnly
{
	private GameData data;
	public GameDataReadOnly(GameData gameData) {
		data = gameData;
	}

	public string GetEnergyRichText (int fakeOffset = 0)
	{
		// The offset changes only the shown count. Example: count 2, offset 1, max 5 gives "3"
		// followed by a grey "/5".
		return string.Format("{0}<color=#707070>/{1}</color>", data.EnergyCount + fakeOffset, data.CurrentMaxEnergy);
	}

	public int CurrentMaxEnergy {
		get {
			return this.data.CurrentMaxEnergy;
		}
	}

	public int EnergyCount {
		get {
			return this.data.EnergyCount;
		}
	}

	public DateTime EnergyLastEarnTime {
		get {
			return this.data.EnergyLastEarnTime;
		}
	}

	public bool IsEnergyMaxedOut {
		get {
			return this.data.IsEnergyMaxedOut;
		}
	}

	public DateTime WheelLastSpinTime {
		get {
			return this.data.WheelLastSpinTime;
		}
	}

	public int Diamonds {
		get {
			return this.data.Diamonds;
		}
	}
	
	public int TotalStars {
		get {
			return this.data.TotalStars;
		}
	}
	
	public bool IsNewUser {
		get {
			return data.IsNewUser;
		}
	}

	/// <summary>
	/// Returns null for an unknown level; otherwise it builds a new wrapper on each call.
	/// </summary>
	public LevelInfoReadOnly GetLevel(string levelName) {
		LevelInfo level = data.GetLevel(levelName);
		if (level == null) {
			return null;
		}
		return new LevelInfoReadOnly(level);
	}
	
	public void GetLevels(ref List<string> levels) {
		data.GetLevels(ref levels);
	}
	
	public int GetNextLevel()
	{
		return data.GetNextLevel();
	}

	public JSONObject SerializeJSON() {
		return data.SerializeJSON();
	}
	
	public bool IsSolutionUnlocked(string levelName) {
		return data.UnlockedSolutions.Contains(levelName);
	}
}
}
