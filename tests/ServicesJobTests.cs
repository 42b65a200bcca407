/*
 * Jobs J35 (cross-promotion adverts) and J36 (asset bundles) through the start, with the address
 * settings pointing at the sample files in tests/data/services (file://) or at a closed port of
 * this machine; then the rules they rest on: a bad saved cache falls back to empty, the slot list's
 * http addresses become https, three failed slot downloads (no answer or not JSON) go offline on
 * the saved adverts, a failed bundle download is reported as failed and a kept bundle loads with no
 * answer; an advert image that is missing or not an image is not shown and is fetched at the next
 * start, and a missing bundle loads when played again, even with a bundle list that is not JSON.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Runtime.CompilerServices;
using System.Text;
using UnityEngine;
using Xunit;

public class ServicesJobTests : IDisposable
{
    static readonly string data = DataDir();

    static string DataDir([CallerFilePath] string here = "")
    {
        return Path.Combine(Path.GetDirectoryName(here), "data", "services");
    }

    public void Dispose()
    {
        Environment.SetEnvironmentVariable("GAME_ADVERT_URL", null);
        Environment.SetEnvironmentVariable("GAME_BUNDLE_URL", null);
        Environment.SetEnvironmentVariable("GAME_WORLD_BUNDLE", null);
    }

    /// <summary>An address on this machine where nothing answers.</summary>
    static string Nowhere(string path)
    {
        TcpListener l = new TcpListener(IPAddress.Loopback, 0);
        l.Start();
        int port = ((IPEndPoint)l.LocalEndpoint).Port;
        l.Stop();
        return "http://127.0.0.1:" + port + "/" + path;
    }

    /// <summary>The sample slot list written with the images' file addresses; its file address.</summary>
    static string SlotList(string imageBase)
    {
        string file = Path.Combine(Path.GetTempPath(), "game-tests", Path.GetRandomFileName() + ".json");
        Directory.CreateDirectory(Path.GetDirectoryName(file));
        File.WriteAllText(file, File.ReadAllText(Path.Combine(data, "slots.json")).Replace("file://DATA", imageBase));
        return new Uri(file).AbsoluteUri;
    }

    static string SampleImages { get { return new Uri(data).AbsoluteUri; } }

    static UITexture Tile(MenuPanel panel, string name)
    {
        return MenuManager.Instance.panels[(int)panel].transform.Find(name).GetComponent<UITexture>();
    }

    static string SavedCache()
    {
        return Encoding.UTF8.GetString(Convert.FromBase64String(PlayerPrefs.GetString("MIASCache", "")));
    }

    [Fact]
    public void J35_AdvertsDownloadSaveAndShowOnTheMenu_AClickOpensTheShownAdvertsAddress()
    {
        Environment.SetEnvironmentVariable("GAME_ADVERT_URL", SlotList(SampleImages));
        int views = GameBoot.LogCount("IASLogEvent(IAS Views (mias), com.example.sniper (main), com.example.");
        GameBoot.Returning();
        GameHost.Wait(1);

        Texture shown = Tile(MenuPanel.PANEL_INTRO, "mias_tile").mainTexture;
        Assert.NotNull(shown);
        Assert.Equal(64, shown.width);
        Assert.True(GameBoot.LogCount("IASLogEvent(IAS Views (mias), com.example.sniper (main), com.example.") > views);
        Assert.Equal(2, Directory.GetFiles(Application.persistentDataPath, "IAS_*.png").Length);
        Assert.Contains("\"slotid\":\"1tanks\"", SavedCache());

        GameHost.Execute("click mias_tile");
        string address = shown.name.Substring(shown.name.IndexOf('_') + 1);
        Assert.StartsWith("market://details?id=com.example.", address);
        Assert.Contains("Application.OpenURL: " + address, GameHost.LastLog(5));
        Assert.Equal(1, GameBoot.LogCount("IASLogEvent(IAS Clicks (mias), com.example.sniper (main), " + MIASCache.PackageFromURL(address)));

        GameHost.Execute("key Escape");
        GameHost.Wait(1);
        Assert.NotNull(Tile(MenuPanel.PANEL_BACKSCREEN, "mias_back_0").mainTexture);
        Assert.NotNull(Tile(MenuPanel.PANEL_BACKSCREEN, "mias_back_1").mainTexture);
        Assert.NotSame(Tile(MenuPanel.PANEL_BACKSCREEN, "mias_back_0").mainTexture, Tile(MenuPanel.PANEL_BACKSCREEN, "mias_back_1").mainTexture);

        // Only the tanks advert's app changes: after a restart its click names and opens the new app.
        string list = new Uri(Environment.GetEnvironmentVariable("GAME_ADVERT_URL")).LocalPath;
        File.WriteAllText(list, File.ReadAllText(list).Replace("com.example.tanks\"", "com.example.tanks2\""));
        GameBoot.Restart();
        GameBoot.CloseAllPopups();
        GameHost.Execute("key Escape");
        GameHost.Wait(1);
        GameHost.Execute("click mias_back_0");
        GameHost.Execute("click mias_back_1");
        Assert.Equal(1, GameBoot.LogCount("IASLogEvent(IAS Clicks (mias), com.example.sniper (backscreen), com.example.tanks2,"));
        Assert.Contains("Application.OpenURL: market://details?id=com.example.tanks2", GameHost.LastLog(10));
    }

    [Fact]
    public void J36_ABundleWorldDownloadsItsBundleKeepsItAndTheLoadingScreenFollows()
    {
        Environment.SetEnvironmentVariable("GAME_BUNDLE_URL", new Uri(Path.Combine(data, "bundles")).AbsoluteUri + "/");
        string[] labels = StartBundleTutorial();

        Assert.Equal(new[] { "Downloading...", "DLC Complete", "Loading..." }, labels);
        Assert.Equal(BundleState.SUCCESS, AssetBundleLoadManager.instance.GetAssetBundleState("world0"));
        Assert.Equal(File.ReadAllBytes(Path.Combine(data, "bundles", "world0")), AssetBundleLoadManager.instance.GetAssetBundle("world0").data);
        Assert.Equal(LevelType.tutorial, LevelManager.Instance.currentLevelType);
        Assert.NotNull(LevelBlob.Instance);

        // Kept: the next start loads it with the address pointing nowhere.
        GameHost.Execute("quit");
        int failures = GameBoot.LogCount("Error: Failed to get bundle info!");
        Environment.SetEnvironmentVariable("GAME_BUNDLE_URL", Nowhere("bundles/"));
        Assert.Equal(new[] { "Downloading...", "DLC Complete", "Loading..." }, StartBundleTutorial(false));
        Assert.Equal(BundleState.SUCCESS, AssetBundleLoadManager.instance.GetAssetBundleState("world0"));
        Assert.Equal(BundleVersionState.SUCCESSFUL, AssetBundleLoadManager.instance.GetBundleVersionStatus());
        Assert.Equal(failures + 1, GameBoot.LogCount("Error: Failed to get bundle info!"));
    }

    [Fact]
    public void J36_TheSecondWorldsBundleFailing_TheErrorLeadsBackToTheMenu_AndTheMenuStillStarts()
    {
        Environment.SetEnvironmentVariable("GAME_WORLD_BUNDLE", "world1");
        Environment.SetEnvironmentVariable("GAME_BUNDLE_URL", Nowhere("bundles/"));
        GameBoot.Returning();
        foreach (string button in new[] { "mainMenu_play", "armoury_play", "worldNext", "level_sniper", "play" }) GameHost.Execute("click " + button);
        GameHost.Wait(3);
        GameBoot.OnScreen("panel_Error/errorLabel: No internet connection!");
        Assert.DoesNotContain("panel_Loading", GameHost.Screen());

        GameHost.Execute("click dlc_error_return");
        GameHost.Wait(3);
        Assert.True(GameState.isMenu);
        Assert.Equal(MenuPanel.PANEL_INTRO, MenuManager.Instance.currentPanel);
        // The second world's backdrop fails too; the first world's stands in.
        GameBoot.Restart();
        Assert.Equal(MenuPanel.PANEL_INTRO, MenuManager.Instance.currentPanel);
        Assert.Equal("w0_demo", LevelBlob.Instance.name);
    }

    // ---- the rules the jobs rest on ----

    [Fact]
    public void ABadSavedAdvertCacheFallsBackToEmptyAndIsReplaced()
    {
        Environment.SetEnvironmentVariable("GAME_ADVERT_URL", SlotList(SampleImages));
        int before = GameBoot.LogCount("Error: MIAS: Format Exception (Loading)");
        GameBoot.NewFolder();
        PlayerPrefs.SetString("MIASCache", "not a saved cache");
        GameHost.Start();
        GameHost.Wait(3);

        Assert.Equal(before + 1, GameBoot.LogCount("Error: MIAS: Format Exception (Loading)"));
        Assert.Contains("\"slotid\":\"1tanks\"", SavedCache());
        Assert.Contains("\"slotid\":\"1racing\"", SavedCache());
    }

    [Fact]
    public void TheSlotListsHttpAddressesBecomeHttps()
    {
        string server = Nowhere("");
        Environment.SetEnvironmentVariable("GAME_ADVERT_URL", SlotList(server.TrimEnd('/')));
        GameBoot.NewFolder();
        GameHost.Start();
        GameHost.Wait(3);
        GameHost.Execute("quit");

        string saved = SavedCache();
        Assert.Contains("\"imgURL\":\"" + server.Replace("http://", "https://") + "uploads/adverts/tanks.png\"", saved);
        Assert.DoesNotContain("http://", saved);
    }

    [Fact]
    public void WithNoAnswerOrNoJsonTheSlotListIsTriedThreeTimesFiveSecondsApart_ThenTheSavedAdvertsShow()
    {
        Environment.SetEnvironmentVariable("GAME_ADVERT_URL", SlotList(SampleImages));
        GameBoot.Returning();
        Environment.SetEnvironmentVariable("GAME_ADVERT_URL", Nowhere("ads.json"));
        int before = GameBoot.LogCount("MIAS: No internet connectivity - retrying in 5");
        Func<int> tries = () => GameBoot.LogCount("MIAS: No internet connectivity - retrying in 5") - before;

        GameBoot.Restart(4);
        UITexture tile = Tile(MenuPanel.PANEL_INTRO, "mias_tile");
        Assert.Equal(1, tries());
        Assert.Null(tile.mainTexture);
        GameHost.Wait(4);
        Assert.Equal(2, tries());
        Assert.Null(tile.mainTexture);
        GameHost.Wait(4);
        Assert.Equal(3, tries());
        Assert.NotNull(tile.mainTexture);
        Assert.Equal(64, tile.mainTexture.width);

        // An answer that is not JSON counts as no answer.
        string page = Path.Combine(Path.GetTempPath(), "game-tests", Path.GetRandomFileName() + ".html");
        File.WriteAllText(page, "<html>Service Unavailable</html>");
        Environment.SetEnvironmentVariable("GAME_ADVERT_URL", new Uri(page).AbsoluteUri);
        before = GameBoot.LogCount("MIAS: No internet connectivity - retrying in 5");
        GameBoot.Restart(12);
        Assert.Equal(3, tries());
        Assert.Equal(64, Tile(MenuPanel.PANEL_INTRO, "mias_tile").mainTexture.width);
    }

    [Fact]
    public void AFailedBundleDownloadIsReportedAsFailed()
    {
        Environment.SetEnvironmentVariable("GAME_BUNDLE_URL", Nowhere("bundles/"));
        string[] labels = StartBundleTutorial();

        Assert.Equal(new[] { "Downloading...", SceneLoader.Instance.GetErrorString(BundleState.FAILED_NO_CONNECTION, "world0") }, labels);
        Assert.Equal(LoadState.BUNDLE_LOADING_FAILED, SceneLoader.Instance.currentState);
        Assert.Null(LevelBlob.Instance);

        AssetBundleLoadManager.instance.StartCoroutine(AssetBundleLoadManager.instance.CacheAssetBundle("world1"));
        GameHost.Wait(0.5f);
        Assert.Equal(BundleState.FAILED_NO_CONNECTION, AssetBundleLoadManager.instance.GetAssetBundleState("world1"));
    }

    /// <summary>
    /// A new player's start with the world made a bundle world, consent given when asked; steps
    /// frames until the tutorial's load ends and returns the loading screen's texts as they changed.
    /// </summary>
    static string[] StartBundleTutorial(bool newFolder = true)
    {
        if (newFolder) GameBoot.NewFolder();
        GameHost.Start();
        for (int i = 0; i < 100 && LevelDetails.Instance == null; i++) Engine.Step(GameHost.FrameTime);
        World world = LevelDetails.Instance.worlds[0];
        world.isAssetBundle = true;
        world.bundleString = "world0";

        LoadingPanel panel = MenuManager.Instance.panels[(int)MenuPanel.PANEL_LOADING].GetComponent<LoadingPanel>();
        var seen = new System.Collections.Generic.List<string>();
        // Frame by frame (the click without the command's frames), one frame more than the load.
        for (int i = 0, end = 0; i < 600 && end < 2; i++)
        {
            if (MenuManager.Instance.gdprWindow.gameObject.activeInHierarchy) UICamera.Notify(Scenes.FindActive("accept"), "OnClick", null);
            Engine.Step(GameHost.FrameTime);
            string text = SceneLoader.Instance.currentState == LoadState.BUNDLE_LOADING_FAILED ? panel.errorLabel.text : panel.loadingLabel.text;
            if (panel.gameObject.activeInHierarchy && text != "" && (seen.Count == 0 || seen[seen.Count - 1] != text)) seen.Add(text);
            if (seen.Count > 0 && !SceneLoader.Instance.isLoading) end++;
        }
        return seen.ToArray();
    }

    /// <summary>
    /// One advert's image answers with bytes that are not an image and the other's is not there:
    /// neither is shown, and both are fetched at the next start once their images are there.
    /// </summary>
    [Fact]
    public void AnAdvertImageThatIsMissingOrNotAnImageIsNotShown_AndIsFetchedAtTheNextStart()
    {
        string dir = Path.Combine(Path.GetTempPath(), "game-tests", Path.GetRandomFileName());
        string images = Path.Combine(dir, "uploads", "adverts");
        Directory.CreateDirectory(images);
        File.WriteAllText(Path.Combine(images, "tanks.png"), "<html>Service Unavailable</html>");
        Environment.SetEnvironmentVariable("GAME_ADVERT_URL", SlotList(new Uri(dir).AbsoluteUri));
        GameBoot.Returning();
        Assert.Null(Tile(MenuPanel.PANEL_INTRO, "mias_tile").mainTexture);

        foreach (string image in new[] { "tanks.png", "racing.png" }) File.Copy(Path.Combine(data, "uploads", "adverts", image), Path.Combine(images, image), true);
        GameBoot.Restart();
        GameBoot.CloseAllPopups();
        GameHost.Execute("key Escape");
        GameHost.Wait(1);
        foreach (string tile in new[] { "mias_back_0", "mias_back_1" })
        {
            Texture shown = Tile(MenuPanel.PANEL_BACKSCREEN, tile).mainTexture;
            Assert.NotNull(shown);
            Assert.Equal(64, shown.width);
        }
    }

    /// <summary>
    /// The bundle list answers with a page that is not JSON and the second world's bundle is not
    /// there yet: the load ends on the bundle's error instead of waiting, and once the bundle is
    /// there, playing again loads it.
    /// </summary>
    [Fact]
    public void AMissingBundleLoadsWhenPlayedAgain_EvenWithABundleListThatIsNotJson()
    {
        string dir = Path.Combine(Path.GetTempPath(), "game-tests", Path.GetRandomFileName());
        Directory.CreateDirectory(dir);
        File.WriteAllText(Path.Combine(dir, "bundle_version_info.php"), "<html>Service Unavailable</html>");
        Environment.SetEnvironmentVariable("GAME_WORLD_BUNDLE", "world1");
        Environment.SetEnvironmentVariable("GAME_BUNDLE_URL", new Uri(dir).AbsoluteUri + "/");
        string[] play = { "mainMenu_play", "armoury_play", "worldNext", "level_sniper", "play" };
        GameBoot.Returning();
        foreach (string button in play) GameHost.Execute("click " + button);
        GameHost.Wait(3);
        GameBoot.OnScreen("panel_Error/errorLabel: The download of world1 is unavailable or damaged.");

        GameHost.Execute("click dlc_error_return");
        GameHost.Wait(3);
        File.Copy(Path.Combine(data, "bundles", "world0"), Path.Combine(dir, "world1"));
        foreach (string button in play) GameHost.Execute("click " + button);
        GameHost.Wait(3);
        Assert.Equal(BundleState.SUCCESS, AssetBundleLoadManager.instance.GetAssetBundleState("world1"));
        Assert.Equal(File.ReadAllBytes(Path.Combine(data, "bundles", "world0")), AssetBundleLoadManager.instance.GetAssetBundle("world1").data);
        Assert.True(GameState.isGameplay);
    }
}
