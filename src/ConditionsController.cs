/*
 * Fills the TextMeshPro text on this object from a translated description. It replaces the
 * placeholders %@1, %@2 and %@3 with the localized prices of the weekly, monthly and yearly
 * subscription products. Awake destroys the object it is attached to.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class ConditionsController : MonoBehaviour {
    private void Awake() {
        Destroy(this.gameObject);
    }

	// Use this for initialization
	void Start () {
		UpdateText();
	}

    private string ReplaceWithProductPrice(string text, string tag, string productId) {
        var product = IAPManager.Instance.FindProduct(productId);
        // A product that is not found shows as a dash.
        var price = (product != null) ? product.metadata.localizedPriceString : "-";
        return text.Replace(tag, price);
    }

	private void UpdateText() {
        var text = LanguageManager.GetTranslatedText("app_decription_purchase").Replace("\n", string.Empty);

        text = ReplaceWithProductPrice(text, "%@1", IAPManager.SUBSCRIPTION_WEEK);
        text = ReplaceWithProductPrice(text, "%@2", IAPManager.SUBSCRIPTION_MONTH);
        text = ReplaceWithProductPrice(text, "%@3", IAPManager.SUBSCRIPTION_YEAR);

        this.gameObject.GetComponent<TextMeshProUGUI>().SetText(text);
	}

    private void OnProductsUpdate() {
        UpdateText();
    }

    private void OnDestroy() {
    }
}
