/*
 * The game's ads service over the Heyzap SDK: starts the SDK, fetches and shows interstitial and
 * rewarded video ads, and tells the caller of a rewarded ad whether it was watched to its end.
 */
using System;
using Garvetra.Unity;
using Heyzap;
using UnityEngine;

public class HeyzapAds : GarvetraBehaviourSingleton<HeyzapAds>
{
	const string publisherId = "YOUR_HEYZAP_PUBLISHER_ID";

	Action rewardedOnSkip;
	Action rewardedOnDone;

	void Awake()
	{
		hideInEditor();
		Heyzap.HeyzapAds.Start(publisherId, Heyzap.HeyzapAds.FLAG_NO_OPTIONS);
		HZIncentivizedAd.SetDisplayListener(incentivizedListener);
		HZInterstitialAd.Fetch();
		HZIncentivizedAd.Fetch();
	}

	public void ShowInterstitial()
	{
		if (HZInterstitialAd.IsAvailable()) {
			HZInterstitialAd.Show();
		}
		HZInterstitialAd.Fetch();
	}

	public void FetchRewarded()
	{
		if (!HZIncentivizedAd.IsAvailable()) {
			HZIncentivizedAd.Fetch();
		}
	}

	public bool HasRewarded()
	{
		return HZIncentivizedAd.IsAvailable();
	}

	/// <summary>
	/// Plays a rewarded video; exactly one of the two is called: onDone when it was watched to the
	/// end, onSkip when it was skipped, failed or no ad was ready.
	/// </summary>
	public void ShowRewarded(Action onSkip, Action onDone)
	{
		if (!HZIncentivizedAd.IsAvailable()) {
			HZIncentivizedAd.Fetch();
			if (onSkip != null) {
				onSkip();
			}
			return;
		}
		rewardedOnSkip = onSkip;
		rewardedOnDone = onDone;
		HZIncentivizedAd.Show();
	}

	void incentivizedListener(string state, string tag)
	{
		switch (state) {
			case "incentivized_result_complete":
				finishRewarded(rewardedOnDone);
				break;
			case "incentivized_result_incomplete":
			case "failed":
				finishRewarded(rewardedOnSkip);
				break;
			case "hide":
				HZIncentivizedAd.Fetch();
				break;
		}
	}

	void finishRewarded(Action callback)
	{
		rewardedOnSkip = null;
		rewardedOnDone = null;
		if (callback != null) {
			callback();
		}
	}
}
