/*
 * Jobs J01-J10, J37 and J38 through the start: boot, menu navigation, popups and the nag chain,
 * toasts, pause and settings, the loading screen, the tutorial, sound, reminder badges, saves,
 * sign-in and the debug console.
 */
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// Each test boots the game through GameBoot, drives it with GameHost commands such as click, key,
/// drag, tap, slide and zoom, waits, and then checks the game's singletons; unlike the services
/// tests it sets no environment variables and does not implement IDisposable.
/// </summary>
public class ShellJobTests
{

    [Fact]
    public void J01_FirstStartAsksConsentOnceAndStartsTheTutorial_ReturningPlayerGetsTheMenu()
    {
        // A new player's start stops at the consent window with the boot not finished; only the
        // accept click below lets the boot finish and the tutorial level start.
        GameBoot.NewPlayer();
        Assert.True(MenuManager.Instance.gdprWindow.gameObject.activeSelf);
        Assert.False(Bootstrap.BootstrapFinished);

        GameHost.Execute("click accept");
        GameHost.Wait(2);
        Assert.True(Bootstrap.BootstrapFinished);
        Assert.Equal(LevelType.tutorial, LevelManager.Instance.currentLevelType);
        // The first finished boot counts as load 1, and the restart below must raise it to 2, so
        // the count goes up once per boot.
        Assert.Equal(1, SaveDataManager.Instance.playerAnalytics.numTimesLoaded);

        // Saving the first level as done makes the restart a returning player's start: no consent
        // window, and the intro panel instead of the tutorial.
        SimpleSerial.SetInt("TutState", (int)TutState.doneFirstLevel, true);
        GameBoot.Restart();
        Assert.False(MenuManager.Instance.gdprWindow.gameObject.activeSelf);
        Assert.Equal(MenuPanel.PANEL_INTRO, MenuManager.Instance.currentPanel);
        Assert.Equal(2, SaveDataManager.Instance.playerAnalytics.numTimesLoaded);
    }

    [Fact]
    public void J02_MenuButtonsChangePanels_EscapeOnTheMenuShowsTheBackScreen()
    {
        GameBoot.Returning();
        GameHost.Execute("click mainmenu_options");
        Assert.Equal(MenuPanel.PANEL_OPTIONS, MenuManager.Instance.currentPanel);
        GameHost.Execute("click mainMenu_back");
        Assert.Equal(MenuPanel.PANEL_INTRO, MenuManager.Instance.currentPanel);
        // On the intro panel the back button is hidden, and Escape there opens the back screen
        // instead of going back a panel.
        Assert.False(MenuManager.Instance.backButton.gameObject.activeSelf);

        GameHost.Execute("key Escape");
        Assert.Equal(MenuPanel.PANEL_BACKSCREEN, MenuManager.Instance.currentPanel);
        Assert.True(GameState.isBackscreen);
        GameHost.Execute("click mainMenu_back");
        Assert.Equal(MenuPanel.PANEL_INTRO, MenuManager.Instance.currentPanel);
    }

    [Fact]
    public void J03_APopupShowsAndCloses_ASecondIsRefusedWhileOneIsUp()
    {
        GameBoot.Returning();
        GameHost.Execute("click mainmenu_options");
        GameHost.Execute("click xpButton");
        GameHost.Wait(1);
        PopupWindow xp = PopupManager.Instance.topmostWindow;
        Assert.NotNull(xp);
        Assert.True(PopupManager.Instance.commonBackground.activeSelf);

        // While a popup is up, a click on something behind it is refused, the command's answer
        // says so, and the panel stays on options.
        Assert.Contains("behind the popup", GameHost.Execute("click mainMenu_back"));
        Assert.Equal(MenuPanel.PANEL_OPTIONS, MenuManager.Instance.currentPanel);
        // A second popup request while one is up is not shown: the xp popup stays topmost and the
        // login popup stays inactive, and the null topmost window after the close shows it did not
        // appear later either.
        PopupManager.Instance.ShowPopup_Login(null);
        Assert.Same(xp, PopupManager.Instance.topmostWindow);
        Assert.False(PopupManager.Instance.popup_login.gameObject.activeSelf);

        GameHost.Execute("click cached_ok");
        GameHost.Wait(1);
        // Closing the last popup also hides the shared background.
        Assert.Null(PopupManager.Instance.topmostWindow);
        Assert.False(PopupManager.Instance.commonBackground.activeSelf);
    }

    [Fact]
    public void J03_ReturningToTheMenuRunsTheNagChainUntilDone()
    {
        GameBoot.Returning();
        // At least one nag was shown, and the chain reached its end within Returning.
        Assert.True(PopupChain.lastInstance.nagsThisSession > 0);
        Assert.True(PopupChain.lastInstance.doneNagging);
    }

    [Fact]
    public void J04_ToastsShowTwoAtATimeOneEveryPointSixSeconds()
    {
        GameBoot.Returning();
        // Three toasts are queued at once. After 0.1 s only the first shows; after 0.7 s the
        // second has joined, while the third is still held back because two are showing. After 8 s
        // more, both the shown list and the queue are empty.
        for (int i = 0; i < 3; i++) Toaster.Instance.MakeToast("Toast " + i, "body", "icon");
        GameHost.Wait(0.1f);
        Assert.Single(Toaster.Instance.toasties);
        GameHost.Wait(0.6f);
        Assert.Equal(2, Toaster.Instance.toasties.Count);
        Assert.Contains("Toast 1", GameHost.Screen());
        GameHost.Wait(8);
        Assert.Empty(Toaster.Instance.toasties);
        Assert.Empty(Toaster.Instance.queue);
    }

    [Fact]
    public void J05_PauseContinueExitConfirmAndTheSavedSettings()
    {
        GameBoot.Returning();
        // The player must be in a mission for the in-game pause button to be clicked.
        GameBoot.StartMission();
        GameHost.Execute("click pause");
        Assert.True(GameState.isPaused);
        // Pausing sets timeScale to 0; the confirmed exit to the menu below must set it back to 1.
        Assert.Equal(0f, Time.timeScale);
        // The left-hand toggle and the sensitivity of 0.8 are changed on the pause screen; the
        // restart at the end checks that they were saved, not only applied.
        GameHost.Execute("click leftHandToggle");
        GameHost.Execute("slide sensitivitySlider 0.8");
        GameHost.Execute("click pauseExit");
        GameBoot.OnScreen("Really exit?");
        // Answering No closes the confirmation and unpauses the game as well.
        GameHost.Execute("click reallyExitNo");
        Assert.False(GameState.isPaused);

        bool said = false;
        // ShowYesNo is called directly after pausing the camera; the yes click must both run its
        // yes callback and unpause the game.
        CameraManager.Instance.Pause();
        PauseUI.Instance.ShowYesNo("", "Sure?", "Really?", () => said = true, () => { });
        GameBoot.OnScreen("genericTitle: Sure?");
        GameHost.Execute("click cachedPauseYes");
        Assert.True(said);
        Assert.False(GameState.isPaused);

        GameHost.Execute("click pause");
        GameHost.Execute("click pauseExit");
        GameHost.Execute("click reallyExitYes");
        GameHost.Wait(2);
        Assert.True(GameState.isMenu);
        Assert.False(GameState.isPaused);
        Assert.Equal(1f, Time.timeScale);
        GameBoot.Restart();
        Assert.True(SettingsManager.leftHanded);
        // The sensitivity is compared to three decimal places, so 0.8 read back as a float still
        // matches.
        Assert.Equal(0.8f, SaveDataManager.Instance.playerAnalytics.dragSensitivity, 3);
    }

    [Fact]
    public void J06_TheLoadingScreenFollowsTheLoaderAndShowsAHint()
    {
        GameBoot.Returning();
        GameHost.Execute("click mainMenu_play");
        GameHost.Execute("click armoury_play");
        GameHost.Execute("click play");
        Assert.Equal(MenuPanel.PANEL_LOADING, MenuManager.Instance.currentPanel);
        // The loading panel is checked right after the play click, before the load ends. It must
        // show a hint, and its slider must match the loader's percent divided by 100 to two
        // decimals, so 40 percent shows as 0.4.
        LoadingPanel loading = Object.FindObjectOfType<LoadingPanel>();
        Assert.False(string.IsNullOrEmpty(loading.hintLabel.text));
        Assert.Equal(SceneLoader.Instance.currentLoadedPercent / 100f, loading.loadingSlider.value, 2);
        // Four seconds of waiting are expected to cover the load and the switch to the in-game
        // panel.
        GameHost.Wait(4);
        Assert.Equal(MenuPanel.PANEL_INGAME, MenuManager.Instance.currentPanel);
    }

    [Fact]
    public void J07_TheTutorialStepsAreSavedAsTheyGo()
    {
        GameBoot.NewPlayer();
        GameHost.Execute("click accept");
        GameHost.Wait(3);
        Assert.Equal(TutState.howTodrag, TutorialManager.currentState);
        GameBoot.OnScreen("Drag to aim");
        // The tutorial state is written to the save as each step is reached and read back with a
        // default of 0, so an unsaved step fails the check.
        Assert.Equal((int)TutState.howTodrag, SimpleSerial.GetInt("TutState", 0));
        // The drag step is passed with two 100-pixel drags to the right, one second apart.
        GameHost.Execute("drag 100 0");
        GameHost.Wait(1);
        GameHost.Execute("drag 100 0");
        GameHost.Wait(2);
        Assert.Equal(TutState.howToZoom, TutorialManager.currentState);
        GameBoot.OnScreen("Zoom in on the target");
        GameHost.Execute("zoom 5");
        GameHost.Wait(2);
        Assert.Equal(TutState.howToFire, TutorialManager.currentState);
        Assert.Equal((int)TutState.howToFire, SimpleSerial.GetInt("TutState", 0));
    }

    [Fact]
    public void J08_SoundChannelsFollowTheMultiPlayRules()
    {
        GameBoot.Returning();
        SoundManager sound = SoundManager.Instance;
        sound.StopAll();
        // Counts the channels that are playing the given sound right now.
        int Playing(SoundID id) => sound.audioChannels.Count(c => c.isPlaying && c.currentlyPlayingID == id);

        // Headshot may play on two channels at once. A second music start is refused and PlaySound
        // returns false. A second click still leaves only one click playing.
        sound.PlaySound(SoundID.headshot);
        sound.PlaySound(SoundID.headshot);
        Assert.Equal(2, Playing(SoundID.headshot));
        Assert.True(sound.PlaySound(SoundID.music_main));
        Assert.False(sound.PlaySound(SoundID.music_main));
        sound.PlaySound(SoundID.click);
        sound.PlaySound(SoundID.click);
        Assert.Equal(1, Playing(SoundID.click));

        // After a short wait, pausing sets the music channel's pitch to 0, yet the music still
        // counts as playing after the unpause.
        GameState.Pause(true);
        GameHost.Wait(0.1f);
        Assert.Equal(0f, sound.audioChannels.First(c => c.currentlyPlayingID == SoundID.music_main).mySource.pitch, 3);
        GameState.Pause(false);

        // With an id, StopAll stops only that sound and leaves the music playing; without one, it
        // stops every channel.
        sound.StopAll(SoundID.headshot);
        Assert.Equal(0, Playing(SoundID.headshot));
        Assert.Equal(1, Playing(SoundID.music_main));
        sound.StopAll();
        Assert.DoesNotContain(sound.audioChannels, c => c.isPlaying);
    }

    [Fact]
    public void J09_BadgesShowTheCountAndNinePlus()
    {
        GameBoot.Returning();
        // Clearing first makes the count start from zero, whatever Returning left behind.
        ReminderManager.ClearBlobs(BlobType.inventory);
        ReminderManager.AddBlob(BlobType.inventory);
        GameHost.Wait(0.5f);
        GameBoot.OnScreen("mainmenu_inventory/badge/count: 1");
        // Eleven blobs in total show as "9+"; after the clear, the count label is gone from the
        // screen.
        for (int i = 0; i < 10; i++) ReminderManager.AddBlob(BlobType.inventory);
        GameHost.Wait(0.5f);
        GameBoot.OnScreen("mainmenu_inventory/badge/count: 9+");
        ReminderManager.ClearBlobs(BlobType.inventory);
        GameHost.Wait(0.5f);
        Assert.DoesNotContain("mainmenu_inventory/badge/count", GameHost.Screen());
    }

    [Fact]
    public void J10_ProgressSurvivesARestart()
    {
        GameBoot.Returning();
        // Gold and the left-handed setting are saved before the restart; the tutorial state set by
        // Returning must also survive it.
        Stats.AddGold(25, true);
        SaveDataManager.Instance.playerSettings.leftHanded = true;
        SaveDataManager.Instance.SaveSingle(SaveDataManager.SaveDataTypes.SavedData_Settings);
        GameBoot.Restart();
        Assert.Equal(25, Stats.PlayerGold);
        Assert.True(SaveDataManager.Instance.playerSettings.leftHanded);
        Assert.True(TutorialManager.AtLeast(TutState.doneFirstLevel));
    }

    [Fact]
    public void J37_SignInGreetsTheNamedPlayer_WithoutANameItRefuses()
    {
        GameBoot.Returning();
        // With an empty player name, sign-in fails both ways: the leaderboard says "Not logged
        // in!" and the login says "Couldn't log in!".
        GooglePlayManager.localPlayerName = "";
        GameHost.Execute("click mainmenu_options");
        GameHost.Execute("click showLeaderboards_mainMenu");
        GameBoot.OnScreen("Not logged in!");
        GameHost.Execute("click cached_ok");
        GameHost.Wait(1);
        GameHost.Execute("click cached_close");
        GameHost.Wait(1);
        GameHost.Execute("click loginbutton");
        GameHost.Wait(1);
        GameHost.Execute("click login");
        GameHost.Wait(1);
        GameBoot.OnScreen("Couldn't log in!");
        GameHost.Execute("click cached_ok");
        GameHost.Wait(1);

        // The first sign-in with a name greets the player, grants 10 gold and sets
        // hasEverSignedIntoGooglePlay.
        GooglePlayManager.localPlayerName = "Ana";
        int gold = Stats.PlayerGold;
        GameHost.Execute("click login");
        GameHost.Wait(1);
        GameBoot.OnScreen("Hi, Ana");
        Assert.Equal(gold + 10, Stats.PlayerGold);
        Assert.True(SaveDataManager.Instance.playerAnalytics.hasEverSignedIntoGooglePlay);
        GameHost.Execute("click cached_ok");
        GameHost.Wait(1);
        GameBoot.OnScreen("ProfilePic/name: Ana");
        ProfilePic profile = Object.FindObjectOfType<ProfilePic>();
        Assert.Same(Social.localUser.image, profile.playerAvatar.mainTexture);
        // The avatar is kept in PlayerPrefs under cached_avatar as a string that SimpleSerial
        // turns back into a texture.
        Assert.NotNull(SimpleSerial.DecryptTexture2D(PlayerPrefs.GetString("cached_avatar")));
        GameHost.Execute("click showLeaderboards_mainMenu");
        Assert.Contains("Social.ShowLeaderboardUI()", GameHost.LastLog(3));

        // After a restart, signed out: the cached name shows; signing in again gives no more gold.
        GameBoot.Restart();
        GameBoot.CloseAllPopups();
        GameHost.Execute("click mainmenu_options");
        GameBoot.OnScreen("ProfilePic/name: Ana");
        GooglePlayManager.localPlayerName = "Ana";
        GameHost.Execute("click loginbutton");
        GameHost.Wait(1);
        GameHost.Execute("click login");
        GameHost.Wait(1);
        GameBoot.OnScreen("Hi, Ana");
        Assert.Equal(gold + 10, Stats.PlayerGold);
        // localPlayerName is static and is read through the class, so it is emptied again here.
        GooglePlayManager.localPlayerName = "";
    }

    [Fact]
    public void J38_TheSecretTapCodeOpensTheDebugConsoleWithTheLog()
    {
        GameBoot.Returning();
        Assert.DoesNotContain("debug console", GameHost.Screen());
        // Quarters of the top half: 1 = third quarter top row, 2 = last quarter top row, 3 and 4 the row below.
        foreach (char c in "1234223432344234")
        {
            // Each of the 16 characters in the code maps to one of four tap points.
            string at = c == '1' ? "800 600" : c == '2' ? "1100 600" : c == '3' ? "800 450" : "1100 450";
            GameHost.Execute("tap " + at);
        }
        // The marker is logged after the console opens, so the console must show lines that arrive
        // while it is up.
        Debug.Log("marker line");
        GameBoot.OnScreen("debug console, 30 fps");
        GameBoot.OnScreen("marker line");
    }

    [Fact]
    public void TheConsoleCutsRepeatsAndKeepsItsLastLines()
    {
        GameBoot.Returning();
        DebugLogger logger = DebugLogger.Instance;
        logger.LogData.Clear();
        for (int i = 0; i < 8; i++) Debug.Log("same line");
        Assert.Equal(logger.currentSettings.RepeatedMessageCutOff, logger.LogData.Count(l => l.VisibleString == "same line"));
        for (int i = 0; i < 30; i++) Debug.Log("line " + i);
        Assert.Equal(logger.currentSettings.MaxLinesVisible, logger.LogData.Count);
        Assert.Equal("line 29", logger.LogData.Last().VisibleString);
    }

    [Fact]
    public void DebugOnlyObjectsShowInADebugBuildUntilTurnedOff()
    {
        GameBoot.Returning();
        // In a normal build the debug objects are absent. After a restart as a debug build,
        // dbg_disable_debug is there; clicking it turns off isDebugBuild, returns to the intro
        // panel and removes the button.
        Assert.Null(Scenes.FindActive("dbg_disable_debug"));
        GameHost.Execute("click mainMenu_play");
        GameHost.Execute("click armoury_play");
        Assert.Equal(MenuPanel.PANEL_LEVELSELECT, MenuManager.Instance.currentPanel);
        Assert.Null(Scenes.FindActive("debug_levels"));
        GameBoot.AsDebugBuild(() => GameBoot.Restart());
        GameBoot.CloseAllPopups();
        GameHost.Execute("click dbg_disable_debug");
        Assert.False(QuickStats.isDebugBuild);
        Assert.Equal(MenuPanel.PANEL_INTRO, MenuManager.Instance.currentPanel);
        Assert.Null(Scenes.FindActive("dbg_disable_debug"));
    }

    [Fact]
    public void J01_ABootThatWakesBeforeTheLevelManagerWaitsForIt()
    {
        GameBoot.Returning();
        int loads = SaveDataManager.Instance.playerAnalytics.numTimesLoaded;
        // The boot and the tutorial manager awake, the level manager not yet: the scene's wake order is not fixed.
        LevelManager levels = LevelManager.Instance;
        // Emptying the static instances and adding a fresh Bootstrap replays a boot with the level
        // manager not yet awake; that boot must wait without finishing.
        LevelManager.Instance = null;
        Bootstrap.Instance = null;
        Bootstrap.BootstrapFinished = false;
        new GameObject("Bootstrap").AddComponent<Bootstrap>();
        GameHost.Wait(0.5f);
        Assert.False(Bootstrap.BootstrapFinished);

        // Once the level manager is back, the waiting boot finishes within four seconds and counts
        // exactly one more load.
        LevelManager.Instance = levels;
        GameHost.Wait(4);
        Assert.True(Bootstrap.BootstrapFinished);
        Assert.Equal(loads + 1, SaveDataManager.Instance.playerAnalytics.numTimesLoaded);
    }
}
