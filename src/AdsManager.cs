/*
 * Runs banner, interstitial and rewarded ads through the Google Mobile Ads SDK as a single
 * persistent instance. Awake keeps the first instance across scene loads, picks the platform's
 * AdsConfig and creates all three ad units. Later copies only pass their wantsBanner choice to
 * that instance and destroy themselves. A failed load is retried after secondsToRetry through
 * Invoke by method name. Close handlers only set flags under locks; Update then runs the stored
 * completion, tears the ad down and loads a fresh one. Background music is stopped while an ad may
 * show and resumed afterwards.
 */
using UnityEngine;
using GoogleMobileAds.Api;
using System;

public class AdsManager : MonoBehaviour {

	public static AdsManager Instance;

	public string[] AndroidTestDevices;
	public string[] IOSTestDevices;

	public string AndroidAppId = string.Empty;
	public string iOSAppId = string.Empty;
	public AdsConfig AndroidConfig;
	public AdsConfig iOSConfig;
	public bool wantsBanner = true;
	public float secondsToRetry = 10.0f;

	private Reward _reward;
	private Action _interstitialCompletion;
	private Action<Reward> _rewardedCompletion;
	private AdsConfig _currentConfig;

	/// <summary>
	/// Returns null on platforms other than Android and iOS, such as the editor.
	/// </summary>
	public string AppId 
	{
		get 
		{
			switch (Application.platform) {
			case RuntimePlatform.Android:
				return AndroidAppId;
			case RuntimePlatform.IPhonePlayer:
				return iOSAppId;
			default:
				return null;
			}
		}
	}

	/// <summary>
	/// Stays null off Android and iOS, or when the platform's config is unset. Awake then creates
	/// no ad units, and ShowBanner will not create one.
	/// </summary>
	public AdsConfig CurrentConfig {
		get {
			return _currentConfig;
		}
	}

	/// <summary>
	/// These locks guard the shown flags, which the SDK close handlers write and Update reads.
	/// </summary>
	private object interstitialLock = new object ();
	private object rewardedLock = new object ();

	BannerView banner = null;
	InterstitialAd interstitial = null;
	RewardBasedVideoAd rewarded = null;

	bool showingInterstitial = false;
	bool showingRewarded = false;
	bool interstitialWasShown = false;
	bool rewardedWasShown = false;

	private bool _isBannerVisible = false;
	private bool _isBannerReady = false;
	public bool IsBannerVisible
	{
		get {
			return _isBannerVisible;
		}
	}

	public bool IsBannerReady
	{
		get {
			return _isBannerReady;
		}
	}
	/// <summary>
	/// Paying subscribers never see an interstitial as ready, even when one is loaded.
	/// </summary>
	public bool IsInterstitialReady {
		get {
			if (IAPManager.Instance.IsSubscribed) { return false; }
			return interstitial != null && interstitial.IsLoaded ();
		}
	}
	public bool IsRewardedReady {
		get {
			if (IAPManager.Instance.IsSubscribed) { return false; }
			return rewarded != null && rewarded.IsLoaded ();
		}
	}

	int interstitialCount = 0;
	int rewardedCount = 0;
	[SerializeField] private int customInterstitialEach = 5;
	/// <summary>
	/// Debug builds use 2 so that the custom interstitial comes up every second time.
	/// </summary>
	public int CustomInterstitialEach
	{
		get {
			return (Debug.isDebugBuild) ? 2 : customInterstitialEach;
		}
	}

	public bool forceDisableAds = false;

	public System.Action onBannerShow;
	public System.Action onBannerHide;

	void Awake()
	{
		// A scene's duplicate AdsManager still applies its own wantsBanner setting to the
		// surviving instance before it is destroyed.
		if (Instance != null)
		{
			if (wantsBanner) {
				Instance.ShowBanner ();
			} else {
				Instance.HideBanner ();
			}
			Destroy (gameObject);

			return;
		}
			
		Instance = this;
		DontDestroyOnLoad (gameObject);
		// With ads force-disabled nothing is initialised. ShowBanner, HideBanner, ShowInterstitial
		// and ShowRewarded all return early.
		if (forceDisableAds) { return; }
		string appId = AppId;
		if (Application.platform == RuntimePlatform.Android) {
			_currentConfig = AndroidConfig;
		}
		else if (Application.platform == RuntimePlatform.IPhonePlayer) {
			_currentConfig = iOSConfig;
		}
		if (_currentConfig == null) { return; }
		MobileAds.Initialize(appId);
		SetupBanner ();
		SetupInterstitial ();
		SetupRewarded ();
	}

	AdRequest CreateRequest()
	{
		var request = new AdRequest.Builder();
		// Only the current platform's test device ids are registered. Any platform other than iOS
		// uses the Android list.
		foreach (var id in (Application.platform == RuntimePlatform.IPhonePlayer) ? IOSTestDevices : AndroidTestDevices)
		{
			request.AddTestDevice(id);
		}
		return request.Build();
	}

	/// <summary>
	/// A loaded banner is shown or hidden according to wantsBanner, so a late load still respects
	/// the scene's choice.
	/// </summary>
	void OnBannerLoad(object obj, EventArgs args)
	{
		_isBannerReady = true;
		if (wantsBanner) {
			ShowBanner ();
		} else {
			HideBanner ();
		}
	}

	void OnBannerLoadFailed(object obj, AdFailedToLoadEventArgs args){
		Debug.LogError ("Could not load banner ad: " + args.Message);
		_isBannerReady = false;
		HideBanner ();
		// Invoke looks the method up by its name string, so renaming RequestBanner would silently
		// stop the retries.
		Invoke ("RequestBanner", secondsToRetry);
	}

	void OnInterstitialLoad(object obj, EventArgs args){
	}

	void OnInterstitialLoadFailed(object obj, AdFailedToLoadEventArgs args){
		Debug.LogError ("Could not load interstitial ad: " + args.Message);
		Invoke ("RequestInterstitial", secondsToRetry);
	}

	/// <summary>
	/// The custom interstitial also calls this handler, with null arguments.
	/// </summary>
	void OnInterstitialClosed(object obj, EventArgs args)
	{
		lock (interstitialLock) {
			showingInterstitial = false;
			interstitialWasShown = true;
            
            AudioManager.Instance.PlayBackgroundMusicIfNeeded();
		}
	}

	void OnRewardedOpenned(object obj, EventArgs args)
	{
		Debug.Log ("REWARDED: ON OPENNED");
		
		// Se detiene la musica cuando se abre el video reward
		AudioManager.Instance.StopAudio (AudioManager.BACKGROUND_TRACK);
	}

	void OnRewardedLoad(object obj, EventArgs args)
	{
		Debug.Log ("REWARDED: ON LOAD");
	}

	void OnRewardedLoadFailed(object obj, AdFailedToLoadEventArgs args){
		Debug.LogError ("Could not load rewarded ad: " + args.Message);
		Invoke ("RequestRewarded", secondsToRetry);
	}

	/// <summary>
	/// The reward is only stored here. It reaches the caller when the ad closes and Update runs. If
	/// the ad closes without a reward, the completion receives null.
	/// </summary>
	void OnReward(object obj, Reward reward)
	{
		Debug.Log ("REWARDED: ON REWARD CALLBACK");
		_reward = reward;
	}

	void OnRewardedClosed(object obj, EventArgs args)
	{
		Debug.Log ("REWARDED: ON REWARD CLOSED");
		lock (rewardedLock) {
			showingRewarded = false;
			rewardedWasShown = true;
            
            AudioManager.Instance.PlayBackgroundMusicIfNeeded();
		}
	}

	/// <summary>
	/// Delivering completions here keeps them and the ad rebuild out of the SDK callbacks, which
	/// only set flags.
	/// </summary>
	void Update()
	{
		lock(rewardedLock)
		{
			if (rewardedWasShown)
			{
				rewardedWasShown = false;
				
				if (_rewardedCompletion != null) {
					_rewardedCompletion (_reward);
				}
				_rewardedCompletion = null;
				// Cleared so that a later show cannot deliver this reward or completion again.
				_reward = null;

				// Only event handlers are detached here because RewardedVideoAd.Instance is
				// shared. SetupRewarded reattaches them and requests the next ad.
				DestroyRewarded ();
				SetupRewarded ();
			}
		}

		lock(interstitialLock)
		{
			if (interstitialWasShown)
			{
				interstitialWasShown = false;

				if (_interstitialCompletion != null) {
					_interstitialCompletion ();
				}
				_interstitialCompletion = null;

				DestroyInterstitial ();
				SetupInterstitial ();
			}
		}
	}

	public void ShowBanner()
	{
		if (forceDisableAds) { return; }

		// Visibility is recorded even when no banner exists yet. OnBannerLoad reads wantsBanner
		// rather than this flag.
		_isBannerVisible = true;

		if (banner == null) {
			if (CurrentConfig != null) { SetupBanner (); }
		} else {
			banner.Show ();
		}

		if (onBannerShow != null) {
			onBannerShow ();
		}
	}

	public void HideBanner()
	{
		if (forceDisableAds) { return; }

		_isBannerVisible = false;

		if (banner != null) {
			banner.Hide ();
		}

		if (onBannerHide != null) {
			onBannerHide ();
		}
	}

	public void ShowInterstitial(Action completion = null)
	{
		// Subscribers and disabled ads get the completion at once, without touching the music.
		if (forceDisableAds || IAPManager.Instance.IsSubscribed) {
			if (completion != null) { completion (); }
			return;
		}

		AudioManager.Instance.StopBackgroundMusic();

		_interstitialCompletion = completion;
		
		if (IsInterstitialReady) 
		{
			interstitialCount++;
			// The ready counter picks which ad shows. With the default of 5, ready calls 1 to 4
			// show the SDK ad and call 5 shows the custom one. The counter only advances when an
			// ad is ready.
			if ((interstitialCount % CustomInterstitialEach) == 0)
			{
				ShowCustomInterstitial();
			}
			else
			{
				Debug.Log("SHOW DEFAULT INTERSTITIAL");
				showingInterstitial = true;
				interstitial.Show ();
			}
		}
		else
		{
			AudioManager.Instance.PlayBackgroundMusicIfNeeded();
			_interstitialCompletion = null;
			if (completion != null) { completion (); }
		}
	}

	void ShowCustomInterstitial()
	{
		var interstitial = AlertManager.Instance.ShowInterstitial();
		// Closing the custom interstitial goes through the same handler, so Update runs the
		// completion and reloads the SDK interstitial.
		interstitial.onClose += () => OnInterstitialClosed (null, null);
	}

	public void ShowRewarded(Action<Reward> completion = null)
	{
		if(forceDisableAds)
        {
			if (completion != null) { completion (null); }
			return;
		}
        
		AudioManager.Instance.StopBackgroundMusic();

		_rewardedCompletion = completion;

		// For subscribers IsRewardedReady is false, so the else branch calls the completion with
		// null.
		if (IsRewardedReady) 
		{
			rewardedCount++;
			showingRewarded = true;
			rewarded.Show ();
		}
		else
		{
			AudioManager.Instance.PlayBackgroundMusicIfNeeded();
			_rewardedCompletion = null;
			if (completion != null) { completion (null); }
		}
	}
	   
	void SetupBanner()
	{
		// Create a 320x50 banner at the bottom of the screen.
		banner = new BannerView(CurrentConfig.BannerId, AdSize.Banner, AdPosition.Bottom);
		// Register for ad events.
		banner.OnAdLoaded += OnBannerLoad;
		banner.OnAdFailedToLoad += OnBannerLoadFailed;
		RequestBanner();
	}

	void SetupInterstitial()
	{
		interstitial = new InterstitialAd(CurrentConfig.InterstitialId);
		interstitial.OnAdLoaded += OnInterstitialLoad;
		interstitial.OnAdFailedToLoad += OnInterstitialLoadFailed;
		interstitial.OnAdClosed += OnInterstitialClosed;
		RequestInterstitial();
	}

	void DestroyInterstitial()
	{
		interstitial.OnAdLoaded -= OnInterstitialLoad;
		interstitial.OnAdFailedToLoad -= OnInterstitialLoadFailed;
		interstitial.OnAdClosed -= OnInterstitialClosed;
		interstitial.Destroy ();
		interstitial = null;
	}

	void SetupRewarded()
	{
		// RewardedVideoAd.Instance is a shared SDK object. Handlers are attached to it on each
		// setup and removed in DestroyRewarded so that they do not stack.
		rewarded = RewardBasedVideoAd.Instance;
		rewarded.OnAdOpening += OnRewardedOpenned;
		rewarded.OnAdLoaded += OnRewardedLoad;
		rewarded.OnAdFailedToLoad += OnRewardedLoadFailed;
		rewarded.OnAdRewarded += OnReward;
		rewarded.OnAdClosed += OnRewardedClosed;
		RequestRewarded();
	}

	void DestroyRewarded()
	{
		rewarded.OnAdOpening -= OnRewardedOpenned;
		rewarded.OnAdLoaded -= OnRewardedLoad;
		rewarded.OnAdFailedToLoad -= OnRewardedLoadFailed;
		rewarded.OnAdRewarded -= OnReward;
		rewarded.OnAdClosed -= OnRewardedClosed;
		rewarded = null;
	}

	void RequestBanner()
	{
		banner.LoadAd(CreateRequest());
	}

	void RequestInterstitial()
	{
		interstitial.LoadAd(CreateRequest());
	}

	void RequestRewarded()
	{
		Debug.Log("REWARDED: REQUEST WITH ID " + CurrentConfig.RewardedId);
		// Rewarded ads pass their unit id on each load rather than at construction.
		rewarded.LoadAd(CreateRequest(), CurrentConfig.RewardedId);
	}

}
