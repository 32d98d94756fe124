// Stand-in for Google Mobile Ads (the ad service): LoadAd raises OnAdLoaded (OnAdFailedToLoad for an
// empty ad unit id); Show raises opening then closed; a rewarded video also raises OnAdRewarded.
using System;
using System.Collections.Generic;

namespace GoogleMobileAds.Api
{
    public enum AdPosition { Bottom }

    public class AdSize
    {
        public static readonly AdSize Banner = new AdSize();
        public static readonly AdSize SmartBanner = new AdSize();
    }

    public class AdFailedToLoadEventArgs : EventArgs
    {
        public string Message { get; set; }
    }

    public class Reward : EventArgs
    {
        public string Type { get; set; }
        public double Amount { get; set; }
    }

    public class AdRequest
    {
        public class Builder
        {
            /// <summary>
            /// The device id is ignored, while the real builder marks requests from that device as
            /// test requests.
            /// </summary>
            public Builder AddTestDevice(string deviceId) { return this; }
            public AdRequest Build() { return new AdRequest(); }
        }
    }

    public static class MobileAds
    {
        public static void Initialize(string appId) { Console.WriteLine("ADS: initialized " + appId); }
    }

    public class AdBase
    {
        protected string unitId;
        protected bool loaded;
        public event EventHandler<EventArgs> OnAdLoaded;
        public event EventHandler<AdFailedToLoadEventArgs> OnAdFailedToLoad;
        public event EventHandler<EventArgs> OnAdOpening;
        public event EventHandler<EventArgs> OnAdClosed;
        public event EventHandler<EventArgs> OnAdLeavingApplication;

        protected void Load(string id)
        {
            loaded = !string.IsNullOrEmpty(id);
            // The load events fire at once, inside LoadAd. The real SDK loads over the network and
            // raises them later.
            if (loaded) OnAdLoaded?.Invoke(this, EventArgs.Empty);
            else OnAdFailedToLoad?.Invoke(this, new AdFailedToLoadEventArgs { Message = "No ad unit id" });
        }

        protected void Open()
        {
            Console.WriteLine("ADS: showing " + GetType().Name + " " + unitId);
            OnAdOpening?.Invoke(this, EventArgs.Empty);
        }

        protected void Close()
        {
            loaded = false;
            OnAdClosed?.Invoke(this, EventArgs.Empty);
        }

        public bool IsLoaded() { return loaded; }
    }

    public class BannerView : AdBase
    {
        public bool IsVisible { get; private set; }
        public BannerView(string adUnitId, AdSize adSize, AdPosition position) { unitId = adUnitId; }
        public void LoadAd(AdRequest request) { Load(unitId); }
        public void Show() { IsVisible = true; }
        public void Hide() { IsVisible = false; }
    }

    public class InterstitialAd : AdBase
    {
        public InterstitialAd(string adUnitId) { unitId = adUnitId; }
        public void LoadAd(AdRequest request) { Load(unitId); }

        public void Show()
        {
            Open();
            Close();
        }

        public void Destroy() { loaded = false; }
    }

    public class RewardBasedVideoAd : AdBase
    {
        public static RewardBasedVideoAd Instance { get; } = new RewardBasedVideoAd();
        public event EventHandler<Reward> OnAdRewarded;

        public void LoadAd(AdRequest request, string adUnitId)
        {
            unitId = adUnitId;
            Load(adUnitId);
        }

        public void Show()
        {
            Open();
            // Every view pays a fixed reward of one "coins". The real SDK reports the type and
            // amount set for the ad unit.
            OnAdRewarded?.Invoke(this, new Reward { Type = "coins", Amount = 1 });
            Close();
        }
    }
}
