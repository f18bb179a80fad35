/*
 * A level's saved progress: play counters, first and last play dates and the best score. Written to
 * and read from JSON as part of GameData, and merged three-way like GameData.
 */
using System;
using Boomlagoon.JSON;

namespace GameData_ns
{
	public class LevelInfo
	{
		/// <summary>
		/// The player's bests on this level, field by field (most diamonds and stars, fewest moves,
		/// shortest time), so the diamonds it adds to the balance never go down. Null until the
		/// level is completed once.
		/// </summary>
		public Score BestScore;

		public int StartedTotal;
		public int CompletedTotal;
		public int MoveCountTotal;
		public float PlayTimeTotal;

		public DateTime FirstPlayDate = DateTime.UtcNow;
		public DateTime LastPlayDate = DateTime.UtcNow;

		public bool IsFinished {
			get { return CompletedTotal > 0; }
		}

		public float TimePerWin {
			get { return CompletedTotal > 0 ? PlayTimeTotal / CompletedTotal : 0f; }
		}

		public float TimePerPlay {
			get { return StartedTotal > 0 ? PlayTimeTotal / StartedTotal : 0f; }
		}

		public void AddGameSession(bool completed, int diamonds, int stars, int moveCount, float playTime, LevelScoreInfo scoreInfo)
		{
			StartedTotal++;
			MoveCountTotal += moveCount;
			PlayTimeTotal += playTime;
			LastPlayDate = DateTime.UtcNow;

			if (completed) {
				CompletedTotal++;
				BestScore = Score.Best(BestScore, new Score(diamonds, stars, moveCount, playTime, scoreInfo));
			}
		}

		/// <summary>
		/// Three-way merge into this copy: counters add the other copy's gain since the base, the
		/// best scores combine, the earlier first and the later last play date win.
		/// </summary>
		public void Merge(LevelInfo baseInfo, LevelInfo other)
		{
			if (baseInfo == null) {
				baseInfo = new LevelInfo();
			}

			StartedTotal += Math.Max(0, other.StartedTotal - baseInfo.StartedTotal);
			CompletedTotal += Math.Max(0, other.CompletedTotal - baseInfo.CompletedTotal);
			MoveCountTotal += Math.Max(0, other.MoveCountTotal - baseInfo.MoveCountTotal);
			PlayTimeTotal += Math.Max(0f, other.PlayTimeTotal - baseInfo.PlayTimeTotal);

			if (other.FirstPlayDate < FirstPlayDate) {
				FirstPlayDate = other.FirstPlayDate;
			}
			if (other.LastPlayDate > LastPlayDate) {
				LastPlayDate = other.LastPlayDate;
			}

			BestScore = Score.Best(BestScore, other.BestScore);
		}

		#region JSON Serialization

		public JSONObject SerializeJSON()
		{
			JSONObject ret = new JSONObject();
			if (BestScore != null) {
				ret.Add("BestScore", BestScore.SerializeJSON());
			}
			ret.Add("StartedTotal", StartedTotal);
			ret.Add("CompletedTotal", CompletedTotal);
			ret.Add("MoveCountTotal", MoveCountTotal);
			ret.Add("PlayTimeTotal", PlayTimeTotal);
			// Dates as FILETIME strings, like GameData's times.
			ret.Add("FirstPlayDate", FirstPlayDate.ToFileTimeUtc().ToString());
			ret.Add("LastPlayDate", LastPlayDate.ToFileTimeUtc().ToString());
			return ret;
		}

		public static LevelInfo DeserializeJSON(JSONObject json)
		{
			LevelInfo ret = new LevelInfo();
			if (json == null) {
				return ret;
			}

			if (json.ContainsKey("BestScore")) {
				ret.BestScore = Score.DeserializeJSON(json.GetObject("BestScore"));
			}
			if (json.ContainsKey("StartedTotal")) {
				ret.StartedTotal = (int)json.GetNumber("StartedTotal");
			}
			if (json.ContainsKey("CompletedTotal")) {
				ret.CompletedTotal = (int)json.GetNumber("CompletedTotal");
			}
			if (json.ContainsKey("MoveCountTotal")) {
				ret.MoveCountTotal = (int)json.GetNumber("MoveCountTotal");
			}
			if (json.ContainsKey("PlayTimeTotal")) {
				ret.PlayTimeTotal = (float)json.GetNumber("PlayTimeTotal");
			}
			ret.FirstPlayDate = readDate(json, "FirstPlayDate", ret.FirstPlayDate);
			ret.LastPlayDate = readDate(json, "LastPlayDate", ret.LastPlayDate);
			return ret;
		}

		static DateTime readDate(JSONObject json, string key, DateTime fallback)
		{
			long ticks;
			if (json.ContainsKey(key) && long.TryParse(json.GetString(key), out ticks)) {
				return DateTime.FromFileTimeUtc(ticks);
			}
			return fallback;
		}

		#endregion

		#region Score

		public class Score
		{
			public int Diamonds;
			public int Stars;
			public int Moves;
			public float Time;
			/// <summary>The level's score table the calculator was built with.</summary>
			public LevelScoreInfo ScoreInfo;

			public Score(int diamonds, int stars, int moves, float time, LevelScoreInfo scoreInfo)
			{
				Diamonds = diamonds;
				Stars = stars;
				Moves = moves;
				Time = time;
				ScoreInfo = scoreInfo != null ? scoreInfo : new LevelScoreInfo();
			}

			public ScoreCalculator ScoreCalculator {
				get { return new ScoreCalculator(Stars, Diamonds, Moves, Time, ScoreInfo); }
			}

			public int ScoreTotal {
				get { return ScoreCalculator.Score; }
			}

			/// <summary>
			/// Field-by-field best of two scores (either may be null); the score table comes from
			/// the one with the higher total.
			/// </summary>
			public static Score Best(Score a, Score b)
			{
				if (a == null) return b;
				if (b == null) return a;
				LevelScoreInfo info = a.ScoreTotal >= b.ScoreTotal ? a.ScoreInfo : b.ScoreInfo;
				return new Score(Math.Max(a.Diamonds, b.Diamonds), Math.Max(a.Stars, b.Stars),
				                 Math.Min(a.Moves, b.Moves), Math.Min(a.Time, b.Time), info);
			}

			public JSONObject SerializeJSON()
			{
				JSONObject ret = new JSONObject();
				ret.Add("Diamonds", Diamonds);
				ret.Add("Stars", Stars);
				ret.Add("Moves", Moves);
				ret.Add("Time", Time);
				ret.Add("ScoreInfo", ScoreInfo.SerializeJSON());
				return ret;
			}

			public static Score DeserializeJSON(JSONObject json)
			{
				if (json == null) {
					return null;
				}
				LevelScoreInfo info = json.ContainsKey("ScoreInfo") ? LevelScoreInfo.DeserializeJSON(json.GetObject("ScoreInfo")) : null;
				return new Score((int)json.GetNumber("Diamonds"), (int)json.GetNumber("Stars"),
				                 (int)json.GetNumber("Moves"), (float)json.GetNumber("Time"), info);
			}
		}

		#endregion
	}
}
