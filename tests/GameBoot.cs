/*
 * Starts the game through the start (GameHost) for the job tests: a new player in a fresh save
 * folder, a returning player whose tutorial is done, and a restart with the same folder.
 */
using System.IO;
using System.Linq;
using UnityEngine;

/// <summary>Boots the game as the start does, in a save folder of the test's own.</summary>
public static class GameBoot
{
    /// <summary>Every log line since the test's save folder was made; the start's own log drops its oldest lines.</summary>
    static readonly System.Collections.Generic.List<string> logged = new System.Collections.Generic.List<string>();

    static GameBoot() { Application.logMessageReceived += (text, stack, type) => logged.Add(type + ": " + text); }

    /// <summary>A fresh save folder: the next start is a new player.</summary>
    public static string NewFolder()
    {
        string dir = Path.Combine(Path.GetTempPath(), "game-tests", Path.GetRandomFileName());
        Directory.CreateDirectory(dir);
        logged.Clear();
        Application.persistentDataPath = dir;
        Application.streamingAssetsPath = Path.Combine(dir, "streaming");
        Debug.toConsole = false;
        return dir;
    }

    /// <summary>A new player's first start, up to the consent window.</summary>
    public static void NewPlayer()
    {
        NewFolder();
        GameHost.Start();
        GameHost.Wait(3);
    }

    /// <summary>Quits as a phone does and starts again with the same save folder.</summary>
    public static void Restart(float seconds = 4)
    {
        GameHost.Execute("quit");
        GameHost.Start();
        GameHost.Wait(seconds);
    }

    /// <summary>A returning player on the main menu: consent given, tutorial done.</summary>
    public static void Returning()
    {
        NewPlayer();
        GameHost.Execute("click accept");
        SimpleSerial.SetInt("TutState", (int)TutState.doneFirstLevel, true);
        Restart();
        CloseAllPopups();
    }

    /// <summary>Closes the popups of the nag chain one by one, as a player would.</summary>
    public static void CloseAllPopups()
    {
        for (int i = 0; i < 6 && PopupManager.Instance.topmostWindow != null; i++) ClosePopup();
    }

    /// <summary>From the main menu into a main mission, past its intro fly-by.</summary>
    public static void StartMission()
    {
        GameHost.Execute("click mainMenu_play");
        GameHost.Execute("click armoury_play");
        GameHost.Execute("click level_main");
        GameHost.Execute("click play");
        EnterLevel();
    }

    /// <summary>Waits out a loading level's intro fly-by and taps through to the player's camera.</summary>
    public static void EnterLevel()
    {
        GameHost.Wait(4);
        GameHost.Execute("click intro_enterLevel");
        GameHost.Wait(0.5f);
    }

    /// <summary>Runs a start or restart as a debug build: GAME_DEBUG is set while the menu scene is built.</summary>
    public static void AsDebugBuild(System.Action start)
    {
        System.Environment.SetEnvironmentVariable("GAME_DEBUG", "1");
        try { start(); } finally { System.Environment.SetEnvironmentVariable("GAME_DEBUG", null); }
    }

    /// <summary>How many of the lines logged in this test hold the text.</summary>
    public static int LogCount(string text) { return logged.Count(l => l.Contains(text)); }

    /// <summary>Fails with the whole screen unless the screen shows the text.</summary>
    public static void OnScreen(string text)
    {
        string screen = GameHost.Screen();
        Xunit.Assert.True(screen.Contains(text), "'" + text + "' not on the screen:\n" + screen);
    }

    /// <summary>Answers the open popup with its close button, as a player would.</summary>
    public static void ClosePopup()
    {
        GameHost.Execute("click cached_close");
        GameHost.Wait(1);
    }
}
