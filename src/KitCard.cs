/*
 * Fills one kit card's labels and lock badges from its Kit. On selection, it may show an
 * interstitial ad first, then fetches and loads the kit's asset bundle. On success it opens the
 * music preview; on failure it shows an alert. kit must be assigned before Start runs, because
 * SetupContent reads it there.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class KitCard : MonoBehaviour
{
    public RectTransform content;
    public Image background;
    public Text nameLabel;
    public Text priceLabel;
    public Text artistLabel;
    public Text songLabel;
    public ImageProgress difficultyProgress;
    public ImageProgress starsProgress;
    public GameObject lockedContainer;
    public GameObject priceContainer;
    public GameObject premiumContainer;

    bool loadingCancelled;

    [HideInInspector]
    public Kit kit;

    void Start()
    {
        SetupContent();
    }

    void SetupContent()
    {
        nameLabel.text = kit.Name.ToUpper();
        artistLabel.text = kit.AuthorName;
        songLabel.text = kit.MusicTitle;

        // Premium kits show a translated label instead of a numeric price.
        if (kit.IsPremium) {
            priceLabel.text = LanguageManager.GetTranslatedText("app_kits_premium").ToUpper();
        } else {
            priceLabel.text = kit.Price.ToString();            
        }

        difficultyProgress.Progress = kit.Difficult;
        starsProgress.Progress = kit.Stars;

        // An active subscription unlocks every kit for display purposes.
        bool locked = kit.IsLocked && !IAPManager.Instance.IsSubscribed;
        lockedContainer.SetActive(locked);

        SetColor(kit.ColorBackground);

        // Both badges are cleared first, so exactly one of premium or price is shown while locked.
        if (locked) {
            premiumContainer.SetActive(false);
            priceContainer.SetActive(false);
            if (kit.IsPremium) {
                premiumContainer.SetActive(true);
            } else {
                priceContainer.SetActive(true);
            }
        }
    }

    void SetColor(Color color)
    {
        background.color = color;
        nameLabel.color = color;
    }

    public void Select() {
        // The ad is shown only from the second kit start onward, and only when one is ready.
        // Loading then begins in the ad's close callback.
        if  (MainManager.Instance.KitStartCount >= 2 && AdsManager.Instance.IsInterstitialReady) {
            AdsManager.Instance.ShowInterstitial(() => {
                StartCoroutine(LoadKit());
            });
        } else {
            StartCoroutine(LoadKit());
        }
    }

    /// <summary>
    /// The loading overlay appears only when a download is needed. Its cancel callback sets
    /// loadingCancelled, which is checked only after the bundle load finishes. A cancelled load
    /// therefore still downloads, but neither navigates nor alerts.
    /// </summary>
    IEnumerator LoadKit() {
        loadingCancelled = false;

        string loadingText = LanguageManager.GetTranslatedText("app_kits_downloading_kit");

        bool needsDownload = !kit.IsDownloaded || KitCardsController.Instance.ForceKitDownload;
        if (needsDownload) {
            LoadingController.Instance.Show(loadingText, true, () => {
                loadingCancelled = true;
            });
        }

        if (KitCardsController.Instance.ForceKitDownload) {
            yield return FilesManager.DownloadKitResources(kit);
        } else {
            yield return FilesManager.GetKitResources(kit);
        }

        yield return FilesManager.GetKitResources(kit);

        yield return kit.LoadAssetBundleAsync();

        if (loadingCancelled) {
            yield break;
        }

        if (kit.AssetBundle != null) {
            OnLoadKitSuccess();
            yield break;
        }

        // A downloaded kit whose bundle failed to load has its stored data deleted, so the next
        // attempt downloads it again.
        if (kit.IsDownloaded) {
            kit.DeletePersistentData();
        }

        OnLoadKitFailed();
    }

    void OnLoadKitSuccess() {
        MainManager.Instance.CurrentKit = kit;
        SceneNavigation.Push("MusicPreview");
    }

    void OnLoadKitFailed() {
        LoadingController.Instance.Hide();
        AlertManager.Instance.SetTitle(LanguageManager.GetTranslatedText("app_kits_download_failed_title"))
            .SetMessage(LanguageManager.GetTranslatedText("app_kits_download_failed_message"))
            .SetButtonFalse(LanguageManager.GetTranslatedText("app_generic_close"))
            .Show();
    }
}
