/*
 * Runs one coin-reward card: it grants coins, stores when a reward was last granted in PlayerPrefs
 * under keys derived from key, and locks the card for lockDuration seconds after that. The ways to
 * earn a reward are RateGame and a completed rewarded ad; both go through ReceiveReward.
 * ReceiveReward stamps the time and adds coins, and then UpdateState shows the lock and starts a
 * once-per-second countdown coroutine. That coroutine calls UpdateState again when the lock
 * expires, so the button re-enables itself.
 */
using System.Collections;
using System.Collections.Generic;
using System;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.UI;
using TMPro;
public class GetCoinsCard : MonoBehaviour {
    public GameObject lockedContainer;
    public TextMeshProUGUI timerLabel;
    public TextMeshProUGUI rewardLabel;
    public TextMeshProUGUI priceLabel;
    public string key;
    public string androidProductId;
    public string iOSProductId;
    public int rewardCount;
    public float lockDuration = 1f;
    public bool executeOnce;
    public bool hidesOnExecute;

    private bool isUpdatingTimer;
    private Button button;

    /// <summary>
    /// Returns null on any platform other than Android or iPhone.
    /// </summary>
    public string ProductId {
        get {
            switch (Application.platform) {
                case RuntimePlatform.Android:
                    return androidProductId;
                case RuntimePlatform.IPhonePlayer:
                    return iOSProductId;
                default:
                    return null;
            }
        }
    }

    private string PurchaseTimestampKey {
        get {
            return key + "_timestamp";
        }
    }

    /// <summary>
    /// The time is stored as the string form of DateTime.ToBinary and read back with FromBinary.
    /// The getter returns null until the first reward. The setter needs a non-null value.
    /// </summary>
    DateTime? LastPurchaseDate {
        get {
            if (!PlayerPrefs.HasKey(PurchaseTimestampKey)) {
                return null;
            }
            long value = long.Parse(PlayerPrefs.GetString(PurchaseTimestampKey));

            DateTime valueTime = DateTime.FromBinary(value);
            return valueTime;
        }

        set {
            string stringTime = value.Value.ToBinary().ToString();
            PlayerPrefs.SetString(PurchaseTimestampKey, stringTime);
        }
    }

    /// <summary>
    /// Whole seconds are subtracted after truncation. For example, with lockDuration 60 and 12.8 s
    /// elapsed, the result is 60 − 12 = 48. It is clamped at 0, so it never goes negative.
    /// </summary>
    int SecondsToUnlock {
        get {
            if (LastPurchaseDate == null) {
                return 0;
            }
            TimeSpan timePassed = DateTime.Now - LastPurchaseDate.Value;
            double total = timePassed.TotalSeconds;
            return Mathf.Max(0, (int) lockDuration - (int) total);
        }
    }

    public bool IsLocked {
        get {
            return SecondsToUnlock > 0;
        }
    }

    private string PurchaseCountKey {
        get {
            return key + "_count";
        }
    }

    /// <summary>
    /// PlayerPrefs.GetInt yields 0 when the key is absent, so the first reward stores 1.
    /// </summary>
    int PurchaseCount {
        get {
            return PlayerPrefs.GetInt(PurchaseCountKey);
        }
        set {
            PlayerPrefs.SetInt(PurchaseCountKey, value);
        }
    }

    void Start() {
        button = GetComponentInChildren<Button>();

        UpdateState();
        UpdateRewardLabel();
        UpdatePriceLabel();

    }

    void UpdateRewardLabel() {
        TranslateText tt = rewardLabel.GetComponent<TranslateText>();
        tt.arguments = new string[] {
            rewardCount.ToString()
        };
        tt.UpdateText();
    }

    /// <summary>
    /// The timestamp must be written before UpdateState, because UpdateState reads IsLocked to
    /// decide whether to lock.
    /// </summary>
    public void ReceiveReward() {
        LastPurchaseDate = DateTime.Now;
        PurchaseCount++;
        CoinsController.Instance.AddCoins(rewardCount);
        UpdateState();
    }

    /// <summary>
    /// isUpdatingTimer stops UpdateState from starting a second copy of this loop.
    /// WaitForSecondsRealtime keeps the countdown running while Time.timeScale is 0.
    /// </summary>
    IEnumerator StartTimerUpdate() {
        isUpdatingTimer = true;
        while (IsLocked) {
            UpdateTimerLabel();
            yield return new WaitForSecondsRealtime(1f);
        }
        isUpdatingTimer = false;
        UpdateState();
    }

    public void BuyCoins() {
        IAPManager.Instance.BuyProduct(iOSProductId);
    }

    public void RateGame() {
        Application.OpenURL("market://details?id=com.fendania.superpadstiles");
        ReceiveReward();
    }

    public void WatchRewardedAd() {
        if (!AdsManager.Instance.IsRewardedReady) {
            return;
        }

        // Coins are granted only when the callback receives a non-null reward.
        AdsManager.Instance.ShowRewarded(reward => {
            if (reward != null) {
                ReceiveReward();
            }

        });
    }

    public void NavigateToSubscription() {
        SceneNavigation.Push("RemoveAds");
    }

    void UpdatePriceLabel() {
        var product = IAPManager.Instance.FindProduct(ProductId);
        // Shows "-" when no store product matches the platform's id.
        var text = product != null ? product.metadata.localizedPriceString : "-";
        priceLabel.text = text;
    }

    void UpdateState() {
        bool locked = IsLocked;
        lockedContainer.SetActive(locked);
        button.interactable = !locked;
        if (locked) {
            UpdateTimerLabel();
            // The lockDuration check means a zero duration never starts the countdown.
            if (!isUpdatingTimer && lockDuration > 0) {
                StartCoroutine(StartTimerUpdate());
            }
        }
    }

    void UpdateTimerLabel() {
        TimeSpan time = TimeSpan.FromSeconds(SecondsToUnlock);
        // TimeSpan.Minutes is only the minutes part. For example, 3725 s (1 h 2 min 5 s) displays
        // as "02:05".
        timerLabel.text = string.Format("{0:d2}:{1:D2}", time.Minutes, time.Seconds);
    }
}
