// The game's scenes and prefabs, built in code as the Unity editor would have saved them:
// the boot's persistent managers and one builder per scene name the scripts load.
using System;
using System.IO;
using GoogleMobileAds.Api;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public static class Scenes
{
    /// <summary>
    /// Maps each scene name to its builder. "game" and "Tutorial" share Level and differ only in
    /// builtInKit (null or "Tutorial"). "RemoveAdsInfo" is a plain Screen with one translated Label
    /// named Info.
    /// </summary>
    public static void Register()
    {
        Engine.RegisterScene("Menu", Menu);
        Engine.RegisterScene("Kits", Kits);
        Engine.RegisterScene("MusicPreview", MusicPreview);
        Engine.RegisterScene("game", () => Level(false, null));
        Engine.RegisterScene("Tutorial", () => Level(false, "Tutorial"));
        Engine.RegisterScene("Calibration", Calibration);
        Engine.RegisterScene("Settings", Settings);
        Engine.RegisterScene("Achievements", Achievements);
        Engine.RegisterScene("RemoveAds", RemoveAds);
        Engine.RegisterScene("RemoveAdsInfo", () => Label("Info", Screen("RemoveAdsInfo", "app_remove_ads_info_title"), "app_remove_ads_info"));
        Engine.RegisterScene("Login", LoginScreen);
        Engine.RegisterScene("Register", RegisterScreen);
        Engine.RegisterScene("AdsTest", AdsTest);
    }

    // ---- helpers ----

    static GameObject UI(string name, Transform parent)
    {
        // Every object built here gets a RectTransform at creation. A null parent leaves it as a
        // root.
        var go = new GameObject(name, typeof(RectTransform));
        if (parent != null) go.transform.SetParent(parent);
        return go;
    }

    /// <summary>
    /// Creates a named UI child and returns the component added to it, not the GameObject.
    /// </summary>
    static T Add<T>(string name, Transform parent) where T : Component { return UI(name, parent).AddComponent<T>(); }

    /// <summary>
    /// Builds a root carrying Canvas and CanvasScaler, sized 750 by 1334.
    /// </summary>
    static Transform Canvas(string name)
    {
        var canvas = UI(name, null);
        canvas.AddComponent<Canvas>();
        canvas.AddComponent<CanvasScaler>();
        ((RectTransform)canvas.transform).sizeDelta = new Vector2(750, 1334);
        return canvas.transform;
    }

    static Text Label(string name, Transform parent, string key)
    {
        var text = Add<Text>(name, parent);
        // A null key adds no TranslateText, leaving the text for other code to fill, as with the
        // alert labels.
        if (key != null) text.gameObject.AddComponent<TranslateText>().TranslationKey = key;
        return text;
    }

    static TextMeshProUGUI TextPro(string name, Transform parent, string key = null)
    {
        var text = Add<TextMeshProUGUI>(name, parent);
        if (key != null) text.gameObject.AddComponent<TranslateText>().TranslationKey = key;
        return text;
    }

    static Button Button(string name, Transform parent, string key, UnityAction action)
    {
        var button = Add<Button>(name, parent);
        button.gameObject.AddComponent<Image>();
        // A null action leaves onClick empty. Back, for instance, is built that way and gets a
        // NavigationBackButton afterwards.
        if (action != null) button.onClick.AddListener(action);
        // A null key also means no label child is created, so callers that need one add it
        // themselves.
        if (key != null) Label(name + "Label", button.transform, key);
        return button;
    }

    static void BackButton(Transform parent)
    {
        Button("Back", parent, "app_generic_back", null).gameObject.AddComponent<NavigationBackButton>();
    }

    /// <summary>
    /// The common frame for plain screens: a canvas with a fixed header and a Back button, plus
    /// scene copies that ask for music and a banner.
    /// </summary>
    static Transform Screen(string name, string titleKey)
    {
        var canvas = Canvas(name);
        Header(canvas, null, titleKey);
        BackButton(canvas);
        Sound(true);
        Ads(true);
        return canvas;
    }

    static void Header(Transform parent, ScrollRect scroll, string key)
    {
        var header = Add<ScrollHeaderController>("Header", parent);
        header.title = TextPro("Title", header.transform);
        header.background = header.gameObject.AddComponent<Image>();
        header.scrollRect = scroll;
        header.localizationKey = key;
        // With a scroll view the header is animated; without one it stays expanded.
        header.behaviour = scroll != null ? ScrollHeaderController.Behaviour.Animated : ScrollHeaderController.Behaviour.AlwaysExpanded;
    }

    static ScrollRect Scroll(string name, Transform parent)
    {
        var scroll = Add<ScrollRect>(name, parent);
        scroll.content = (RectTransform)UI(name + "Content", scroll.transform).transform;
        return scroll;
    }

    /// <summary>
    /// Each call creates a new 1×1 texture and a sprite pivoted at its centre.
    /// </summary>
    static Sprite Blank() { return Sprite.Create(new Texture2D(1, 1), new Rect(0, 0, 1, 1), Vector2.one * 0.5f); }

    static ImageProgress Progress(string name, Transform parent)
    {
        var image = Add<Image>(name, parent);
        var progress = image.gameObject.AddComponent<ImageProgress>();
        // Six blank frames fill the progress sequence.
        progress.sequence = new[] { Blank(), Blank(), Blank(), Blank(), Blank(), Blank() };
        return progress;
    }

    static GameObject Prefab(GameObject go)
    {
        // Kept inactive and across scene loads, so the object serves as a template for code that
        // instantiates it rather than acting as a live object.
        go.SetActive(false);
        UnityEngine.Object.DontDestroyOnLoad(go);
        return go;
    }

    // A scene's copy of the persistent AudioManager / AdsManager: it passes on the scene's wishes.
    static void Sound(bool backgroundMusic) { new GameObject("SceneAudio").AddComponent<AudioManager>().backgroundMusic = backgroundMusic; }
    /// <summary>
    /// Creates a SceneAds object whose wantsBanner carries the scene's choice. Level passes false,
    /// so game scenes ask for no banner.
    /// </summary>
    static void Ads(bool banner) { new GameObject("SceneAds").AddComponent<AdsManager>().wantsBanner = banner; }

    // ---- boot ----

    public static void Boot()
    {
        // Creates the persistent managers once, from Host.Boot, before the first scene loads.
        new GameObject("AudioManager").AddComponent<AudioManager>();
        var language = new GameObject("LanguageManager").AddComponent<LanguageManager>();
        language.PossibleLanguages = new LanguageOption[0];
        // Reads Languages/en.json beside the executable with no list of other languages. If the
        // file is missing, ReadAllText throws and Boot stops here.
        language.DefaultLanguage = new TextAsset(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "Languages", "en.json")));
        new GameObject("IAPManager").AddComponent<IAPManager>();

        // Both platform configurations are filled with banner, interstitial and rewarded ids. The
        // test-device lists are left empty.
        var ads = new GameObject("AdsManager").AddComponent<AdsManager>();
        ads.AndroidTestDevices = new string[0];
        ads.IOSTestDevices = new string[0];
        ads.AndroidAppId = "ca-app-pub-3940256099942544~3347511713";
        ads.iOSAppId = "ca-app-pub-3940256099942544~1458002511";
        ads.AndroidConfig = new AdsConfig { BannerId = "ca-app-pub-3940256099942544/6300978111", InterstitialId = "ca-app-pub-3940256099942544/1033173712", RewardedId = "ca-app-pub-3940256099942544/5224354917" };
        ads.iOSConfig = new AdsConfig { BannerId = "ca-app-pub-3940256099942544/2934735716", InterstitialId = "ca-app-pub-3940256099942544/4411468910", RewardedId = "ca-app-pub-3940256099942544/1712485313" };

        // Each data container gets its own file identifier and its own encoding password.
        var kits = new GameObject("KitsDataContainer").AddComponent<KitsDataContainer>();
        kits.PathIdentifier = "kits.dat";
        kits.EncodePassword = "spt-kits-data";
        var purchases = new GameObject("PurchasesDataContainer").AddComponent<PurchasesDataContainer>();
        purchases.PathIdentifier = "purchases.dat";
        purchases.EncodePassword = "spt-purchases-data";
        new GameObject("MainManager").AddComponent<MainManager>();
        new GameObject("LoginManager").AddComponent<LoginManager>();
        new GameObject("CoinsController").AddComponent<CoinsController>();

        // Builds the alert dialog under AlertManager. Its buttons get no key, so no label child is
        // made, and AlertNoLabel and AlertYesLabel are created explicitly.
        var alerts = UI("AlertManager", null).AddComponent<AlertManager>();
        alerts.alert = UI("Alert", alerts.transform);
        alerts.titleLabel = Label("AlertTitle", alerts.alert.transform, null);
        alerts.messageLabel = Label("AlertMessage", alerts.alert.transform, null);
        alerts.falseButton = Button("AlertNo", alerts.alert.transform, null, null);
        alerts.falseLabel = Label("AlertNoLabel", alerts.falseButton.transform, null);
        alerts.trueButton = Button("AlertYes", alerts.alert.transform, null, null);
        alerts.trueLabel = Label("AlertYesLabel", alerts.trueButton.transform, null);
        alerts.interstitialPrefab = Interstitial();

        var loading = UI("LoadingController", null).AddComponent<LoadingController>();
        // The loading canvas's cancel button is wired straight to CancelLoading.
        loading.canvas = Add<LoadingCanvasController>("LoadingCanvas", loading.transform);
        loading.canvas.text = Label("LoadingText", loading.canvas.transform, null);
        loading.canvas.cancelButton = Button("LoadingCancel", loading.canvas.transform, "app_generic_cancel", loading.canvas.CancelLoading).gameObject;

        var transition = new GameObject("TransitionController").AddComponent<TransitionController>();
        // Only TransitionController is marked to survive loads here. Its canvas is built through
        // Prefab, which also marks it that way.
        UnityEngine.Object.DontDestroyOnLoad(transition);
        var canvas = Prefab(UI("TransitionCanvas", null)).AddComponent<TransitionCanvasController>();
        canvas.TransitionAnimator = canvas.gameObject.AddComponent<Animator>();
        transition.TransitionCanvasPrefab = canvas.gameObject;
    }

    /// <summary>
    /// Builds the interstitial template. Subscribe and Close call the controller's
    /// GoToSubscriptionScene and Hide.
    /// </summary>
    static GameObject Interstitial()
    {
        var interstitial = Prefab(UI("Interstitial", null)).AddComponent<InterstitialController>();
        interstitial.ContentTransform = (RectTransform)UI("InterstitialContent", interstitial.transform).transform;
        Label("InterstitialTitle", interstitial.ContentTransform, "app_subscription_interstitial_title");
        interstitial.priceAfterLabel = TextPro("InterstitialPrice", interstitial.ContentTransform).gameObject;
        Button("InterstitialSubscribe", interstitial.ContentTransform, "app_subscription_subscribe", interstitial.GoToSubscriptionScene);
        Button("InterstitialClose", interstitial.ContentTransform, "app_generic_close", interstitial.Hide);
        return interstitial.gameObject;
    }

    // ---- scenes ----

    static void Menu()
    {
        // The Menu canvas carries the tag "menu_main" and a MenuManager whose actions the menu
        // buttons call.
        var canvas = Canvas("Menu");
        canvas.tag = "menu_main";
        var menu = canvas.gameObject.AddComponent<MenuManager>();
        var main = canvas.gameObject.AddComponent<MainMenuController>();
        canvas.gameObject.AddComponent<Animation>();
        var scroll = Scroll("MenuScroll", canvas);
        canvas.gameObject.AddComponent<MenuAnimationController>().scrollView = scroll;
        // ExecuteLayoutsOnce gets the same VerticalLayoutGroup that is added to the scroll content
        // on this line.
        scroll.content.gameObject.AddComponent<ExecuteLayoutsOnce>().layouts = new LayoutGroup[] { scroll.content.gameObject.AddComponent<VerticalLayoutGroup>() };
        // The title uses TranslateTextMeshPro rather than TextPro's key parameter, which would add
        // TranslateText instead.
        TextPro("Title", scroll.content).gameObject.AddComponent<TranslateTextMeshPro>().TranslationKey = "app_menu_title";
        Button("Play", scroll.content, "app_menu_play", menu.PlayAction);
        Button("Kits", scroll.content, "app_menu_kits", menu.KitsAction);
        Button("Settings", scroll.content, "app_menu_settings", menu.SettingsAction);
        Button("Achievements", scroll.content, "app_menu_achievements", menu.AchievementsAction);
        // The RemoveAds button is passed to MainMenuController through removeAdsButtons, so that
        // controller can reach it.
        main.removeAdsButtons = new[] { Button("RemoveAds", scroll.content, "app_menu_remove_ads", menu.RemoveAdsAction).gameObject };
        Sound(true);
        Ads(true);
    }

    static void Kits()
    {
        var canvas = Canvas("Kits");
        var scroll = Scroll("KitsScroll", canvas);
        Header(canvas, scroll, "app_kits_title");
        var cards = canvas.gameObject.AddComponent<KitCardsController>();
        cards.container = Add<VerticalLayoutGroup>("Cards", scroll.content).transform;
        // The cards container sits inside the scroll content, and KitCardsController gets an
        // inactive KitCard template.
        cards.cardPrefab = KitCard();

        scroll.content.gameObject.AddComponent<ContentSizeFitter>();
        scroll.content.gameObject.AddComponent<ContentFitter>();
        var coins = Add<GridLayoutGroup>("GetCoins", scroll.content).transform;
        coins.gameObject.AddComponent<GridLayoutScaler>();
        // Four coin cards. Only the coin pack has a product id. Rate and video have lock durations
        // of 1800 and 300. Subscription has zero reward, so it gets no amount text.
        CoinsCard(coins, "CoinsPack", "app_get_coins_pack", 50, 0, IAPManager.BUY_50_COINS, c => c.BuyCoins);
        CoinsCard(coins, "RateGame", "app_get_coins_rate", 20, 1800, null, c => c.RateGame);
        CoinsCard(coins, "RewardedVideo", "app_get_coins_video", 10, 300, null, c => c.WatchRewardedAd);
        CoinsCard(coins, "Subscription", "app_get_coins_subscription", 0, 0, null, c => c.NavigateToSubscription);
        BackButton(canvas);
        Sound(true);
        Ads(true);
    }

    static KitCard KitCard()
    {
        var card = Prefab(UI("KitCard", null)).AddComponent<KitCard>();
        // Clicking anywhere on the card calls Select on that card.
        card.gameObject.AddComponent<Button>().onClick.AddListener(card.Select);
        card.background = card.gameObject.AddComponent<Image>();
        card.content = (RectTransform)UI("Content", card.transform).transform;
        card.nameLabel = Label("Name", card.content, null);
        card.artistLabel = Label("Artist", card.content, null);
        card.songLabel = Label("Song", card.content, null);
        card.difficultyProgress = Progress("Difficulty", card.content);
        card.starsProgress = Progress("Stars", card.content);
        // PriceTag and Premium are both children of Locked.
        card.lockedContainer = UI("Locked", card.content);
        card.priceContainer = UI("PriceTag", card.lockedContainer.transform);
        card.priceLabel = Label("Price", card.priceContainer.transform, null);
        card.premiumContainer = UI("Premium", card.lockedContainer.transform);
        Label("PremiumLabel", card.premiumContainer.transform, "app_kits_premium");
        return card;
    }

    /// <summary>
    /// The card's key is its object name, and both platforms get the same product id. The action
    /// selector runs on the new card, so c =&gt; c.BuyCoins binds the button to this card's own
    /// BuyCoins.
    /// </summary>
    static void CoinsCard(Transform parent, string name, string key, int reward, float lockDuration, string productId, Func<GetCoinsCard, UnityAction> action)
    {
        var card = Add<GetCoinsCard>(name, parent);
        card.key = name;
        card.rewardCount = reward;
        card.lockDuration = lockDuration;
        card.androidProductId = card.iOSProductId = productId;
        Label(name + "Title", card.transform, key);
        // Shows the amount only for positive rewards, e.g. 50 for the pack and none for
        // Subscription.
        if (reward > 0) Add<Text>(name + "Amount", card.transform).gameObject.AddComponent<TranslateCoinAmount>().Amount = reward;
        card.rewardLabel = TextPro(name + "Reward", card.transform, "app_get_coins_reward");
        card.priceLabel = TextPro(name + "Price", card.transform);
        card.lockedContainer = UI(name + "Locked", card.transform);
        card.timerLabel = TextPro(name + "Timer", card.lockedContainer.transform);
        Button(name + "Button", card.transform, "app_get_coins_get", action(card));
    }

    static void MusicPreview()
    {
        var canvas = Canvas("MusicPreview");
        var menu = canvas.gameObject.AddComponent<MenuManager>();
        var preview = canvas.gameObject.AddComponent<MusicPreviewSlider>();
        preview.playSprite = Blank();
        preview.stopSprite = Blank();
        preview.previewButton = Button("Preview", canvas, "app_preview_listen", preview.TogglePlay);
        preview.slider = Add<Slider>("PreviewSlider", canvas);
        // The slider's value is dropped; OnSliderDrag is called on every change.
        preview.slider.onValueChanged.AddListener(value => preview.OnSliderDrag());
        Button("Play", canvas, "app_preview_play", menu.GameAction);
        BackButton(canvas);
        // No background music here, while a banner is still requested.
        Sound(false);
        Ads(true);
    }

    static LevelController Level(bool calibrating, string builtInKit)
    {
        var camera = new GameObject("Main Camera");
        camera.AddComponent<Camera>();
        camera.AddComponent<CameraController>();
        new GameObject("FPSCounter").AddComponent<FPSCounter>();

        var level = new GameObject("Level").AddComponent<LevelController>();
        level.IsCalibrating = calibrating;
        level.builtInKit = builtInKit;
        level.backSource = level.gameObject.AddComponent<AudioSource>();
        level.frontSource = level.gameObject.AddComponent<AudioSource>();

        var pads = new GameObject("Pads").AddComponent<PadsManager>();
        var columns = new GameObject("Columns").AddComponent<GameColumns2D>();
        var feedback = new GameObject("Feedback").AddComponent<FeedbackManager>();
        // Builds four columns keyed D, F, J and K with indices 0 to 3. The same index is used in
        // pads.columns and feedback.Columns, so entry i in both refers to one column, e.g. index 2
        // is "ColumnJ".
        pads.columns = new TrackColumn[4];
        feedback.Columns = new Transform[4];
        var keys = new[] { KeyCode.D, KeyCode.F, KeyCode.J, KeyCode.K };
        for (int i = 0; i < 4; i++)
        {
            var column = new GameObject("Column" + keys[i]).AddComponent<TrackColumn>();
            column.transform.SetParent(columns.transform);
            column.index = i;
            column.keyCode = keys[i];
            pads.columns[i] = column;
            feedback.Columns[i] = column.transform;
        }
        columns.leftMargin = columns.rightMargin = true;
        new GameObject("Triggers").AddComponent<TrackTriggers>();
        // PerfectArea gets a top offset of -3.5.
        new GameObject("PerfectArea").AddComponent<PerfectArea>().topOffset = -3.5f;

        // The precision text holds Grade and Points as TextMeshPro under one container. Host.Grade
        // reads these two labels.
        var precision = new GameObject("PrecisionText").AddComponent<PrecisionText>();
        precision.container = new GameObject("PrecisionContainer").transform;
        precision.container.SetParent(precision.transform);
        precision.precisionText = new GameObject("Grade").AddComponent<TextMeshPro>();
        precision.precisionText.transform.SetParent(precision.container);
        precision.scoreText = new GameObject("Points").AddComponent<TextMeshPro>();
        precision.scoreText.transform.SetParent(precision.container);
        pads.precisionText = precision;

        var canvas = Canvas("GameCanvas");
        Add<InvisibleGraphic>("TouchArea", canvas);
        new GameObject("EditorGuides").AddComponent<DestroyOnPlay>();
        var special = canvas.gameObject.AddComponent<SpecialManager>();
        special.background = new GameObject("SpecialBackground").AddComponent<SpecialBackground>();
        // The special background and the special button both start inactive.
        special.background.gameObject.SetActive(false);
        new GameObject("SpecialShadow").AddComponent<SpecialShadow>();
        special.progressBar = Add<SpecialProgress>("SpecialProgress", canvas);
        special.progressBar.foreground = (RectTransform)UI("SpecialBar", special.progressBar.transform).transform;
        special.progressBar.particles = UI("SpecialParticles", special.progressBar.transform).AddComponent<ParticleSystem>();
        special.button = Button("SpecialButton", canvas, "app_game_special", special.Activate).gameObject.AddComponent<SpecialButton>();
        special.button.gameObject.SetActive(false);
        var combo = Add<PerfectComboText>("PerfectCombo", canvas);
        combo.multiplierText = TextPro("Multiplier", combo.transform);
        // Pause and Resume are both present at the same time.
        Button("Pause", canvas, "app_game_pause", level.Pause);
        Button("Resume", canvas, "app_game_resume", level.Resume);
        BackButton(canvas);
        Sound(false);
        Ads(false);
        return level;
    }

    static void Calibration()
    {
        // Builds a full level in calibration mode with the Tutorial kit, then adds a separate
        // calibration canvas on top.
        Level(true, "Tutorial");
        var canvas = Canvas("CalibrationCanvas");
        var calibration = canvas.gameObject.AddComponent<CalibrationSlider>();
        calibration.slider = Add<Slider>("Delay", canvas);
        calibration.sugestionSlider = Add<Slider>("Suggestion", canvas);
        calibration.delayLabel = TextPro("DelayLabel", canvas);
        // DelayUp and DelayDown differ only in their increase flag.
        Add<CalibrationSliderButton>("DelayUp", canvas).increase = true;
        Add<CalibrationSliderButton>("DelayDown", canvas).increase = false;
        Button("RestoreDelay", canvas, "app_calibration_restore", calibration.RestoreDelayToDefault);
    }

    static void Settings()
    {
        var canvas = Screen("Settings", "app_settings_title");
        var menu = canvas.gameObject.AddComponent<MenuManager>();
        // These buttons get no key, so each label is created below and handed to
        // TranslatableTextsController with its own translation key.
        var calibration = Button("Calibration", canvas, null, () => menu.PushScene("Calibration"));
        var tutorial = Button("Tutorial", canvas, null, menu.TutorialAction);
        var register = Button("Register", canvas, null, () => menu.PushScene("Register"));
        var login = Button("Login", canvas, null, () => menu.PushScene("Login"));
        var logout = Button("Logout", canvas, null, () => LoginManager.Instance.Logout());
        // Reads AudioManager.Instance at click time and flips the mute flag. It then plays the
        // switch effect through ForcePlayEffect, and either stops the music when muted or plays it
        // again if needed.
        var sounds = Button("Sounds", canvas, null, () => {
            var audio = AudioManager.Instance;
            audio.IsSystemSoundMuted = !audio.IsSystemSoundMuted;
            audio.ForcePlayEffect(AudioManager.SWITCH_ON_OFF);
            if (audio.IsSystemSoundMuted) audio.StopBackgroundMusic();
            else audio.PlayBackgroundMusicIfNeeded();
        });
        canvas.gameObject.AddComponent<TranslatableTextsController>().TranslatableTexts = new[] {
            new TranslatableText { Text = Label("CalibrationLabel", calibration.transform, null), TranslationKey = "app_settings_calibration" },
            new TranslatableText { Text = Label("TutorialLabel", tutorial.transform, null), TranslationKey = "app_settings_tutorial" },
            new TranslatableText { Text = Label("RegisterLabel", register.transform, null), TranslationKey = "app_settings_register" },
            new TranslatableText { Text = Label("LoginLabel", login.transform, null), TranslationKey = "app_settings_login" },
            new TranslatableText { Text = Label("LogoutLabel", logout.transform, null), TranslationKey = "app_settings_logout" },
            new TranslatableText { Text = Label("SoundsLabel", sounds.transform, null), TranslationKey = "app_settings_sounds" }
        };
        // The AdsTest button also carries DestroyIfRelease.
        Button("AdsTest", canvas, "app_ads_test_title", () => menu.PushScene("AdsTest")).gameObject.AddComponent<DestroyIfRelease>();
    }

    static void Achievements()
    {
        var canvas = Screen("Achievements", "app_achievements_title");
        var stepper = Add<StepperProgress>("KitsPlayed", canvas);
        stepper.background = Add<Image>("StepperBackground", stepper.transform);
        stepper.foreground = Add<Image>("StepperForeground", stepper.transform);
        // The KitsPlayed stepper is set with enabledCount 2.
        stepper.enabledCount = 2;
        var overlay = Add<Image>("Overlay", canvas).gameObject.AddComponent<OverlayBackground>();
        // Dim calls Show on the overlay, and Share calls ShareImg on a Share component added to
        // the canvas.
        Button("Dim", canvas, "app_achievements_dim", overlay.Show);
        Button("Share", canvas, "app_achievements_share", canvas.gameObject.AddComponent<Share>().ShareImg);
    }

    static void RemoveAds()
    {
        var canvas = Screen("RemoveAds", "app_remove_ads_title");
        var controller = canvas.gameObject.AddComponent<RemoveAdsController>();
        controller.termsURL = "https://superpadstiles.example/terms";
        controller.privacyURL = "https://superpadstiles.example/privacy";
        // Each lambda reads IAPManager.Instance when clicked, not when the scene is built.
        Button("Week", canvas, "app_remove_ads_week", () => IAPManager.Instance.BuyProduct(IAPManager.SUBSCRIPTION_WEEK));
        Button("Month", canvas, "app_remove_ads_month", () => IAPManager.Instance.BuyProduct(IAPManager.SUBSCRIPTION_MONTH));
        Button("Year", canvas, "app_remove_ads_year", () => IAPManager.Instance.BuyProduct(IAPManager.SUBSCRIPTION_YEAR));
        // The Restore button is handed to RemoveAdsController as restoreButton.
        controller.restoreButton = Button("Restore", canvas, "app_remove_ads_restore", () => IAPManager.Instance.RestorePurchases()).gameObject;
        Button("Terms", canvas, "app_remove_ads_terms", controller.clickTermsOfUseButton);
        Button("Privacy", canvas, "app_remove_ads_privacy", controller.clickPrivacyPolicyButton);
        Button("MoreInfo", canvas, "app_remove_ads_more_info", controller.ShowMoreInfo);
        TextPro("Conditions", canvas).gameObject.AddComponent<ConditionsController>();
    }

    static void RegisterScreen()
    {
        var canvas = Screen("Register", "app_register_title");
        var register = canvas.gameObject.AddComponent<RegisterController>();
        register.picturePlaceholder = Add<Image>("PicturePlaceholder", canvas);
        register.picture = Add<Image>("Picture", canvas);
        // The picture starts disabled, so Host's "show" lists it as "hidden" until something
        // enables it.
        register.picture.enabled = false;
        Button("PictureButton", canvas, "app_register_picture", register.SelectPicture);
        register.nameInput = Add<InputField>("Name", canvas);
        register.emailInput = Add<InputField>("Email", canvas);
        register.passwordInput = Add<InputField>("Password", canvas);
        register.registerButton = Button("RegisterButton", canvas, "app_register_button", register.Register);
    }

    static void LoginScreen()
    {
        var canvas = Screen("Login", "app_login_title");
        var login = canvas.gameObject.AddComponent<LoginController>();
        // The login screen has only email and password fields, plus a button calling Login.
        login.emailInput = Add<InputField>("Email", canvas);
        login.passwordInput = Add<InputField>("Password", canvas);
        login.loginButton = Button("LoginButton", canvas, "app_login_button", login.Login);
    }

    static void AdsTest()
    {
        var canvas = Screen("AdsTest", "app_ads_test_title");
        var test = canvas.gameObject.AddComponent<AdsTest>();
        test.bannerButton = Button("Banner", canvas, null, test.ToggleBanner);
        test.interstitialButton = Button("Interstitial", canvas, null, test.ShowInterstitial);
        test.rewardedButton = Button("Rewarded", canvas, null, test.ShowRewarded);
        // Button labels are TextMeshPro objects paired with keys through
        // TranslatableTextsMeshProController.
        canvas.gameObject.AddComponent<TranslatableTextsMeshProController>().TranslatableTextsMeshPro = new[] {
            new TranslatableTextMeshPro { TextMesh = TextPro("BannerLabel", test.bannerButton.transform), TranslationKey = "app_ads_test_banner" },
            new TranslatableTextMeshPro { TextMesh = TextPro("InterstitialLabel", test.interstitialButton.transform), TranslationKey = "app_ads_test_interstitial" },
            new TranslatableTextMeshPro { TextMesh = TextPro("RewardedLabel", test.rewardedButton.transform), TranslationKey = "app_ads_test_rewarded" }
        };
        // A banner manager set to load and show on its own. Host reports its visibility by reading
        // its private banner field.
        var banner = new GameObject("BannerManager").AddComponent<AdBannerManager>();
        banner.androidId = "ca-app-pub-3940256099942544/6300978111";
        banner.ioId = "ca-app-pub-3940256099942544/2934735716";
        banner.autoLoad = banner.autoShow = true;
    }
}
