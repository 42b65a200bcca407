/*
 * Scene 0 (the intro: the shared loading overlay and the intro loader) and scene 1 (the menu
 * scene: the managers, the menu panels and the popups), as their scene files would hold them.
 */
using System.Collections.Generic;
using UnityEngine;

public static partial class Scenes
{
    static void BuildIntro()
    {
        // The progress bar object and the fade widget both belong to the shared loader's object.
        GameObject shared = Obj("SharedLoader");
        Add<SharedLoader>(shared, s =>
        {
            s.progressBar.bar = Obj("progressBar", shared.transform).AddComponent<UIProgressBar>();
            s.fadeWidget = shared.AddComponent<UIWidget>();
        });
        // The intro scene holds only these two objects.
        Add<IntroLoader>(Obj("IntroLoader"));
    }

    static void BuildMenu()
    {
        // Debug mode is on only when GAME_DEBUG is exactly "1". If it is unset or empty, Setting
        // returns "" and debug stays off.
        QuickStats.isDebugBuild = Setting("GAME_DEBUG", "") == "1";
        // Managers: saves and time first; AugManager, then AugParser, then InventoryManager.
        Add<SaveDataManager>(Obj("SaveDataManager"));
        Add<TimeManager>(Obj("TimeManager"));
        Add<Stats>(Obj("Stats"));
        // Each SoundID value gets one SourcePair named after it. A name starting with "music" gets
        // a 60 s looping clip with MultiPlay.ignore. buttonPressed, click and names starting with
        // "window" restart themselves. All other sounds can overlap. The music test is checked
        // first, so it wins over the UI test.
        Add<SoundManager>(Obj("SoundManager"), s =>
        {
            s.maxAudioChannels = 8;
            s.sourcePairs = new List<SourcePair>();
            foreach (SoundID id in System.Enum.GetValues(typeof(SoundID)))
            {
                string n = id.ToString();
                bool music = n.StartsWith("music");
                bool ui = id == SoundID.buttonPressed || id == SoundID.click || n.StartsWith("window");
                s.sourcePairs.Add(new SourcePair
                {
                    name = n, myID = id, myClips = new[] { new AudioClip { name = n, length = music ? 60f : 0.5f } }, loop = music,
                    myMultiplay = music ? MultiPlay.ignore : ui ? MultiPlay.restartSelf : MultiPlay.allowMultiple,
                });
            }
        });
        Add<AugManager>(Obj("AugManager"), a => a.iconSourcePrefab = IconPrefab());
        Add<AugParser>(Obj("AugParser"));
        Add<InventoryManager>(Obj("InventoryManager"));
        Add<ChallengeManager>(Obj("ChallengeManager"));
        Add<SelectableManager>(Obj("SelectableManager"));
        Add<ParticleManager>(Obj("ParticleManager"), p => p.sourcePrefabs = ParticlePrefabs());
        Add<MotionManager>(Obj("MotionManager"));
        Add<AssetBundleLoadManager>(Obj("AssetBundleLoadManager"), a => a.debugOverrideBaseURL = Setting("GAME_BUNDLE_URL", new System.Uri(Application.persistentDataPath + "/bundles/").AbsoluteUri));
        Add<SceneLoader>(Obj("SceneLoader"));
        // worlds is set after Add returns rather than inside a setup.
        LevelDetails details = Add<LevelDetails>(Obj("LevelDetails"));
        details.worlds = Worlds();
        string bundle = Setting("GAME_WORLD_BUNDLE", "");
        // GAME_WORLD_BUNDLE switches the world at index 1 to load from the named bundle. This
        // needs Worlds() to return at least two entries.
        if (bundle != "") { details.worlds[1].isAssetBundle = true; details.worlds[1].bundleString = bundle; }
        Add<LevelManager>(Obj("LevelManager"));
        Add<TutorialManager>(Obj("TutorialManager"));
        Add<RewardManager>(Obj("RewardManager"));
        // The ads game id is the fixed string "local".
        Add<RewardAds>(Obj("RewardAds"), r => r.gameID = "local");
        Add<ShopData>(Obj("ShopData"));
        // The debug logger starts hidden.
        Add<DebugLogger>(Obj("DebugLogger"), d => d.currentSettings.StartHidden = true);

        // The menu: panels by MenuPanel index, the top bar, the popups.
        GameObject uiRoot = Obj("UIRoot");
        UIRoot root = uiRoot.AddComponent<UIRoot>();
        GameObject popups = Obj("Popups", uiRoot.transform);
        // PopupManager sits on the Popups object, and every popup below is built as its child.
        PopupManager pm = Add<PopupManager>(popups, p =>
        {
            p.popupScaleCurve = Linear();
            p.popupAlphaCurve = Linear();
            p.popup_generic = Popup(popups.transform, "popup_generic");
            p.popup_genericNag = Popup(popups.transform, "popup_genericNag");
            // Popup adds LoginModule to the window's object, so GetComponent on the returned
            // window finds it for the login button.
            p.popup_login = Popup(popups.transform, "popup_login", typeof(LoginModule));
            Delegate(p.popup_login.transform, "login", p.popup_login.GetComponent<LoginModule>(), "LoginClicked");
            Button(p.popup_login.transform, ButtonType.showLeaderboards_inPopup, "LEADERBOARDS");
            p.popup_dailyreward = Popup(popups.transform, "popup_dailyreward", typeof(DailyRewardsClaimScreen));
            p.popup_chestcomplete = Popup(popups.transform, "popup_chestcomplete", typeof(ChestClaimScreen));
            p.popup_genericclaim = Popup(popups.transform, "popup_genericclaim", typeof(GenericClaimScreen));
            p.popup_unlockScreen = Popup(popups.transform, "popup_unlockScreen", typeof(UnlockScreen));
            p.popup_refillScreen = Popup(popups.transform, "popup_refillScreen", typeof(EnergyScreen));
            p.popup_levelUp = Popup(popups.transform, "popup_levelUp", typeof(LevelupScreen));
            // onlyOnce is false, so the level-up popup's sound plays each time the popup is
            // enabled.
            p.popup_levelUp.gameObject.AddComponent<SoundOnenable>().onlyOnce = false;
            p.popup_bonusMission = Popup(popups.transform, "popup_bonusMission");
            p.popup_minisell = Popup(popups.transform, "popup_minisell", typeof(MiniSellScreen));
        });
        Add<PopupChain>(Obj("PopupChain", uiRoot.transform));
        GameObject toaster = Obj("Toaster", uiRoot.transform);
        Add<Toaster>(toaster, t =>
        {
            // The toast prototype is created with false and holds its widget, two labels and an
            // icon.
            GameObject proto = Obj("toast", toaster.transform, false);
            t.protoToast = proto.AddComponent<Toast>();
            t.protoToast.myWidget = proto.AddComponent<UIWidget>();
            t.protoToast.topLabel = Label(proto.transform, "title");
            t.protoToast.bodyLabel = Label(proto.transform, "body");
            t.protoToast.iconSprite = Obj("icon", proto.transform).AddComponent<UISprite>();
        });
        GameObject menu = Obj("MenuManager", uiRoot.transform);
        // Panels are added in MenuPanel order, so (int)MenuPanel.X indexes its panel. The lookups
        // below and in Armoury depend on this.
        Add<MenuManager>(menu, m =>
        {
            m.menuRoot = root;
            for (int i = 0; i < (int)MenuPanel.NUM_PANELS; i++)
                m.panels.Add(Obj(((MenuPanel)i).ToString(), menu.transform, false));
            // The GDPR screen is a separate child, while the shop screen lives on the PANEL_SHOP
            // panel itself.
            m.gdprWindow = Add<GDPRScreen>(Obj("GDPRScreen", menu.transform));
            m.shopWindow = Add<ShopScreen>(m.panels[(int)MenuPanel.PANEL_SHOP]);
            m.tempLoadingPanel = Obj("tempLoadingPanel", menu.transform, false);
            m.interstitialWaitScreen = Obj("interstitialWaitScreen", menu.transform, false);
            // The interstitial wait screen is created with false and carries ContinueNagging.
            m.interstitialWaitScreen.AddComponent<ContinueNagging>();
            m.topBar = Obj("topBar", menu.transform);
            // Only the back button's widget is kept; the energy and XP buttons are wired by their
            // ButtonType alone.
            m.backButton = Button(m.topBar.transform, ButtonType.mainMenu_back, "BACK").GetComponent<UIWidget>();
            Button(m.topBar.transform, ButtonType.energyButton, "ENERGY");
            Button(m.topBar.transform, ButtonType.xpButton, "XP");
            MainMenu(m.panels[(int)MenuPanel.PANEL_INTRO].transform);
            Options(m.panels[(int)MenuPanel.PANEL_OPTIONS].transform);
            BackScreen(m.panels[(int)MenuPanel.PANEL_BACKSCREEN].transform);
            // The loading panel holds both a loading group and an error group created with false,
            // whose BACK button uses dlc_error_return.
            Add<LoadingPanel>(m.panels[(int)MenuPanel.PANEL_LOADING], l =>
            {
                l.panel_Loading = Obj("panel_Loading", l.transform);
                l.loadingSlider = Obj("loadingSlider", l.panel_Loading.transform).AddComponent<UISlider>();
                l.loadingLabel = Label(l.panel_Loading.transform, "loadingLabel");
                l.percentLabel = Label(l.panel_Loading.transform, "percentLabel");
                l.hintLabel = Label(l.panel_Loading.transform, "hintLabel");
                l.panel_Error = Obj("panel_Error", l.transform, false);
                l.errorLabel = Label(l.panel_Error.transform, "errorLabel");
                Button(l.panel_Error.transform, ButtonType.dlc_error_return, "BACK");
            });
        });
        // The GDPR screen's texts and buttons are added after MenuManager is set up, through the
        // window it stored.
        GDPRScreen gdpr = menu.GetComponent<MenuManager>().gdprWindow;
        Label(gdpr.transform, "title", "Personalised ads?");
        Label(Delegate(gdpr.transform, "accept", gdpr, "AcceptClicked").transform, "label", "ACCEPT");
        Label(Delegate(gdpr.transform, "decline", gdpr, "DeclineClicked").transform, "label", "DECLINE");
        // The four builders run after MenuManager exists with its panels filled, and Bootstrap is
        // added last.
        Armoury(menu.GetComponent<MenuManager>());
        MenuScreens(menu.GetComponent<MenuManager>(), pm);
        LevelMenus(menu.GetComponent<MenuManager>());
        Services(menu.GetComponent<MenuManager>());
        Add<Bootstrap>(Obj("Bootstrap"));
    }

    /// <summary>A popup window as the scene holds it: inactive, with its labels and buttons.</summary>
    static PopupWindow Popup(Transform parent, string name, System.Type screen = null)
    {
        // The screen component is added and passed to Fill before PopupWindow is added.
        GameObject go = Obj(name, parent, false);
        if (screen != null) Fill((Component)go.AddComponent(screen));
        PopupWindow w = Add<PopupWindow>(go, p =>
        {
            p.parentWidget = go.AddComponent<UIWidget>();
            p.titleLabel = Label(go.transform, "title");
            p.bodyLabel = Label(go.transform, "body");
            p.okButton = Button(go.transform, ButtonType.cached_ok, "OK").GetComponent<UIWidget>();
            p.cancelButton = Button(go.transform, ButtonType.cached_cancel, "Cancel").GetComponent<UIWidget>();
            p.closeButton = Button(go.transform, ButtonType.cached_close, "X").GetComponent<UIWidget>();
            p.icon = Obj("icon", go.transform).AddComponent<UISprite>();
            p.secondIcon = Obj("secondIcon", go.transform).AddComponent<UISprite>();
            // One child per PopupEyeCandy value from side_energy through side_goldpile inclusive,
            // by enum value order. Each is named after its value and created with false.
            for (PopupEyeCandy candy = PopupEyeCandy.side_energy; candy <= PopupEyeCandy.side_goldpile; candy++)
                p.optionalEyeCandyItems.Add(Obj(candy.ToString(), go.transform, false));
        });
        return w;
    }

    static void MainMenu(Transform panel)
    {
        Button(panel, ButtonType.mainMenu_play, "PLAY");
        Button(panel, ButtonType.mainMenu_shop, "SHOP");
        Button(panel, ButtonType.mainmenu_options, "OPTIONS");
        // Badge hangs a ReminderBlob of the given type on the button; only these three buttons get
        // one.
        Badge(Button(panel, ButtonType.mainmenu_inventory, "INVENTORY"), BlobType.inventory);
        Badge(Button(panel, ButtonType.mainmenu_dailyrewards, "DAILY"), BlobType.rewards);
        Badge(Button(panel, ButtonType.mainmenu_challenge, "CHALLENGES"), BlobType.challengeBlob);
        Button(panel, ButtonType.showLeaderboards_mainMenu, "LEADERBOARDS");
        // The debug-off button sits in its own group carrying DebugDisable.
        GameObject debug = Obj("debug", panel);
        debug.AddComponent<DebugDisable>();
        Button(debug.transform, ButtonType.dbg_disable_debug, "DEBUG OFF");
    }

    /// <summary>A reminder badge on a menu button.</summary>
    static void Badge(Buttons button, BlobType type)
    {
        // The badge's count label sits beside its widget on the same object.
        GameObject go = Obj("badge", button.transform);
        ReminderBlob blob = go.AddComponent<ReminderBlob>();
        blob.myType = type;
        blob.parentWidget = go.AddComponent<UIWidget>();
        blob.textLabel = Label(go.transform, "count");
    }

    /// <summary>The options panel: the player's profile and sign-in.</summary>
    static void Options(Transform panel)
    {
        // The profile's sign-in button is kept as a widget on ProfilePic.
        Add<ProfilePic>(Obj("ProfilePic", panel), p =>
        {
            p.nameLabel = Label(p.transform, "name");
            p.loginButton = Button(p.transform, ButtonType.loginbutton, "SIGN IN").GetComponent<UIWidget>();
        });
        // The options panel reuses the main menu's leaderboards ButtonType.
        Button(panel, ButtonType.showLeaderboards_mainMenu, "LEADERBOARDS");
    }

    static void BackScreen(Transform panel)
    {
        Label(panel, "title", "Leaving already?");
        Button(panel, ButtonType.exitGame, "EXIT");
        Button(panel, ButtonType.mainMenu_back, "BACK");
    }

    static string Setting(string name, string fallback)
    {
        // A variable that is set but empty counts as unset, so no setting can be overridden with
        // "".
        string v = System.Environment.GetEnvironmentVariable(name);
        return string.IsNullOrEmpty(v) ? fallback : v;
    }
}
