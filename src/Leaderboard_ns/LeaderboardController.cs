/*
 * Achievements and leaderboards: the game keeps every achievement step and best score in the
 * player's data and reports them to the platform's game services while signed in.
 */
using Garvetra.Unity;
using GameData_ns;
using Platform;
using UnityEngine;

namespace Leaderboard_ns
{
	public class LeaderboardController : GarvetraBehaviourSingleton<LeaderboardController>
	{
		/// <summary>Step recorded for an achievement that is unlocked at once rather than stepped.</summary>
		const int unlockedStep = 1;

		void Awake()
		{
			hideInEditor();
		}

		public bool Authenticated {
			get { return GameServices.IsAuthenticated; }
		}

		public void SignIn()
		{
			GameServices.Authenticate(success => {
				Debug.LogFormat("Game services sign-in: {0}", success);
			});
		}

		public void ShowAchievements()
		{
			GameServices.ShowAchievementsUI();
		}

		public void ShowLeaderboard()
		{
			GameServices.ShowLeaderboardUI();
		}

		/// <summary>Sets the step reached; a lower step than the stored one changes nothing.</summary>
		public void SetAchievementStep(string achievementId, int step)
		{
			GameDataService.Instance.setAchievementStep(achievementId, step);
			report(achievementId);
		}

		public void UnlockAchievement(string achievementId)
		{
			SetAchievementStep(achievementId, unlockedStep);
		}

		/// <summary>Adds steps to the stored step.</summary>
		public void StepAchievement(string achievementId, int steps)
		{
			SetAchievementStep(achievementId, GameDataService.Instance.getAchievementStep(achievementId) + steps);
		}

		public void SetScore(string leaderboardId, long score)
		{
			GameDataService.Instance.setScore(leaderboardId, score);
			if (Authenticated) {
				GameServices.ReportScore(leaderboardId, score);
			}
		}

		/// <summary>Forgets the achievement steps kept in the player's data (not the platform's).</summary>
		public void ResetLocalAchievements()
		{
			GameDataService.Instance.resetAchievements();
		}

		/// <summary>Takes back the steps the platform holds where they are ahead of the local ones.</summary>
		public void Merge()
		{
			if (!Authenticated) {
				return;
			}
			foreach (var entry in GameServices.AchievementSteps) {
				GameDataService.Instance.setAchievementStep(entry.Key, entry.Value);
			}
		}

		void report(string achievementId)
		{
			if (Authenticated) {
				GameServices.ReportProgress(achievementId, GameDataService.Instance.getAchievementStep(achievementId));
			}
		}
	}
}
