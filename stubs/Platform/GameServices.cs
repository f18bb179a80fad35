/*
 * Stand-in for the device's achievements and leaderboards service (Google Play Games / Game
 * Center). Not rebuilt: sign-in always succeeds with a local player; reported achievement steps
 * and scores are kept in memory (the best of each) and can be read back; the service's own UI is
 * only logged.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Platform
{
	public static class GameServices
	{
		public static readonly Dictionary<string, int> AchievementSteps = new Dictionary<string, int>();
		public static readonly Dictionary<string, long> Scores = new Dictionary<string, long>();

		public static bool IsAuthenticated { get; private set; }

		public static void Authenticate(Action<bool> onDone)
		{
			IsAuthenticated = true;
			if (onDone != null)
				onDone(true);
		}

		public static void ReportProgress(string achievementId, int steps)
		{
			int stored;
			if (!AchievementSteps.TryGetValue(achievementId, out stored) || steps > stored)
				AchievementSteps[achievementId] = steps;
		}

		public static void ReportScore(string leaderboardId, long score)
		{
			long stored;
			if (!Scores.TryGetValue(leaderboardId, out stored) || score > stored)
				Scores[leaderboardId] = score;
		}

		public static void ShowAchievementsUI()
		{
			Debug.Log("Game services stand-in: achievements");
		}

		public static void ShowLeaderboardUI()
		{
			Debug.Log("Game services stand-in: leaderboards");
		}
	}
}
