/*
 * Drives an ad test screen through the AdsManager singleton: each frame it enables each button
 * only while its ad is ready, and its public methods show ads or toggle the banner.
 */
using UnityEngine;
using UnityEngine.UI;

public class AdsTest : MonoBehaviour {

	public Button bannerButton;
	public Button interstitialButton;
	public Button rewardedButton;

	public void ToggleBanner()
	{
		if (AdsManager.Instance.IsBannerVisible) {
			AdsManager.Instance.HideBanner ();
		} else {
			AdsManager.Instance.ShowBanner ();
		}
	}

	public void ShowInterstitial()
	{
		AdsManager.Instance.ShowInterstitial ();
	}

	public void ShowRewarded()
	{
		AdsManager.Instance.ShowRewarded ();
	}

	void Update()
	{
		// Polled every frame, so a button turns non-interactive as soon as its ad stops being
		// ready.
		bannerButton.interactable = AdsManager.Instance.IsBannerReady;
		interstitialButton.interactable = AdsManager.Instance.IsInterstitialReady;
		rewardedButton.interactable = AdsManager.Instance.IsRewardedReady;
	}

	public void ShowTestSuite(){
		Debug.LogWarning ("MEDIATION TEST SUITE WILL NOT BE SHOWN: That has been removed from project.");
		return;
	}

}
