/*
 * Loads a Google Mobile Ads bottom smart banner or an interstitial when the scene starts, picking
 * the iOS or Android ad unit id by platform. Start reads bannerTipe and sets exactly one of two
 * flags, then calls the matching load method. Each load method builds the ad, attaches the same
 * shared handlers and sends a request that marks test devices. When autoShow is set, the shared
 * loaded handler uses the flags to show the right ad. The public show methods expect their ad
 * object to have been created by a load first.
 */
using UnityEngine;
using GoogleMobileAds.Api;

public enum bannerTipes { BannerBottom, BannerInterstitial}
public class AdBannerManager : MonoBehaviour {
	
	BannerView bannerView;
    InterstitialAd bannerInterstitial;

	
	public string androidId, ioId;
	public bannerTipes bannerTipe;
    public bool autoLoad, autoShow;

    string adUnitId;
    /// <summary>
    /// Only one of these is set by Start, so HandleOnAdLoaded knows which ad kind it serves.
    /// </summary>
    bool smartBanner, interstitialBanner;

    void Start()
    {
        smartBanner = false;
        interstitialBanner = false;

        switch (bannerTipe) {

            case bannerTipes.BannerBottom :
                smartBanner = true;
                // Without autoLoad, the bottom banner is not created here and bannerView stays
                // null.
                if (autoLoad) loadBannerBottom();
                break;
            case bannerTipes.BannerInterstitial :
                interstitialBanner = true;
                // The interstitial is loaded whether or not autoLoad is set.
                loadBannerInterstitial();
                break;
        }
    }
    // INICIO - LOAD BANNER INTERSTITIAL
    void loadBannerInterstitial()
    {
        // Every platform other than the iPhone player, the editor included, gets the Android id.
        adUnitId = (Application.platform == RuntimePlatform.IPhonePlayer) ? ioId : androidId;
        
        bannerInterstitial = new InterstitialAd(adUnitId);
        bannerInterstitial.OnAdClosed += HandleOnAdClosed;
        bannerInterstitial.OnAdFailedToLoad += HandleOnAdFailedToLoad;
        bannerInterstitial.OnAdLeavingApplication += HandleOnAdLeavingApplication;
        bannerInterstitial.OnAdLoaded += HandleOnAdLoaded;
        bannerInterstitial.OnAdOpening += HandleOnAdOpening;

        AdRequest adRequest = new AdRequest.Builder()
            .AddTestDevice("SIMULATOR")
            .AddTestDevice(SystemInfo.deviceUniqueIdentifier)
            .Build();

        // The result arrives through HandleOnAdLoaded or HandleOnAdFailedToLoad.
        bannerInterstitial.LoadAd(adRequest);
    }
    public void ShowBannerInterstitial()
    {
        // If the ad has not finished loading, this only prints a message and does not start a new
        // load.
        if (bannerInterstitial.IsLoaded())
        {
            bannerInterstitial.Show();

        }
        else
        {
            print("Oops, parece que o banner não foi carregado, vamos tentar denovo...");
        }
    }
    // FIM - LOAD BANNER INTERSTITIAL

    // INICIO - LOAD BANNER SMART
    void loadBannerBottom()
    {
        adUnitId = (Application.platform == RuntimePlatform.IPhonePlayer) ? ioId : androidId;

        bannerView = new BannerView(adUnitId, AdSize.SmartBanner, AdPosition.Bottom);
        bannerView.OnAdClosed += HandleOnAdClosed;
        bannerView.OnAdFailedToLoad += HandleOnAdFailedToLoad;
        bannerView.OnAdLeavingApplication += HandleOnAdLeavingApplication;
        bannerView.OnAdLoaded += HandleOnAdLoaded;
        bannerView.OnAdOpening += HandleOnAdOpening;
        AdRequest adRequest = new AdRequest.Builder()
            .AddTestDevice("SIMULATOR")
            .AddTestDevice(SystemInfo.deviceUniqueIdentifier)
            .Build();
        // Load the banner with the request.
        bannerView.LoadAd(adRequest);
    }
    public void ShowSmartBanner()
    {
        bannerView.Show();
    }
    // FIM - LOAD BANNER SMART

    // Eventos de callback
    public void HandleOnAdLoaded(object sender, System.EventArgs args)
    {
        // Both ad kinds share this handler, and the two flags keep it to one show call.
        if(autoShow && interstitialBanner) ShowBannerInterstitial();
        if(autoShow && smartBanner) ShowSmartBanner();
    }
    public void HandleOnAdFailedToLoad(object sender, AdFailedToLoadEventArgs args)
    {
        print("Falhou ao carregar o Ad");
    }
    public void HandleOnAdOpening(object sender, System.EventArgs args)
    {
        print("Abriu o Ad");
    }
    public void HandleOnAdClosed(object sender, System.EventArgs args)
    {
        print("Fechou o Ad");
    }
    public void HandleOnAdLeavingApplication(object sender, System.EventArgs args)
    {
    }
}
