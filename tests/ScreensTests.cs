// Loading, consent and claim screens: SceneLoader reports a failed bundle through fail() and a
// plain level through ok(); the consent window asks until answered and then remembers; a claim
// popup grants its items once, when it closes.
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Threading;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class ScreensTests : IDisposable
{
    /// <summary>
    /// Folder the first SaveDataManager writes to; Restart copies playerprefs.json out of it.
    /// </summary>
    readonly string saveDir;

    public ScreensTests()
    {
        saveDir = NewDir();
        Application.persistentDataPath = saveDir;
        // Streaming assets also point at a new, empty folder of their own.
        Application.streamingAssetsPath = NewDir();
        Engine.Reset();
    }

    public void Dispose()
    {
        // MissingBundleOfflineCallsFailWithTheReasonAndStartsNothing sets reachability to
        // NotReachable; the setting is static, so it is set back to a connected value for later
        // tests.
        Application.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
        Engine.Reset();
    }

    static string NewDir()
    {
        string dir = Path.Combine(Path.GetTempPath(), "screenstests-" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(dir);
        return dir;
    }

    /// <summary>
    /// A new process: the save copied to a fresh folder, then a fresh scene.
    /// </summary>
    void Restart()
    {
        string next = NewDir();
        File.Copy(Path.Combine(saveDir, "playerprefs.json"), Path.Combine(next, "playerprefs.json"));
        Application.persistentDataPath = next;
        Engine.Reset();
    }

    /// <summary>
    /// Steps frames until the condition holds; downloads finish on other threads, so it sleeps a
    /// little between frames.
    /// </summary>
    static void RunUntil(Func<bool> inCondition, int inMaxFrames = 3000)
    {
        // The condition is checked before each frame, so nothing is stepped if it already holds;
        // after inMaxFrames frames the loop simply stops, and the caller's asserts report the
        // timeout.
        for (int i = 0; i < inMaxFrames && !inCondition(); i++)
        {
            Engine.Step();
            // With the 1 ms sleep, the default 3000 frames give at least about three seconds of
            // wall time.
            Thread.Sleep(1);
        }
    }

    static T AddInactive<T>(string inName) where T : Component
    {
        GameObject go = new GameObject(inName);
        // Deactivated before AddComponent so, as in Unity, the component's Awake and OnEnable wait
        // until the object is activated, which lets tests set fields first.
        go.SetActive(false);
        return go.AddComponent<T>();
    }

    /// <summary>
    /// Gives every empty widget, collider, particle system, tweener, object, curve, widget array
    /// and icon list field of the component a child object, as a prefab would.
    /// </summary>
    static void Fill(Component inOwner)
    {
        foreach (FieldInfo f in inOwner.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance))
        {
            object current = f.GetValue(inOwner);
            // A field counts as empty when it is null, a destroyed Unity object (which compares
            // equal to null through its overloaded ==) or a zero-length array; anything else keeps
            // its value.
            if (current != null && !(current is UnityEngine.Object o && o == null) && !(current is Array a && a.Length == 0))
            {
                continue;
            }
            // Matched on the declared field type; fields of any other type are left as they are.
            Type t = f.FieldType;
            if (t == typeof(GameObject))
            {
                f.SetValue(inOwner, Child(inOwner, f.Name));
            }
            else if (t == typeof(AnimationCurve))
            {
                f.SetValue(inOwner, new AnimationCurve());
            }
            else if (typeof(UIRect).IsAssignableFrom(t) || typeof(UIProgressBar).IsAssignableFrom(t) || typeof(Collider2D).IsAssignableFrom(t)
                     || t == typeof(ParticleSystem) || t == typeof(TweenLocalEulers))
            {
                // Subclasses of UIRect, UIProgressBar and Collider2D match too, and
                // AddComponent(t) adds the field's own declared type on a child named after the
                // field.
                f.SetValue(inOwner, Child(inOwner, f.Name).AddComponent(t));
            }
            else if (t == typeof(UIWidget[]))
            {
                // Widget arrays get three cells, each on its own child named after the field plus
                // its index, from 0 to 2.
                UIWidget[] cells = new UIWidget[3];
                for (int i = 0; i < cells.Length; i++)
                {
                    cells[i] = Child(inOwner, f.Name + i).AddComponent<UIWidget>();
                }
                f.SetValue(inOwner, cells);
            }
            else if (t == typeof(List<ItemIcon>))
            {
                f.SetValue(inOwner, new List<ItemIcon>());
            }
        }
    }

    static GameObject Child(Component inOwner, string inName)
    {
        GameObject go = new GameObject(inName);
        // Parented to the owner so created objects sit in its hierarchy, as they would in a
        // prefab.
        go.transform.parent = inOwner.transform;
        return go;
    }

    // ---- SceneLoader ----

    static LevelBlob MakeWorldWithLevel(bool inIsAssetBundle, string inSceneString, string inBundleString)
    {
        // One world holding one main level, the inactive prefab; the plain test never uses
        // bundleString, while the bundle test expects that name in its failure reason.
        LevelDetails details = new GameObject("levels").AddComponent<LevelDetails>();
        LevelBlob prefab = AddInactive<LevelBlob>("level_" + inSceneString);
        World world = new World { isAssetBundle = inIsAssetBundle, sceneString = inSceneString, bundleString = inBundleString };
        world.mainLevels.Add(prefab);
        details.worlds.Add(world);
        // Cleared so the later Null or NotNull check on LevelBlob.Instance shows whether this load
        // started a level.
        LevelBlob.Instance = null;
        return prefab;
    }

    [Fact]
    public void PlainLevelLoadsItsSceneStartsTheLevelAndCallsOk()
    {
        LevelBlob prefab = MakeWorldWithLevel(false, "world_plain", "unused_bundle");
        // Registers what the named scene builds when it loads; removed in finally because the
        // dictionary is static.
        SceneManager.builders["world_plain"] = () => new GameObject("barrel_groups");
        try
        {
            SceneLoader loader = new GameObject("loader").AddComponent<SceneLoader>();
            int okCalls = 0;
            string failReason = null;

            loader.StartCoroutine(loader.CoLoadScene(prefab, () => okCalls++, r => failReason = r));
            // isLoading is already true right after StartCoroutine, before any frame is stepped.
            Assert.True(loader.isLoading);
            RunUntil(() => okCalls > 0 || failReason != null);

            Assert.Equal(1, okCalls);
            Assert.Null(failReason);
            Assert.False(loader.isLoading);
            // On success the state returns to none and the percentage reads 100.
            Assert.Equal(LoadState.none, loader.currentState);
            Assert.Equal(100f, loader.currentLoadedPercent);
            Assert.True(SceneManager.GetSceneByName("world_plain").isLoaded);
            Assert.NotNull(LevelBlob.Instance);
            // The started level is a new object, not the inactive prefab, and it is active.
            Assert.NotSame(prefab, LevelBlob.Instance);
            Assert.True(LevelBlob.Instance.gameObject.activeInHierarchy);
        }
        finally
        {
            SceneManager.builders.Remove("world_plain");
        }
    }

    [Fact]
    public void MissingBundleOfflineCallsFailWithTheReasonAndStartsNothing()
    {
        Application.internetReachability = NetworkReachability.NotReachable;
        AssetBundleLoadManager bundles = AddInactive<AssetBundleLoadManager>("bundles");
        // Set while the manager is inactive, so the override is in place before the component
        // starts.
        bundles.debugOverrideBaseURL = "http://127.0.0.1:9/";
        bundles.gameObject.SetActive(true);
        LevelBlob prefab = MakeWorldWithLevel(true, "world_bundle", "missing_bundle");
        SceneManager.builders["world_bundle"] = () => new GameObject("barrel_groups");
        try
        {
            SceneLoader loader = new GameObject("loader").AddComponent<SceneLoader>();
            int okCalls = 0;
            string failReason = null;

            loader.StartCoroutine(loader.CoLoadScene(prefab, () => okCalls++, r => failReason = r));
            RunUntil(() => okCalls > 0 || failReason != null);

            Assert.Equal(0, okCalls);
            // fail receives exactly the text GetErrorString builds for a missing connection, and
            // that text names the bundle.
            Assert.Equal(loader.GetErrorString(BundleState.FAILED_NO_CONNECTION, "missing_bundle"), failReason);
            Assert.Contains("missing_bundle", failReason);
            Assert.Equal(LoadState.BUNDLE_LOADING_FAILED, loader.currentState);
            Assert.False(loader.isLoading);
            // The failed bundle stops the load before any scene or level: neither is loaded or
            // started.
            Assert.False(SceneManager.GetSceneByName("world_bundle").isLoaded);
            Assert.Null(LevelBlob.Instance);
        }
        finally
        {
            SceneManager.builders.Remove("world_bundle");
        }
    }

    // ---- GDPRScreen ----

    static GDPRScreen MakeConsentWindow()
    {
        // MenuManager.Awake keeps the window hidden until Bootstrap asks.
        GDPRScreen window = new GameObject("gdpr").AddComponent<GDPRScreen>();
        // Deactivated after AddComponent, so the window's Awake has already run.
        window.gameObject.SetActive(false);
        return window;
    }

    static void StartAds()
    {
        RewardAds ads = AddInactive<RewardAds>("ads");
        // gameID is set before activation so RewardAds starts with it.
        ads.gameID = "test";
        ads.gameObject.SetActive(true);
    }

    [Fact]
    public void ConsentIsAskedOnceThenRemembered()
    {
        SaveDataManager saves = new GameObject("saves").AddComponent<SaveDataManager>();
        StartAds();
        // hasShown is static; it is reset so an answer from an earlier test does not skip the
        // window.
        GDPRScreen.hasShown = false;
        GDPRScreen window = MakeConsentWindow();

        window.ManualStartIfRequired();
        Assert.True(window.gameObject.activeSelf);
        // Showing the window does not set hasShown; only an answer does.
        Assert.False(GDPRScreen.hasShown);

        // Accepting hides the window, marks it as shown and stores the opt-in in analytics.
        window.AcceptClicked();
        Assert.False(window.gameObject.activeSelf);
        Assert.True(GDPRScreen.hasShown);
        Assert.True(saves.playerAnalytics.HasOptedIntoPersonalisedAds);

        Restart();
        // Reset by hand so the restarted run has to learn the answer from the copied save, not
        // from the static.
        GDPRScreen.hasShown = false;
        saves = new GameObject("saves").AddComponent<SaveDataManager>();
        window = MakeConsentWindow();

        // With a saved answer, the window stays hidden and hasShown is set without asking.
        window.ManualStartIfRequired();
        Assert.True(GDPRScreen.hasShown);
        Assert.False(window.gameObject.activeSelf);
        Assert.True(saves.playerAnalytics.HasOptedIntoPersonalisedAds);
    }

    [Fact]
    public void ConsentLeftUnansweredIsAskedAgainAfterARestart()
    {
        new GameObject("saves").AddComponent<SaveDataManager>();
        GDPRScreen.hasShown = false;
        MakeConsentWindow().ManualStartIfRequired();
        // Saved explicitly so Restart has a playerprefs.json to copy; with no answer in it, the
        // next start must ask again.
        SaveDataManager.SaveAnalytics();

        Restart();
        GDPRScreen.hasShown = false;
        new GameObject("saves").AddComponent<SaveDataManager>();
        GDPRScreen window = MakeConsentWindow();

        window.ManualStartIfRequired();
        Assert.False(GDPRScreen.hasShown);
        Assert.True(window.gameObject.activeSelf);
    }

    // ---- claim popups ----

    [Fact]
    public void GenericClaimGrantsItsItemsOnceWhenTheWindowCloses()
    {
        new GameObject("saves").AddComponent<SaveDataManager>();
        new GameObject("sound").AddComponent<SoundManager>();

        // A key template is registered before the reward is asked for by type below.
        AugManager augs = new GameObject("augs").AddComponent<AugManager>();
        Augment keyTemplate = ScriptableObject.CreateInstance<Augment>();
        keyTemplate.myType = AugType.key;
        keyTemplate.myName = "Key";
        augs.defaultAugs.Add(keyTemplate);
        // The icon prefab is kept inactive and filled as a prefab would be, then handed to
        // AugManager as the source for item icons.
        ItemIcon iconPrefab = AddInactive<ItemIcon>("icon");
        Fill(iconPrefab);
        augs.iconSourcePrefab = iconPrefab.gameObject;

        InventoryManager inventory = new GameObject("inventory").AddComponent<InventoryManager>();

        PopupManager popups = AddInactive<PopupManager>("popups");
        Fill(popups);
        // Fill does not handle PopupWindow fields, so each one gets its own inactive window;
        // popup_genericclaim is replaced below with the real one.
        foreach (FieldInfo f in typeof(PopupManager).GetFields(BindingFlags.Public | BindingFlags.Instance))
        {
            if (f.FieldType == typeof(PopupWindow))
            {
                PopupWindow other = AddInactive<PopupWindow>(f.Name);
                f.SetValue(popups, other);
            }
        }
        PopupWindow window = AddInactive<PopupWindow>("genericclaim");
        // The claim window gets a parent widget, an icon sprite, the claim screen and a reward
        // chest, each filled, before the manager is activated.
        window.parentWidget = Child(window, "parent").AddComponent<UIWidget>();
        window.icon = Child(window, "icon").AddComponent<UISprite>();
        GenericClaimScreen screen = window.gameObject.AddComponent<GenericClaimScreen>();
        Fill(screen);
        RewardChest chest = Child(window, "chest").AddComponent<RewardChest>();
        Fill(chest);
        screen.myChest = chest;
        popups.popup_genericclaim = window;
        // Activated last so the manager starts with every field already set.
        popups.gameObject.SetActive(true);

        Augment reward = augs.UniqueAugmentForType(AugType.key);
        // A stack of 2 is the number of key charges the inventory must gain.
        reward.actualStackSize = 2;
        popups.ShowPopup_GenericClaim(new List<Augment> { reward }, "Ka-Ching!", string.Empty, "Enjoy");
        // One frame lets the popup open; the inventory still holds 0 keys, so nothing is granted
        // when the popup is shown.
        Engine.Step();

        Assert.True(window.gameObject.activeSelf);
        Assert.Equal(0, inventory.CountChargesForType(AugType.key));

        // Closing grants the claim: key charges go from 0 to 2.
        window.PopDown(true);
        Assert.False(window.gameObject.activeSelf);
        Assert.Equal(2, inventory.CountChargesForType(AugType.key));

        // Shown again without a new claim: closing it grants nothing more.
        PopupManager.ShowPopup(window, screen.NullCallback);
        window.PopDown(true);
        Assert.Equal(2, inventory.CountChargesForType(AugType.key));
    }
}
