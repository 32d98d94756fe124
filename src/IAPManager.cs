/*
 * Wraps Unity Purchasing as a persistent singleton. It registers four consumable coin packs and
 * three subscriptions, starts store initialization once, and forwards purchase and restore
 * requests from the UI to the store controller. The store callbacks hide the shared loading
 * overlay, grant coins through a matching GetCoinsCard in the scene, and record subscription state
 * in PlayerPrefs under "active_subscription", which IsSubscribed reads back. The controller and
 * extension provider are static, so they outlive any instance that Awake destroys. Purchase,
 * lookup and restore calls bail out until OnInitialized has set both.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.Purchasing;

public class IAPManager : MonoBehaviour, IStoreListener
{
	/// <summary>
	/// Set by the first Awake; any later copy destroys its own GameObject instead.
	/// </summary>
	public static IAPManager Instance;
    static IStoreController m_StoreController;          // The Unity Purchasing system.
	static IExtensionProvider m_StoreExtensionProvider; // The store-specific Purchasing subsystems.

	/// <summary>
	/// Only used while building the product catalog in InitializePurchasing.
	/// </summary>
	ConfigurationBuilder builder;

	/// <summary>
	/// BuyProduct, SubscribedCheck and ProcessPurchase classify products by the substrings
	/// "spt.coins" and "spt.subs.", so any new ID must keep the matching fragment.
	/// </summary>
	public static readonly string BUY_50_COINS = "com.fendania.spt.coins.50";
	public static readonly string BUY_150_COINS = "com.fendania.spt.coins.150";
	public static readonly string BUY_300_COINS = "com.fendania.spt.coins.300";
	public static readonly string BUY_750_COINS = "com.fendania.spt.coins.750";
	public static readonly string SUBSCRIPTION_WEEK = "com.fendania.spt.subs.week1";
	public static readonly string SUBSCRIPTION_MONTH = "com.fendania.spt.subs.month1";
	public static readonly string SUBSCRIPTION_YEAR = "com.fendania.spt.subs.year1";

	/// <summary>
	/// Fired through ProductsDidUpdate after initialization and after each processed purchase.
	/// </summary>
	public Action onProductsUpdate;
	public bool debug = false;
	public bool IsSubscribed
	{
		get
		{
			// GetInt returns 0 for a missing key, so this reads false until UpdateSubscription has
			// run once.
			return PlayerPrefs.GetInt("active_subscription") != 0;
		}
	}

    /// <summary>
    /// Passed as the store-name keys in every product's IDs map in InitializePurchasing.
    /// </summary>
    public string AppleSubscription;
    public string GooglePlaySubscription;

    void Awake()
	{
		if (Instance) {
			Destroy (gameObject);
			return;
		}
		Instance = this;
	    DontDestroyOnLoad (gameObject);
	}

    // Start is called before the first frame update
    void Start()
    {
		// The controller is static, so a re-created instance skips initialization once the store
		// is already up. LoginManager.Instance must exist by now, or the subscription below
		// throws.
		if (m_StoreController == null)
		{
			InitializePurchasing();
		}
		LoginManager.Instance.onLogout += OnLogout;
	}

	void OnDestroy ()
	{
		// Only the singleton unsubscribes; the null check covers LoginManager being torn down
		// first.
		if (Instance == this) {
			// It's the singleton instance which is being destroyed...
			Instance = null;
			if (LoginManager.Instance != null)
			{
				LoginManager.Instance.onLogout -= OnLogout;
			}
		}
	}

	void OnLogout ()
	{

	}

    public void InitializePurchasing()
	{
        if (IsInitialized()) {
			return;
		}

		builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());

		// Each product is registered under its own ID for both store-name keys.
		builder.AddProduct(BUY_50_COINS, ProductType.Consumable, new IDs {
			{BUY_50_COINS, AppleSubscription},
			{BUY_50_COINS, GooglePlaySubscription},
		});
		builder.AddProduct(BUY_150_COINS, ProductType.Consumable, new IDs {
			{BUY_150_COINS, AppleSubscription},
			{BUY_150_COINS, GooglePlaySubscription},
		});
		builder.AddProduct(BUY_300_COINS, ProductType.Consumable, new IDs {
			{BUY_300_COINS, AppleSubscription},
			{BUY_300_COINS, GooglePlaySubscription},
		});
		builder.AddProduct(BUY_750_COINS, ProductType.Consumable, new IDs {
			{BUY_750_COINS, AppleSubscription},
			{BUY_750_COINS, GooglePlaySubscription},
		});
		builder.AddProduct(SUBSCRIPTION_WEEK, ProductType.Subscription, new IDs {
			{SUBSCRIPTION_WEEK, AppleSubscription},
			{SUBSCRIPTION_WEEK, GooglePlaySubscription},
		});
		builder.AddProduct(SUBSCRIPTION_MONTH, ProductType.Subscription, new IDs {
			{SUBSCRIPTION_MONTH, AppleSubscription},
			{SUBSCRIPTION_MONTH, GooglePlaySubscription},
		});
		builder.AddProduct(SUBSCRIPTION_YEAR, ProductType.Subscription, new IDs {
			{SUBSCRIPTION_YEAR, AppleSubscription},
			{SUBSCRIPTION_YEAR, GooglePlaySubscription},
		});

        // Asynchronous: the outcome arrives later in OnInitialized or OnInitializeFailed.
        UnityPurchasing.Initialize(this, builder);
	}

	/// <summary>
	/// Sets the flag if any product with a receipt has a parsed productId containing "spt.subs.".
	/// The result is written even when false, which clears a stored flag. It reads
	/// m_StoreController, so it runs only after OnInitialized has set it.
	/// </summary>
	void SubscribedCheck()
	{
		bool enableSubscription = false;
		foreach (Product product in m_StoreController.products.all) {
			if (product.hasReceipt)
			{
				AndroidReceiptFormated formatedReceiptPattern = AndroidReceiptWrapper.FormatReceipt(product.receipt);
				if (formatedReceiptPattern.data.productId.Contains("spt.subs."))
				{
					enableSubscription = true;
				}
			}
		}
		UpdateSubscription(enableSubscription);
	}

	private bool IsInitialized() {
		DebugLog("IsInitialized - " + m_StoreController + " -> " + m_StoreExtensionProvider);
		// Only say we are initialized if both the Purchasing references are set.
		return m_StoreController != null && m_StoreExtensionProvider != null;
	}

	public void BuyProduct(string productId)
	{
		// The login gate covers coins only; subscriptions can be bought while logged out. The
		// alert's yes button pushes the Login scene, and no loading overlay is shown on this path.
		if (!LoginManager.Instance.IsLoggedIn && productId.Contains("spt.coins"))
		{
			// Only allow purchase of coins if user is logged in
			AlertManager.Instance
				.SetTitle(LanguageManager.GetTranslatedText("app_kits_purchase_login_error_alert_title"))
				.SetMessage(LanguageManager.GetTranslatedText("app_kits_purchase_login_error_alert_body"))
				.SetButtonFalse (LanguageManager.GetTranslatedText ("app_generic_no"))
				.SetButtonTrue (LanguageManager.GetTranslatedText ("app_generic_yes"), () => {
					SceneNavigation.Push("Login");
					
				})
				.Show ();
			return;
		}
		DebugLog("IAP - Entered BuyProduct");
        // The overlay shown here is hidden by BuyProductID's failure branches or later by
        // ProcessPurchase or OnPurchaseFailed.
        LoadingController.Instance.Show();
		BuyProductID (productId);
	}

	public Product FindProduct(string productId)
	{
		// Returns null before initialization, so callers must check the result.
		if (!IsInitialized()) {
			DebugLog("Could not find product " + productId + " because IAPManager is not initialized.");
			return null;
		}
		return m_StoreController.products.WithID(productId);
	}

	void BuyProductID(string productId)
    {
		DebugLog("IAP - Entered BuyProductID");
        if (IsInitialized())
        {
            Product product = m_StoreController.products.WithID(productId);

            // An unknown or unavailable product only hides the overlay; no alert is shown.
            if (product != null && product.availableToPurchase)
            {
                DebugLog(string.Format("Purchasing product asychronously: '{0}'", product.definition.id));
				DebugLog("IAP - InitiatePurchase called");
				m_StoreController.InitiatePurchase(product);
			}
            else
            {
                DebugLog("BuyProductID " + productId + ": FAIL. Not purchasing product, either is not found or is not available for purchase");
                LoadingController.Instance.Hide();
			}
		}
        else
        {
			// Logged with Debug.Log regardless of the debug flag, and the user gets an error
			// alert.
			Debug.Log("IAP - Failed to Buy");
			AlertManager.Instance
				.SetTitle(LanguageManager.GetTranslatedText("app_iap_purchase_error_alert_title"))
				.SetMessage(LanguageManager.GetTranslatedText("app_iap_purchase_error_alert_body"))
				.SetButtonFalse ("OK")
				.Show ();

            LoadingController.Instance.Hide();
        }
	}

	// --- DEBUG ---
	void DebugLog (string message)
	{
		if (debug) {
			Debug.Log (message);
		}
	}
	// --- DEBUG ---

    public void RestorePurchases()
    {
        if (!IsInitialized())
        {
			DebugLog("RestorePurchases FAIL. Not initialized.");
			return;
		}

        // Restoring runs only on iOS and macOS players. Restored transactions come back through
        // ProcessPurchase; the callback here only hides the overlay.
        if (Application.platform == RuntimePlatform.IPhonePlayer || Application.platform == RuntimePlatform.OSXPlayer)
		{
            LoadingController.Instance.Show();
			var apple = m_StoreExtensionProvider.GetExtension<IAppleExtensions> ();

            apple.RestoreTransactions((bool result) => {
				DebugLog("RestorePurchases continuing: " + result + ". If no further messages, no purchases available to restore.");
                LoadingController.Instance.Hide();
            });
		}
        else
        {
			DebugLog("RestorePurchases FAIL. Not supported on this platform. Current = " + Application.platform);
		}
	}

    public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
    {
        Debug.Log("IAP - OnInitialized: PASS");
        // Both references must be stored before SubscribedCheck, which reads the controller.
        m_StoreController = controller;
		m_StoreExtensionProvider = extensions;
		SubscribedCheck();
		ProductsDidUpdate ();
	}


    public void OnInitializeFailed(InitializationFailureReason error)
    {
        // Nothing retries, so the store stays uninitialized and later purchases take the
        // error-alert branch.
        LoadingController.Instance.Hide();
		Debug.Log("IAP - OnInitializeFailed InitializationFailureReason:" + error);
	}

    public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs args)
    {
        LoadingController.Instance.Hide();

		// The receipt is parsed with AndroidReceiptWrapper and routed by its productId fragment:
		// coins to OnBuyCoins, subscriptions to UpdateSubscription(true).
		AndroidReceiptFormated formatedReceiptPattern = AndroidReceiptWrapper.FormatReceipt(args.purchasedProduct.receipt);
		if (formatedReceiptPattern.data.productId.Contains("spt.coins"))
		{
			OnBuyCoins(formatedReceiptPattern.data.productId);
		}

		if (formatedReceiptPattern.data.productId.Contains("spt.subs."))
		{
			UpdateSubscription(true);
		}
		ProductsDidUpdate ();

		// Complete tells the store the transaction is finished, so it is not delivered again.
		return PurchaseProcessingResult.Complete;
    }

	void ProductsDidUpdate ()
	{
		if (onProductsUpdate != null) {
			onProductsUpdate.Invoke ();
		}
	}

    void OnBuyCoins(string productId)
    {
		// Coins are granted through the first GetCoinsCard in the loaded scenes whose ProductId
		// equals the purchased ID; with no such card the method returns without a reward.
		GetCoinsCard[] cardsArray = FindObjectsOfType<GetCoinsCard> ();
		GetCoinsCard card = cardsArray.FirstOrDefault((GetCoinsCard x) => {
			return x.ProductId == productId;
		});
		if (card == null) {
			return;
		}
		card.ReceiveReward ();
	}

	public void UpdateSubscription (bool active)
	{
		DebugLog ("UPDATE SUBSCRIPTION ON PLAYER PREFS. ENABLED = " + active);
		// Stored as 1 or 0, and Save writes to disk at once so the flag survives a crash.
		PlayerPrefs.SetInt ("active_subscription", active ? 1 : 0);
		PlayerPrefs.Save ();

		// Only activation touches the UI: the object tagged "menu_main", if present, has its
		// buttons hidden through MainMenuController.
		if (active) {
			GameObject mainMenu = GameObject.FindWithTag ("menu_main");
			if (mainMenu != null)
			{
				mainMenu.GetComponent<MainMenuController> ().HiddeButtonsMenu ();
			}
		}
		Debug.Log (
			"IAP - Updated subscription with the value of: " +
			(active ? "True" : "False")
		);
	}

	public void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason)
    {
        LoadingController.Instance.Hide();
		// A duplicate transaction or a user cancel closes the overlay silently; any other reason
		// shows the error alert.
		if (failureReason == PurchaseFailureReason.DuplicateTransaction || failureReason == PurchaseFailureReason.UserCancelled)
		{
			DebugLog ("IAP - Entered OnPurchaseFailed: " + failureReason);
			return;
		}
		AlertManager.Instance
			.SetTitle(LanguageManager.GetTranslatedText("app_iap_purchase_error_alert_title"))
			.SetMessage (LanguageManager.GetTranslatedText ("app_iap_purchase_error_alert_body"))
			.SetButtonFalse ("OK")
			.Show ();

		DebugLog(String.Format("OnPurchaseFailed: FAIL. Product: '{0}', PurchaseFailureReason: {1}", product.definition.storeSpecificId, failureReason));
	}
}
