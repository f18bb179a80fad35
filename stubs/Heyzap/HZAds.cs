/*
 * Stand-in for the Heyzap SDK's ad classes HZInterstitialAd and HZIncentivizedAd (namespace
 * Heyzap). Not rebuilt: an ad is always available; a rewarded ad's Fetch reports "available" on the
 * next frame, and its Show plays the ad over the next frames, telling the display listener "show",
 * "incentivized_result_complete", then "hide", one a frame.
 */
using System.Collections;
using UnityEngine;

namespace Heyzap
{
	public static class HZInterstitialAd
	{
		public static void Fetch(string tag = null)
		{
		}

		public static bool IsAvailable(string tag = null)
		{
			return true;
		}

		public static void Show(string tag = null)
		{
			Debug.Log("Heyzap stand-in: interstitial ad shown");
		}
	}

	public static class HZIncentivizedAd
	{
		public delegate void AdDisplayListener(string state, string tag);

		static AdDisplayListener listener;

		public static void SetDisplayListener(AdDisplayListener displayListener)
		{
			listener = displayListener;
		}

		public static void Fetch(string tag = null)
		{
			HZAdPlayer.Play(tag, (s, t) => { if (listener != null) listener(s, t); }, "available");
		}

		public static bool IsAvailable(string tag = null)
		{
			return true;
		}

		public static void Show(string tag = null)
		{
			HZAdPlayer.Play(tag, (s, t) => { if (listener != null) listener(s, t); }, "show", "incentivized_result_complete", "hide");
		}
	}

	/// <summary>Stand-in helper: tells a listener the given states, one a frame, from the next frame on.</summary>
	internal static class HZAdPlayer
	{
		public static void Play(string tag, System.Action<string, string> tell, params string[] states)
		{
			CoroutineHelper.Instance.StartCoroutine(play(tag ?? "default", tell, states));
		}

		static IEnumerator play(string tag, System.Action<string, string> tell, string[] states)
		{
			foreach (string state in states)
			{
				yield return null;
				tell(state, tag);
			}
		}
	}
}
