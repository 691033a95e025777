// The game's one scene, built in code as the engine would load it from the editor's scene file (which is not part
// of the scripts): every MonoBehaviour of the build on the objects its code expects, each serialized field it reads
// filled, each button named after its handler with its onClick wired to it, and the assets in their plainest form
// with blank placeholder art. The README lists the object names. GameplayScene.Build (cells, tower, chunk
// templates) runs last.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Assets.Editing;
using Assets.Runtime.Data;
using Assets.Scripts.Controls;
using Assets.Scripts.Core;
using Assets.Scripts.Level;
using Assets.Scripts.Player;
using Assets.Scripts.Sound;
using Assets.Scripts.Themes;
using Assets.Scripts.Tools;
using Assets.Scripts.Tutorial;
using Assets.Scripts.UI;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using Object = UnityEngine.Object;

/// <summary>
/// Builds the whole scene in code and fills each component's serialized fields by name through
/// reflection. Build creates the objects and wires them in one pass, then hands off to
/// GameplayScene.Build. Settings and Fade stay readable after the build. The canvas field only
/// serves Screen during the build.
/// </summary>
public static class Scene
{
    /// <summary>The one GameSettingsData asset (its defaults), shared by every component that reads it.</summary>
    public static GameSettingsData Settings { get; private set; }

    /// <summary>GuiController's full-screen fade image: while it blocks raycasts no pointer reaches what is under it.</summary>
    public static Image Fade { get; private set; }

    /// <summary>
    /// Set in Build just before the first Screen call. Screen parents every screen under it, so a
    /// Screen call made before that point would pass a null parent to Obj and make a root object.
    /// </summary>
    private static GameObject canvas;

    /// <summary>Sets a field of target by name, public or private, declared on its type or a base type.</summary>
    public static void Set(object target, string field, object value)
    {
        // Walks from the most derived type up to object. DeclaredOnly makes each step see only
        // that type's own fields, and GetField on a derived type does not return a base type's
        // private fields. The first match wins, so a derived field with the same name as a base
        // field is the one that gets set.
        for (Type t = target.GetType(); t != null; t = t.BaseType)
        {
            // Static is included, so a static field with this name is also found. For a static
            // field, SetValue ignores the target.
            FieldInfo f = t.GetField(field, BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly);
            if (f != null)
            {
                // Reflection does not convert the value to the field's type. A value of the wrong
                // type makes SetValue throw instead of setting the field.
                f.SetValue(target, value);
                return;
            }
        }
        // Reached only when no type in the chain declares the name. A misspelled field name
        // therefore stops the build instead of leaving the field at its default.
        throw new MissingFieldException(target.GetType().Name, field);
    }

    public static void Build()
    {
        // Created first because several Add calls below pass this same instance. The settings that
        // LevelMover, PlayerController and the other components read are therefore one object.
        Settings = ScriptableObject.CreateInstance<GameSettingsData>();

        // Managers, the camera and the level: active at load, so their Awake subscribes before the data loads.
        GameObject cameraObject = Obj("Main Camera");
        // Unity's main-camera lookup goes by this tag, so code that asks for the main camera finds
        // this object.
        cameraObject.tag = "MainCamera";
        cameraObject.transform.position = new Vector3(4f, 12f, -14f);
        cameraObject.AddComponent<Camera>().orthographicSize = 10f;
        // The keys are (0,0), (1,1) and (2,1): the curve rises over the first unit of time and
        // then holds at 1.
        Add<CameraFollow>(cameraObject).onLevelDownCurve = Curve(0, 0, 1, 1, 2, 1);

        GameController gameController = Add<GameController>(Obj("GameController"));
        // Each Add call takes its component's serialized fields as name, value pairs after the
        // object.
        GameDataManager dataManager = Add<GameDataManager>(Obj("GameDataManager"), "gameSettingsData", Settings);
        Add<IAPManager>(Obj("IAPManager"));
        Add<AchievementsMonitor>(Obj("AchievementsMonitor"));
        GameObject sound = Obj("BackgroundSoundController");
        Add<BackgroundSoundController>(sound, "menuAmbient", Ambient(sound, "MenuAmbient"), "runningSound", Ambient(sound, "RunningSound"));
        Add<InternetChecker>(Obj("InternetChecker"));
        InputSchemeController schemeController = Add<InputSchemeController>(Obj("InputSchemeController"));
        PlayerInputButtons inputButtons = Add<PlayerInputButtons>(Obj("PlayerInputButtons"));

        GameObject level = Obj("Level");
        // Four chunks, Chunk0 to Chunk3, under Level. GameplayScene finds them again by these
        // names with the same count of 4, so renaming them or changing the count here breaks its
        // lookup. The same array also goes to PlayerMapLinker.
        ChunkMap[] chunks = Enumerable.Range(0, 4).Select(i =>
        {
            GameObject chunk = Obj("Chunk" + i, level);
            chunk.AddComponent<BoxCollider>();
            return chunk.AddComponent<ChunkMap>();
        }).ToArray();
        // Starts hidden. It becomes LevelMover's previousRecordMark.
        GameObject recordMark = Obj("PreviousRecordMark", level, false);
        // A root object with four empty children. GameplayScene finds it by the name
        // "Transitions", and its transform is shared by LevelMover, ChunkRecycler and the
        // generator.
        GameObject transitions = Obj("Transitions");
        for (int i = 0; i < 4; i++)
        {
            Obj("Transition" + i, transitions);
        }
        // LevelMover sits on the Level object itself, which is the parent of the chunks and the
        // record mark.
        LevelMover levelMover = Add<LevelMover>(level, "transitionsRoot", transitions.transform, "previousRecordMark", recordMark.transform, "gameSettingsData", Settings);
        // This object carries LevelGenerator, TutorialController and, once GameplayScene.Build
        // runs, the ChunkGenerator it finds here by name.
        GameObject levelGeneratorObject = Obj("LevelGenerator");
        Add<LevelGenerator>(levelGeneratorObject, "gameSettingsData", Settings);
        // These field names are capitalized as they stand in the component. Set matches names
        // exactly.
        TutorialController tutorialController = Add<TutorialController>(levelGeneratorObject,
            "TapLeftTutorialText", "Tap the left side\nto move left", "TapRightTutorialText", "Tap the right side\nto move right");
        ChunkRecycler chunkRecycler = Add<ChunkRecycler>(Obj("ChunkRecycler"), "transitionsRoot", transitions.transform);
        Add<PlayerMapLinker>(Obj("PlayerMapLinker"), "chunkMaps", chunks, "chunkRecycler", chunkRecycler,
            "buryPitSignPrefab", Prefab("BuryPitSign", false), "buryPitSignGroundPrefab", Prefab("BuryPitSignGround", false));
        // All three ground prefabs get the Ground tag. SelfElumStick, like the pit signs above,
        // passes false and stays untagged.
        Add<ThemesPool>(Obj("ThemesPool"), "themesContainer", Themes(), "groundPrefab", Prefab("Ground"),
            "groundRetroWavePrefab", Prefab("GroundRetroWave"), "groundWithShadowPrefab", Prefab("GroundWithShadow"),
            "selfElumStickPrefab", Prefab("SelfElumStick", false));
        GameObject player = Obj("Player");
        // Same x as the camera. GameplayScene.BuildTower sets the same position again.
        player.transform.position = new Vector3(4f, 0f, 0f);
        // Must be added before GameplayScene.Build, which fetches it from Player with GetComponent
        // to give it the tower.
        Add<PlayerController>(player, "gameSettingsData", Settings, "facingRotationDelay", 0.1f, "moveCurve", Curve(0, 0, 1, 1));

        // The daily prize box: a 3D object with the box animator; the animation event at the end of "OpenBox" calls
        // DailyPrize.OnBoxOpened on this object. Its coins fly from the blow center to the coins counter icon.
        GameObject prizeBox = Obj("PrizeBox");
        prizeBox.transform.position = new Vector3(4f, 14f, -8f);
        // Hidden at load. It is also listed in GuiController's dailyPrize array, so this 3D model
        // is shown and hidden together with the prize screen.
        GameObject box = Obj("Box", prizeBox, false);
        box.AddComponent<MeshFilter>().mesh = new Mesh { name = "Box" };
        box.AddComponent<MeshRenderer>();
        Animator animator = prizeBox.AddComponent<Animator>();
        animator.AddClip("BoxClosed", 1f);
        // The third argument names the event raised at the end of the clip. That event is the call
        // into DailyPrize.OnBoxOpened described above.
        animator.AddClip("OpenBox", 1f, "OnBoxOpened");
        GameObject blowCenter = Obj("BlowCenter", prizeBox);
        Transform[] coins = Enumerable.Range(0, 10).Select(i =>
        {
            GameObject coin = Obj("PrizeCoin" + i, prizeBox);
            // The coins are placed on a unit circle, 0.63 radians apart. Ten steps cover 6.3
            // radians, just over one full turn: coin 0 sits at (1,0) and coin 5 near (-1,0).
            coin.transform.localPosition = new Vector3(Mathf.Cos(i * 0.63f), Mathf.Sin(i * 0.63f), 0f);
            coin.AddComponent<MeshRenderer>();
            return coin.transform;
        }).ToArray();
        ParticleSystem[] boxParticles = { Obj("OpenBoxParticles", prizeBox).AddComponent<ParticleSystem>() };

        // The GUI: GuiController and the coins counter on the canvas; one object per screen, only the running
        // game's screen active at load (GuiController starts in Gameplay and its first fade-out hides it).
        // StoreScreen and DailyPrize subscribe to the data load in Awake, so they sit on objects active at load (the
        // canvas, the prize box) and fill screens that stay hidden until shown; GameoverScreen sits on its screen, as
        // its OnHomeClick hides its own object and its OnEnable reads the loaded data.
        canvas = Obj("Canvas");
        // The canvas gets a RectTransform before any child exists. Obj gives a child a
        // RectTransform only when its parent has one, so this line is what makes the whole UI tree
        // use RectTransforms.
        canvas.AddComponent<RectTransform>();
        GuiController gui = Add<GuiController>(canvas);
        CoinsCounter coinsCounter = Add<CoinsCounter>(canvas);
        StoreScreen storeScreen = Add<StoreScreen>(canvas);
        // DailyPrize sits on the prize box rather than the canvas. The scale curve keys (0,0),
        // (0.5,1) and (1,0) make it rise and come back to zero.
        DailyPrize dailyPrize = Add<DailyPrize>(prizeBox, "prizeBoxAnimator", animator, "onOpenBoxParticles", boxParticles,
            "coinsBlowCenter", blowCenter.transform, "coinsModels", coins, "coinsMaterial", new Material(),
            "coinsCounterScaleEffectCurve", Curve(0, 0, 0.5f, 1, 1, 0));

        // Running game.
        GameObject gameplay = Screen("GameplayScreen", true);
        Button(gameplay, "OnPauseClick", gui.OnPauseClick, CommonButton.ButtonType.pause);
        GameObject distanceRoot = Obj("DistancePassed", gameplay);
        TMP_Text distance = Label(distanceRoot, "Distance", "0");
        // The counter's root starts hidden. Its controller sits on an active sibling and receives
        // the root as counterRoot.
        GameObject untilRecord = Obj("UntilNewRecord", gameplay, false);
        UntilNewRecordCounter recordCounter = Add<UntilNewRecordCounter>(Obj("UntilNewRecordCounter", gameplay),
            "counterRoot", untilRecord, "distanceLeftLabel", Label(untilRecord, "UntilNewRecordText"));
        Image bulletTimeEffect = Img(gameplay, "BulletTimeEffect", new Color(0.3f, 0.6f, 1f, 0.4f));
        // normalColor has zero alpha. The curve keys map a time scale of 0.6 to 0 and 1 to 1.
        BulletTimeButton bulletTime = Add<BulletTimeButton>(Obj("BulletTimeButton", gameplay), "gameSettings", Settings,
            "bulletTimeParticles", new[] { Obj("BulletTimeParticles", gameplay).AddComponent<ParticleSystem>() },
            "bulletTimeEffect", bulletTimeEffect, "normalColor", new Color(1f, 1f, 1f, 0f), "timeScaleToColor", Curve(0.6f, 0, 1, 1));
        // A fully transparent image over the play field that carries the input listener.
        Img(gameplay, "PlayField", new Color(1f, 1f, 1f, 0f)).gameObject.AddComponent<PlayerInputListener>();
        GameObject sideInput = Obj("SideInput", gameplay);
        // PlayerInputButtons was added earlier with no fields, because its surfaces exist only
        // now. It is filled here one field at a time.
        Set(inputButtons, "ScreenRoot", sideInput);
        // Both side surfaces get a 0.05 alpha image, so they are barely visible.
        Set(inputButtons, "LeftScreen", Img(sideInput, "LeftInput", new Color(1f, 1f, 1f, 0.05f)).gameObject.AddComponent<InputSurface>());
        Set(inputButtons, "RightScreen", Img(sideInput, "RightInput", new Color(1f, 1f, 1f, 0.05f)).gameObject.AddComponent<InputSurface>());
        // Hidden at load. The tutorial controller receives it together with the label inside it
        // and its click button.
        GameObject description = Obj("TutorialDescription", gameplay, false);
        Set(tutorialController, "tutorialDescriptionRoot", description);
        Set(tutorialController, "tutorualDescription", Label(description, "TutorialText"));
        Button(description, "OnTutorialDescriptionClick", tutorialController.OnTutorialDescriptionClick);
        Set(tutorialController, "arrows", Obj("Arrows", gameplay, false));
        // Assigned directly rather than through Set, as members of the controller.
        tutorialController.TapLeftPopup = Obj("TapLeftPopup", gameplay, false);
        tutorialController.TapRightPopup = Obj("TapRightPopup", gameplay, false);

        // Start menu (and the skin scroller shown with it).
        GameObject startMenu = Screen("StartMenuScreen");
        GameObject gameName = Obj("GameName", startMenu);
        GameObject lastRun = Obj("LastRun", startMenu, false);
        TMP_Text lastRunScore = Label(lastRun, "LastRunScore", "0");
        // The best score label is a child of its button, and LevelMover later receives it as
        // bestScoreMainMenu.
        TMP_Text bestScore = Label(Button(startMenu, "OnBestScoreClick", gui.OnBestScoreClick).gameObject, "BestScore", "Best 0");
        Button(startMenu, "OnStartGameClick", gameController.OnStartGameClick);
        Button(startMenu, "OnStoreClick", gui.OnStoreClick);
        // Kept so that GameEditingManager.Refresh can be added to its onClick once the editing
        // panel exists.
        CommonButton settingsButton = Button(startMenu, "OnSettingsClick", gui.OnSettingsClick);
        Button(startMenu, "OnShareProgressClick", gui.OnShareProgressClick);
        Button(startMenu, "OnTutorialClick", gui.OnTutorialClick);
        // Kept for GuiController's moreAppsBtn field.
        CommonButton moreApps = Button(startMenu, "OnShowMoreAppsClick", gui.OnShowMoreAppsClick);
        GameObject untilPrize = Obj("UntilNewPrize", startMenu);
        UntilNewPrizeTimer prizeTimer = Add<UntilNewPrizeTimer>(untilPrize, "timerLabel", Label(untilPrize, "UntilNewPrizeText"));
        GameObject logo = Obj("Logo", startMenu);
        // Both logos are created active, and ImgLogoSwitch receives both of them.
        Add<ImgLogoSwitch>(logo, "logoIOS", Img(logo, "LogoIOS").gameObject, "logoAndroid", Img(logo, "LogoAndroid").gameObject);
        // An empty screen. GuiController only gets it as skinScroller.
        GameObject skinScroller = Screen("SkinScroller");

        // Game over: revive for coins or for a video, else the countdown ends the run.
        GameObject gameover = Screen("GameoverScreen");
        // Added on the screen itself, unlike StoreScreen and DailyPrize; the comment above gives
        // the reason.
        GameoverScreen gameoverScreen = gameover.AddComponent<GameoverScreen>();
        CommonButton reviveForGold = Button(gameover, "OnReviveForGoldClick", gameoverScreen.OnReviveForGoldClick);
        ((RectTransform)reviveForGold.transform).anchoredPosition = new Vector2(-150f, -200f);
        CommonButton reviveForVideo = Button(gameover, "OnReviveForCommercialClick", gameoverScreen.OnReviveForCommercialClick);
        ((RectTransform)reviveForVideo.transform).anchoredPosition = new Vector2(150f, -200f);
        // Filled after its buttons and labels exist. The revive countdown is 5 seconds.
        Fill(gameoverScreen, "reviveForGoldButton", reviveForGold.gameObject, "reviveForGoldValueLabel", Label(reviveForGold.gameObject, "ReviveForGoldCost"),
            "reviveForCommercial", reviveForVideo.gameObject, "reviveStartCountdown", Label(gameover, "ReviveCountdown"),
            "gameOverCountdown", 5f, "gameSettingsData", Settings);
        // The screen prefix gives each screen's home button a distinct object name.
        Button(gameover, "GameoverScreen.OnHomeClick", gameoverScreen.OnHomeClick, CommonButton.ButtonType.home);

        // Store: three coin packs with their store prices, coins for a video.
        GameObject store = Screen("StoreScreen");
        // Each pack is a button whose labels are placed inside it. Cost labels show "-" until they
        // are filled.
        GameObject smallPack = Button(store, "OnSmallPackClick", storeScreen.OnSmallPackClick).gameObject;
        GameObject mediumPack = Button(store, "OnMediumPackClick", storeScreen.OnMediumPackClick).gameObject;
        GameObject bigPack = Button(store, "OnBigPackClick", storeScreen.OnBigPackClick).gameObject;
        CommonButton videoButton = Button(store, "OnWatchRVForCoinsClick", storeScreen.OnWatchRVForCoinsClick);
        Img(videoButton.gameObject, "VideoIcon");
        // The field names are used exactly as the component declares them, mediumPackCostGainValue
        // included.
        Fill(storeScreen, "smallPackCoinsGainValue", Label(smallPack, "SmallPackCoins"), "smallPackCostValue", Label(smallPack, "SmallPackCost", "-"),
            "mediumPackCoinsGainValue", Label(mediumPack, "MediumPackCoins"), "mediumPackCostGainValue", Label(mediumPack, "MediumPackCost", "-"),
            "bigPackCoinsGainValue", Label(bigPack, "BigPackCoins"), "bigPackCostGainValue", Label(bigPack, "BigPackCost", "-"),
            "coinsGainForVideoValue", Label(videoButton.gameObject, "VideoCoins"), "rvForCoinsButton", videoButton);
        // The store's home button goes through GuiController.OnHomeClick, not through StoreScreen.
        Button(store, "StoreScreen.OnHomeClick", gui.OnHomeClick, CommonButton.ButtonType.home);

        // Daily prize: the open button hides itself (DailyPrize.ShowPrize shows it again).
        GameObject prizeScreen = Screen("DailyPrizeScreen");
        CommonButton openPrize = Button(prizeScreen, "OnOpenPrizeClick", dailyPrize.OnOpenPrizeClick);
        // UnityEvent calls its listeners in the order they were added, so OnOpenPrizeClick runs
        // before the button hides itself.
        openPrize.onClick.AddListener(() => openPrize.gameObject.SetActive(false));
        dailyPrize.openDailyPrizeButton = openPrize.gameObject;
        // Only part of DailyPrize's fields are set here. The coins counter fields follow near the
        // end of Build, once the counter label exists, because Set can be applied to the same
        // target at any later point.
        Fill(dailyPrize, "totalCoinsGained", Label(prizeScreen, "TotalCoinsGained"), "untilNewPrizeTimer", prizeTimer);

        // The question about a notification for the next gift.
        GameObject notification = Screen("NotificationScreen");
        Label(notification, "NotificationQuestion", "Notify me when\nthe next gift is ready?");
        GiftNotification gift = Add<GiftNotification>(notification, "timeLeftText", Label(notification, "TimeLeft"));
        Button(notification, "OnYesClick", gift.OnYesClick);
        Button(notification, "OnNoClick", gift.OnNoClick);

        // How to play, with a replay of the tutorial.
        GameObject tutorial = Screen("TutorialScreen");
        Label(tutorial, "HowToPlay", "How to play");
        Button(tutorial, "OnStartTutorialClick", gameController.OnStartTutorialClick);
        Button(tutorial, "TutorialScreen.OnHomeClick", gui.OnHomeClick, CommonButton.ButtonType.home);

        // Settings: two tabs, the general one (control scheme, consent, for parents, web link) and the editing one
        // (pickup distance, side speed, clear saves, test mode).
        GameObject settings = Screen("SettingsScreen");
        GameObject general = Obj("GeneralPanel", settings);
        // The editing panel starts hidden. Each tab's InlayButton holds its own panel as its inlay
        // item, and only the general tab is the default.
        GameObject editing = Obj("EditingPanel", settings, false);
        Tab(settings, "GeneralTab", true, general);
        Tab(settings, "EditingTab", false, editing);
        schemeController.InputToggle = Toggle(general, "InputToggle", "Drag", "Buttons");
        // The privacy policy button is returned so the consent manager can list it. The terms of
        // use button is in neither list.
        GameObject privacy = ForParents(general, ForParentsButtons.ButtonName.PrivacyPolicy);
        ForParents(general, ForParentsButtons.ButtonName.TermsOfUse);
        ConsentFormManager consent = general.AddComponent<ConsentFormManager>();
        consent.buttonsNoConsent = new List<GameObject> { privacy };
        // The privacy settings button is created inline and is the only entry in the consent list.
        consent.buttonsConsent = new List<GameObject> { Button(general, "OnPrivacySettingsButtonClick", consent.OnPrivacySettingsButtonClick).gameObject };
        Add<WebLinkButton>(Img(general, "WebLinkButton").gameObject, "url", "https://publisher.example/more_games.html");
        GameEditingManager editingManager = editing.AddComponent<GameEditingManager>();
        editingManager.PickupMinimumDistanceField = Field(editing, "PickupMinimumDistance", editingManager.UpdatePickupMinimumDistance);
        // Added after gui.OnSettingsClick, so the editing values refresh each time the settings
        // screen is opened.
        settingsButton.onClick.AddListener(editingManager.Refresh);
        Field(editing, "SideInputSpeed", ControlSchemeManager.UpdateSideSpeedFromButton);
        // The slider runs up to 10 and starts at the current side speed. Its label uses the
        // invariant culture, so the decimal separator is always a point.
        Slider slider = Obj("SideSpeedSlider", editing).AddComponent<Slider>();
        slider.maxValue = 10f;
        slider.value = ControlSchemeManager.GetSideInputSpeed();
        GameObject sliderLabel = Obj("SliderLabel", editing);
        sliderLabel.AddComponent<Text>().text = slider.value.ToString(System.Globalization.CultureInfo.InvariantCulture);
        SliderHelper sliderHelper = sliderLabel.AddComponent<SliderHelper>();
        // Listeners run in the order added: the speed is stored first, then the slider helper is
        // told of the change.
        slider.onValueChanged.AddListener(ControlSchemeManager.UpdateSideSpeed);
        slider.onValueChanged.AddListener(sliderHelper.OnSliderChanged);
        Button(editing, "OnClearSavesClick", dataManager.OnClearSavesClick);
        Button(editing, "OnEnableTestAchievementsModeClick", gameController.OnEnableTestAchievementsModeClick);
        // Hidden at load. GameController receives it as cheatButtons.
        GameObject cheatButtons = Obj("CheatButtons", editing, false);
        // Placed on the settings screen rather than in a panel, so it stays visible on both tabs.
        Button(settings, "SettingsScreen.OnHomeClick", gui.OnHomeClick, CommonButton.ButtonType.home);

        // Sharing the distance record (after a record run) and the skin collection.
        GameObject shareRecord = Screen("ShareRecordScreen");
        TMP_Text recordDistance = Label(shareRecord, "RecordDistance");
        TMP_Text shareBonus = Label(shareRecord, "ShareBonus");
        Image shareRecordIcon = Img(shareRecord, "ShareRecordIcon");
        // The helper gets the record distance label, which LevelMover also fills through
        // bestDistanceScoreScreenshot.
        ScreenshotHelper screenshotHelper = Add<ScreenshotHelper>(shareRecord, "distanceRecordLabel", recordDistance);
        Button(shareRecord, "OnRestartClick", gameController.OnRestartClick);
        Button(shareRecord, "ShareRecordScreen.OnHomeClick", gui.OnHomeClick, CommonButton.ButtonType.home);
        GameObject shareProgress = Screen("ShareProgressScreen");
        ShareProgressScreen progressScreen = shareProgress.AddComponent<ShareProgressScreen>();
        // One locked sprite is shared by the screen's locked field and every entry of the progress
        // container.
        Sprite locked = new Sprite { name = "Locked" };
        // One icon per SkinType in enum order, each with a "?" lock label as its child. The icon's
        // index is the skin's position in the enum.
        Image[] progressImages = Enumerable.Range(0, Enum.GetValues(typeof(SkinType)).Length).Select(i =>
        {
            Image icon = Img(shareProgress, "SkinIcon" + i);
            Label(icon.gameObject, "SkinIcon" + i + "Lock", "?");
            return icon;
        }).ToArray();
        TMP_Text shareCollectionBonus = Label(shareProgress, "ShareCollectionBonus");
        // ShareCollection receives the bonus label's object, not the label itself.
        ShareCollection shareCollection = Add<ShareCollection>(shareProgress, "shareBonus", shareCollectionBonus.gameObject);
        Fill(progressScreen, "bestScoreText", Label(shareProgress, "CollectionBest"), "collectionTextTop", Label(shareProgress, "CollectionTop"),
            "progressImages", progressImages, "locked", locked, "progressDataContainer", Progress(locked), "shareCollection", shareCollection);
        Image shareProgressIcon = Img(shareProgress, "ShareProgressIcon");
        Button(shareProgress, "ShareProgressScreen.OnHomeClick", gui.OnHomeClick, CommonButton.ButtonType.home);

        // Pause: the popup with its buttons, and the 3-2-1 countdown shown after it closes.
        GameObject pause = Screen("PauseScreen");
        // The countdown sits on the pause screen beside the popup rather than inside it, so it can
        // stay visible while the popup is hidden.
        TMP_Text countdown = Label(pause, "PauseCountdown");
        GameObject pausePopUp = Obj("PausePopUp", pause);
        Button(pausePopUp, "OnUnpauseClick", gui.OnUnpauseClick);
        Button(pausePopUp, "PauseScreen.OnHomeClick", gui.OnHomeClick, CommonButton.ButtonType.home);

        // Over every screen: the coins counter (its green cross opens the store), the no-connection popup, the fade.
        CommonButton coinsButton = Button(canvas, "OnCoinsCounterClick", gui.OnCoinsCounterClick);
        HorizontalLayoutGroup coinsGroup = coinsButton.gameObject.AddComponent<HorizontalLayoutGroup>();
        // Guarded so that the left padding below always has an object to write into.
        if (coinsGroup.padding == null)
        {
            coinsGroup.padding = new RectOffset();
        }
        coinsGroup.padding.left = 100;
        coinsButton.gameObject.AddComponent<SqueezeForIphoneX>().scaleValue = new Vector2(0.9f, 0.9f);
        Image greenCross = Img(coinsButton.gameObject, "GreenCross", new Color(0.2f, 0.8f, 0.2f, 1f));
        GameObject coinIcon = Img(coinsButton.gameObject, "CoinIcon").gameObject;
        // The coin icon is offset to (-3, 8) inside the button.
        coinIcon.transform.localPosition = new Vector3(-3f, 8f, 0f);
        TMP_Text coinsLabel = Label(coinsButton.gameObject, "Coins", "0");
        GameObject noInternet = Obj("NoInternetPopup", canvas, false);
        Label(noInternet, "NoInternetText", "No internet connection");
        // Closing only deactivates the popup object.
        Button(noInternet, "NoInternetPopup.Close", () => noInternet.SetActive(false));
        // Created after every other canvas child. In Unity UI a later sibling draws over earlier
        // ones, so the fade covers all screens.
        Fade = Img(canvas, "TransitionFade", Color.black);
        Fade.raycastTarget = true;

        // The remaining fields are filled here because they refer to objects made further down,
        // such as the coins label, the record distance label and the screens.
        Fill(coinsCounter, "coinsLabel", coinsLabel, "greenCross", greenCross, "coinsCounterGroup", coinsGroup);
        Fill(dailyPrize, "coinsCounterIcon", coinIcon.transform, "coinsCounterText", coinsLabel);
        Fill(levelMover, "distancePassedLabel", distance, "lastRunScore", lastRunScore, "gameName", gameName,
            "bestScoreMainMenu", bestScore, "bestDistanceScoreScreenshot", new[] { recordDistance }, "untilNewRecordCounter", recordCounter);
        Fill(dataManager, "skinsContainer", Skins(), "shareScreenshotBonusValue", shareBonus, "shareCollectionScreenshotBonusValue", shareCollectionBonus);
        Fill(gameController, "gameoverScreen", gameoverScreen, "screenshotHelper", screenshotHelper, "cheatButtons", cheatButtons);
        // GuiController gets every screen plus the 3D prize box, the fade and the share icons. The
        // field names are used as the component spells them, pauseMenuContdown included.
        Fill(gui, "gameplay", gameplay, "store", store, "shareDistanceRecord", new[] { shareRecord }, "pauseMenu", pause,
            "startMenu", startMenu, "gameover", gameover, "dailyPrize", new[] { prizeScreen, box }, "notification", notification,
            "skinScroller", skinScroller, "tutorial", tutorial, "settings", settings, "shareProgress", new[] { shareProgress },
            "pauseMenuContdown", countdown, "fadeCurve", Curve(0, 0, 1, 1), "transitionFade", Fade,
            "gameoverScreen", gameoverScreen, "bulletTimeButton", bulletTime, "shareProgressScreen", progressScreen,
            "shareIcons", new[] { shareRecordIcon, shareProgressIcon }, "androidShareIcon", new Sprite { name = "AndroidShare" },
            "noInternetConnectionPopup", noInternet, "pausePopUp", pausePopUp, "moreAppsBtn", moreApps);

        // Must run last. It finds LevelGenerator, Chunk0 to Chunk3, Transitions and Player by
        // name, and reads PlayerController from Player.
        GameplayScene.Build();
    }

    // ---- objects

    private static GameObject Obj(string name, GameObject parent = null, bool active = true)
    {
        var go = new GameObject(name);
        // A parentless object is created at the root of the scene.
        if (parent != null)
        {
            go.transform.SetParent(parent.transform, false);
            // The RectTransform is copied down only from a UI parent. Children of 3D objects such
            // as the prize box keep a plain Transform.
            if (parent.GetComponent<RectTransform>() != null)
            {
                go.AddComponent<RectTransform>();
            }
        }
        // The object is deactivated before the caller adds any component, so every component added
        // afterwards starts out on an inactive object.
        if (!active)
        {
            go.SetActive(false);
        }
        return go;
    }

    private static GameObject Screen(string name, bool active = false)
    {
        // Every screen is a direct child of the canvas and is hidden unless asked otherwise.
        return Obj(name, canvas, active);
    }

    private static T Add<T>(GameObject go, params object[] fields) where T : Component
    {
        return Fill(go.AddComponent<T>(), fields);
    }

    /// <summary>Sets fields given as name, value pairs.</summary>
    private static T Fill<T>(T target, params object[] fields)
    {
        // Expects an even count of arguments, alternating names and values. For example ("a", 1,
        // "b", 2) makes two Set calls, and an odd count makes the last name read past the end of
        // the array.
        for (int i = 0; i < fields.Length; i += 2)
        {
            Set(target, (string)fields[i], fields[i + 1]);
        }
        return target;
    }

    private static TMP_Text Label(GameObject parent, string name, string text = "")
    {
        // Every label gets the same font size of 36.
        TMP_Text label = Obj(name, parent).AddComponent<TextMeshProUGUI>();
        label.text = text;
        label.fontSize = 36f;
        return label;
    }

    private static Image Img(GameObject parent, string name, Color? color = null)
    {
        Image image = Obj(name, parent).AddComponent<Image>();
        image.color = color ?? Color.white;
        // Each image gets its own blank sprite named after its object.
        image.sprite = new Sprite { name = name };
        return image;
    }

    /// <summary>A button named after its handler: an image and a CommonButton whose onClick calls the handler.</summary>
    private static CommonButton Button(GameObject parent, string name, UnityAction handler, CommonButton.ButtonType type = CommonButton.ButtonType.simple)
    {
        CommonButton button = Img(parent, name).gameObject.AddComponent<CommonButton>();
        // Both events are created fresh, so AddListener always has an event to add to.
        button.onClick = new UnityEvent();
        button.onPointerDown = new UnityEvent();
        button.onClick.AddListener(handler);
        // The button type is set by name through reflection.
        Set(button, "buttonType", type);
        return button;
    }

    private static CommonToggle Toggle(GameObject parent, string name, string onText, string offText)
    {
        CommonToggle toggle = Img(parent, name).gameObject.AddComponent<CommonToggle>();
        GameObject knob = Img(toggle.gameObject, name + "Knob").gameObject;
        // The knob starts at x = 40, the on side. The off position is its mirror at x = -40, and
        // the down part sits 6 units up.
        knob.transform.localPosition = new Vector3(40f, 0f, 0f);
        GameObject offPosition = Obj(name + "OffPosition", toggle.gameObject);
        offPosition.transform.localPosition = new Vector3(-40f, 0f, 0f);
        GameObject down = Obj(name + "DownPart", toggle.gameObject);
        down.transform.localPosition = new Vector3(0f, 6f, 0f);
        toggle.onClick = new BoolEvent();
        toggle.ToggleOnText = onText;
        toggle.ToggleOffText = offText;
        // All the toggle's visual parts are its own children, each named after the toggle.
        return Fill(toggle, "toggle", knob.transform, "buttonDownPart", down.transform, "offPosition", offPosition.transform,
            "toggleText", Label(toggle.gameObject, name + "Text"), "fadeCurve", Curve(0, 0, 1, 1), "showCurve", Curve(0, 0, 1, 1),
            "moveCurve", Curve(0, 0, 1, 1), "transitionSpeed", 4f,
            "toggleOnBack", Img(toggle.gameObject, name + "OnBack"), "toggleOnFront", Img(toggle.gameObject, name + "OnFront"),
            "toggleOffBack", Img(toggle.gameObject, name + "OffBack"), "toggleOffFront", Img(toggle.gameObject, name + "OffFront"));
    }

    private static void Tab(GameObject parent, string name, bool byDefault, GameObject content)
    {
        Image image = Img(parent, name);
        // The tab's own image is the inlay image: white when active, grey when not.
        Add<InlayButton>(image.gameObject, "inlayImage", image, "activeInlayColor", Color.white, "inactiveInlayColor", Color.grey,
            "defaultInlay", byDefault, "inlayItems", new[] { content });
    }

    private static GameObject ForParents(GameObject parent, ForParentsButtons.ButtonName which)
    {
        // The button starts with a null handler. Clearing removes that runtime listener, so the
        // only listener left is buttonClick on the ForParentsButtons component.
        CommonButton button = Button(parent, "ForParents." + which, null);
        ForParentsButtons links = button.gameObject.AddComponent<ForParentsButtons>();
        links.buttonName = which;
        button.onClick.RemoveAllListeners();
        button.onClick.AddListener(links.buttonClick);
        return button.gameObject;
    }

    private static InputField Field(GameObject parent, string name, UnityAction<string> onEndEdit)
    {
        InputField field = Img(parent, name).gameObject.AddComponent<InputField>();
        // Ensures there is an event to attach the handler to.
        if (field.onEndEdit == null)
        {
            field.onEndEdit = new InputField.SubmitEvent();
        }
        field.onEndEdit.AddListener(onEndEdit);
        return field;
    }

    private static AudioSource Ambient(GameObject go, string clip)
    {
        AudioSource source = go.AddComponent<AudioSource>();
        // Each ambient source loops a blank clip named after the sound.
        source.clip = new AudioClip { name = clip };
        source.loop = true;
        return source;
    }

    // ---- assets

    private static AnimationCurve Curve(params float[] timeValues)
    {
        // Reads the arguments as time, value pairs. Curve(0,0,1,1,2,1) gives three keys, and an
        // odd trailing number is dropped by the integer division.
        var keys = new Keyframe[timeValues.Length / 2];
        for (int i = 0; i < keys.Length; i++)
        {
            keys[i] = new Keyframe(timeValues[2 * i], timeValues[2 * i + 1]);
        }
        return new AnimationCurve(keys);
    }

    /// <summary>A blank prefab: an asset the pool spawns from, with a mesh and a renderer (tagged Ground for ground).</summary>
    private static GameObject Prefab(string name, bool ground = true)
    {
        GameObject prefab = EngineHost.CreatePrefab(name);
        prefab.AddComponent<MeshFilter>().mesh = new Mesh { name = name };
        prefab.AddComponent<MeshRenderer>();
        if (ground)
        {
            // Only ground prefabs are tagged. Passing false leaves the prefab untagged.
            prefab.tag = "Ground";
        }
        return prefab;
    }

    /// <summary>
    /// One stage per StageType, each with its own mesh set named as StageMeshData reads them (the easy cube6 mesh
    /// ends in '1') and its top stuff.
    /// </summary>
    private static ThemesContainer Themes()
    {
        var themes = ScriptableObject.CreateInstance<ThemesContainer>();
        themes.stages = new List<StageData>();
        themes.meshes = new List<StageMeshData>();
        themes.topStuff = new List<TopStuffData>();
        // Colors repeat with i % 3, so a fourth stage would reuse the first color.
        Color[] colors = { new Color(0.9f, 0.6f, 0.4f, 1f), new Color(0.4f, 0.7f, 0.4f, 1f), new Color(0.9f, 0.95f, 1f, 1f) };
        foreach (StageType stage in Enum.GetValues(typeof(StageType)))
        {
            // The stage's index in enum order, taken before adding. meshId and the mesh set's id
            // are the same value, so stage i points at mesh set i.
            int i = themes.stages.Count;
            // Each call makes a new mesh, so no two stages share a mesh object.
            Func<string, Mesh> mesh = n => new Mesh { name = n };
            themes.stages.Add(new StageData
            {
                stageType = stage, meshId = i, texture = new Texture2D(1, 1), backgroundTexture = new Texture2D(1, 1),
                backgroundColor = colors[i % colors.Length], pitParticlesColor = Color.grey, dustLightParticlesColor = Color.white,
                dustParticlesColor = Color.grey,
            });
            // Each mesh set is named after its stage's enum name.
            themes.meshes.Add(new StageMeshData
            {
                themeStageName = stage.ToString(), id = i, cubes2 = new[] { mesh("Cube2_1"), mesh("Cube2_2") }, cubes3 = new[] { mesh("Cube3_1") },
                cubes6 = new[] { mesh("Cube6_1"), mesh("Cube6_2") }, cube5 = mesh("Cube5"), cube8 = mesh("Cube8"),
            });
            themes.topStuff.Add(new TopStuffData { name = stage + "Stuff", stageType = stage, mesh = new List<Mesh> { mesh("Stuff_1"), mesh("Stuff_2") } });
        }
        return themes;
    }

    private static SkinsContainer Skins()
    {
        var skins = ScriptableObject.CreateInstance<SkinsContainer>();
        // Only the default skin is set on the container.
        skins.defaultSkin = SkinType.Pig;
        return skins;
    }

    private static ProgressDataContainer Progress(Sprite locked)
    {
        var progress = ScriptableObject.CreateInstance<ProgressDataContainer>();
        // One entry per SkinType in enum order, each with its own named icon and the shared locked
        // sprite.
        progress.progressIcons = Enum.GetValues(typeof(SkinType)).Cast<SkinType>()
            .Select(s => new ProgressIconsData { skinType = s, icon = new Sprite { name = s + "Icon" }, iconLocked = locked }).ToArray();
        return progress;
    }
}
