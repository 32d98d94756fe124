/*
 * Slides a content panel up from below when the object starts, and fills a label with the
 * localized monthly subscription price. Hide slides the panel back down and destroys the object
 * once the tween completes. Hide calls onClose at once, before the slide-out finishes.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using DG.Tweening;
using UnityEngine.Purchasing;

public class InterstitialController : MonoBehaviour {

    public RectTransform ContentTransform;
    public GameObject priceAfterLabel;

    public System.Action onClose;

    void Start() {
        Show();
        string text = LanguageManager.GetTranslatedText("app_subscription_interstitial_free_after", null);
        text = ReplaceWithProductPrice(text, "{0}", IAPManager.SUBSCRIPTION_MONTH);

        TextMeshProUGUI label = priceAfterLabel.GetComponent<TextMeshProUGUI>();
        label.SetText(text);
    }

    string ReplaceWithProductPrice(string text, string tagText, string productId) {
        var product = IAPManager.Instance.FindProduct(productId);
        // A product that cannot be found shows "-" in place of a price.
        string currencyString = product != null ? product.metadata.localizedPriceString : "-";
        return text.Replace(tagText, currencyString);
    }

    public void GoToSubscriptionScene() {
        SceneNavigation.Push("RemoveAds");
    }

    public void Show() {
        OnShowAnimUpdate(0);
        DOTween.To(() => 0f,
            val => OnShowAnimUpdate(val),
            1f, 0.4f)
            .SetEase(Ease.OutCubic);
    }

    void OnShowAnimUpdate(float time) {
        // The extra 40 puts the panel fully below its resting place: time 0 gives both offsets
        // -height, and time 1 gives 0.
        float height = ContentTransform.rect.height + 40;
        float posY = Mathf.Lerp(-height, 0, time);
        ContentTransform.offsetMin = new Vector2(0, posY);
        ContentTransform.offsetMax = new Vector2(0, posY);
    }

    public void Hide() {
        DOTween.To(() => 1f,
            val => OnShowAnimUpdate(val),
            0, 0.4f)
            .SetEase(Ease.OutCubic)
            .OnComplete(() => {
                Destroy(gameObject);
            });

        if (onClose != null) {
            onClose.Invoke();
            // Cleared so that a second Hide call does not invoke the callback again.
            onClose = null;
        }

    }

}
