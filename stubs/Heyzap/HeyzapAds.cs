/*
 * Stand-in for the Heyzap SDK's HeyzapAds (namespace Heyzap). Not rebuilt: Start only records that
 * the SDK started; the mediation test suite is only logged.
 */
using UnityEngine;

namespace Heyzap
{
	public static class HeyzapAds
	{
		public const int FLAG_NO_OPTIONS = 0;

		public static bool IsStarted { get; private set; }

		public static void Start(string publisherId, int options)
		{
			IsStarted = true;
		}

		public static void ShowMediationTestSuite()
		{
			Debug.Log("Heyzap stand-in: mediation test suite");
		}
	}
}
