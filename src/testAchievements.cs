/*
 * Checks achievement tracking once at start. It logs the local steps of two test achievements,
 * signs in, unlocks one, steps the other by 3 and saves. It then logs again after the step, after
 * a local reset and after Merge, so each stage can be compared in the console.
 */
using UnityEngine;

using Leaderboard_ns;
using GameData_ns;

public class testAchievements : MonoBehaviour
{
	// Use this for initialization
	void Start ()
	{
		
		Debug.Log("testID1 before step: " + GameDataService.Instance.getAchievementStep("testID1"));
		Debug.Log("testID2 before step: " + GameDataService.Instance.getAchievementStep("testID2"));

		LeaderboardController.Instance.SignIn();
		LeaderboardController.Instance.UnlockAchievement("testID1");
		LeaderboardController.Instance.StepAchievement("testID2", 3);

		GameDataService.Instance.Save();

		Debug.Log("testID1 after step: " + GameDataService.Instance.getAchievementStep("testID1"));
		Debug.Log("testID2 after step: " + GameDataService.Instance.getAchievementStep("testID2"));

		LeaderboardController.Instance.ResetLocalAchievements();
		
		Debug.Log("testID1 after reset: " + GameDataService.Instance.getAchievementStep("testID1"));
		Debug.Log("testID2 after reset: " + GameDataService.Instance.getAchievementStep("testID2"));

		// This runs after the local reset, so the last two logs show the local steps after Merge
		// next to the values after the reset.
		LeaderboardController.Instance.Merge();

		Debug.Log("testID1 after merge: " + GameDataService.Instance.getAchievementStep("testID1"));
		Debug.Log("testID2 after merge: " + GameDataService.Instance.getAchievementStep("testID2"));
	}

	// Update is called once per frame
	void Update ()
	{
		
	}
}
