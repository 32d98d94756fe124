/*
 * Exercises the store, ads, reward-card and analytics paths of a booted game, driving it through
 * the Game and Host helpers and checking UI text, singleton state and PlayerPrefs. Tests set up
 * with Game.Boot or Game.Reset and load scenes through Open. A purchase goes through only after
 * UnityPurchasing.ApproveNextPurchaseForTests is called; without it, the purchase ends in the
 * failure alert. The GAME_PLATFORM and GAME_DEBUG_BUILD environment variables switch platform and
 * build behaviour inside a test.
 */
using System;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.SceneManagement;
using Xunit;

public class StoreTests
{
    /// <summary>
    /// Loads the scene, then steps two frames before returning, so later name lookups run after
    /// those frames.
    /// </summary>
    static void Open(string scene)
    {
        SceneManager.LoadScene(scene);
        Game.Frames(2);
    }

    [Fact]
    public void AnUnpaidPurchaseShowsTheErrorAlertAndHidesTheLoading()
    {
        Game.Boot();
        Open("RemoveAds");
        Host.Command("tap Week");
        Assert.Equal("Purchase failed", AlertManager.Instance.titleLabel.text);
        Assert.True(AlertManager.Instance.alert.activeSelf);
        Assert.False(LoadingController.Instance.IsLoading);
        Assert.False(IAPManager.Instance.IsSubscribed);
    }

    [Fact]
    public void APaidCoinsPackGivesTheCardsCoins()
    {
        Game.Boot();
        Open("Kits");
        Assert.Equal("$0.99", GameObject.Find("CoinsPackPrice").GetComponent<TMPro.TextMeshProUGUI>().text);
        // Kits is opened a second time after saving the token, so the purchase runs in a scene
        // loaded with the token in place.
        APIBase.saveAppToken("token");
        Open("Kits");
        UnityPurchasing.ApproveNextPurchaseForTests();
        Host.Command("tap CoinsPackButton");
        Assert.Equal(50, PlayerPrefs.GetInt("coins"));
    }

    [Fact]
    public void APaidSubscriptionRemovesAdsAndIsFoundAgainAtTheNextStart()
    {
        Game.Boot();
        Assert.True(GameObject.Find("RemoveAds").activeSelf);
        UnityPurchasing.ApproveNextPurchaseForTests();
        IAPManager.Instance.BuyProduct(IAPManager.SUBSCRIPTION_MONTH);
        Assert.True(IAPManager.Instance.IsSubscribed);
        Assert.Null(GameObject.Find("RemoveAds"));
        Assert.False(AdsManager.Instance.IsInterstitialReady);
        Assert.False(AdsManager.Instance.IsRewardedReady);
        // While subscribed, both show calls are expected to finish without an ad. The interstitial
        // callback adds 1, and the rewarded callback adds 1 only for a null reward, so completions
        // reaches 2.
        int completions = 0;
        AdsManager.Instance.ShowInterstitial(() => completions++);
        AdsManager.Instance.ShowRewarded(reward => completions += reward == null ? 1 : 0);
        Assert.Equal(2, completions);
        Assert.True(AudioManager.Instance.IsPlaying(AudioManager.BACKGROUND_TRACK));

        // Zeroing this stored flag before the restart checks that the subscription is found again
        // at the next start, not read back from this key.
        PlayerPrefs.SetInt("active_subscription", 0);
        Game.Restart();
        Assert.True(IAPManager.Instance.IsSubscribed);
        Assert.Null(GameObject.Find("RemoveAds"));
    }

    [Fact]
    public void GetCoinsCardsRewardThenLockUntilTheCooldownEnds()
    {
        Game.Boot();
        Open("Kits");
        var rate = GameObject.Find("RateGame").GetComponent<GetCoinsCard>();
        string output = Game.Console(() => Host.Command("tap RateGameButton"));
        Assert.Contains("OPEN URL: market://details?id=com.fendania.superpadstiles", output);
        Assert.Equal(20, PlayerPrefs.GetInt("coins"));
        Assert.True(rate.IsLocked);
        // The cooldown label may read 30:00 or 29:59, since up to a second can pass between the
        // tap and this check.
        Assert.Matches("^(30:00|29:59)$", rate.timerLabel.text);
        Assert.False(GameObject.Find("RateGameButton").GetComponent<UnityEngine.UI.Button>().interactable);

        // Backdating the timestamp by 1801 seconds, one past 30 minutes, and waiting 1.1 seconds
        // lets the card's timer treat the cooldown as over.
        PlayerPrefs.SetString("RateGame_timestamp", DateTime.Now.AddSeconds(-1801).ToBinary().ToString());
        Host.Wait(1.1f, false);
        Assert.False(rate.lockedContainer.activeSelf);

        Host.Command("tap RewardedVideoButton");
        Game.Frames(1);
        // Coins go from 20 to 30, so the rewarded video pays 10.
        Assert.Equal(30, PlayerPrefs.GetInt("coins"));
    }

    [Fact]
    public void EverySecondInterstitialOfADebugBuildIsTheCustomOne()
    {
        Game.Reset();
        Environment.SetEnvironmentVariable("GAME_PLATFORM", "IPhonePlayer");
        Assert.Contains("ADS: initialized ca-app-pub-3940256099942544~1458002511", Game.Console(Host.Boot));
        // Debug mode is set after boot. The first interstitial completes within two frames without
        // a custom controller, and the second shows the custom one and completes only when closed.
        Environment.SetEnvironmentVariable("GAME_DEBUG_BUILD", "1");
        int completions = 0;
        AdsManager.Instance.ShowInterstitial(() => completions++);
        Game.Frames(2);
        Assert.Equal(1, completions);
        Assert.Null(UnityEngine.Object.FindObjectOfType<InterstitialController>());

        AdsManager.Instance.ShowInterstitial(() => completions++);
        Game.Frames(2);
        Assert.Equal("Try premium free, then $5.99 a month", GameObject.Find("InterstitialPrice").GetComponent<TMPro.TextMeshProUGUI>().text);
        Assert.Equal(1, completions);
        Host.Command("tap InterstitialClose");
        Assert.Equal(2, completions);
    }

    [Fact]
    public void AnalyticsReachFirebaseOnlyInReleaseBuilds()
    {
        Assert.Contains("FIREBASE EVENT: game_calibrate", Game.Console(Analytics.GameCalibrate));
        Environment.SetEnvironmentVariable("GAME_DEBUG_BUILD", "1");
        string debug = Game.Console(Analytics.GameCalibrate);
        // Clearing the variable keeps debug mode from carrying over into other tests.
        Environment.SetEnvironmentVariable("GAME_DEBUG_BUILD", null);
        Assert.Contains("ANALYTICS: game_calibrate", debug);
        Assert.DoesNotContain("FIREBASE", debug);
    }
}
