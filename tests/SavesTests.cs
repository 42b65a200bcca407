// Saving, time, game state and player stats: progress survives a restart, money cannot go below
// zero, XP level-ups, kill counters, the bonus mission clock and the GameState flags.
using System;
using System.IO;
using UnityEngine;
using Xunit;

public class SavesTests : IDisposable
{
    /// <summary>
    /// Temp folder this test instance points persistentDataPath at; Restart copies playerprefs.json
    /// out of it, so it must be the folder the first SaveDataManager wrote to.
    /// </summary>
    readonly string saveDir;

    public SavesTests()
    {
        // Each test instance gets its own empty folder, so saved prefs from one test never reach
        // another test's first start.
        saveDir = NewDir();
        Application.persistentDataPath = saveDir;
        // The engine scene, the pause flag and the clock shift are static, so each is set to a
        // known start here; a pause or a shifted clock left by another test would break the
        // GameState and bonus-mission checks.
        Engine.Reset();
        GameState.Pause(false);
        TimeManager.clockShiftSeconds = 0;
    }

    public void Dispose()
    {
        // Cleared again on the way out so the day-long clock shift from
        // BonusMissionUnlocksADayAfterTheLastGame does not leak into later tests in the same
        // process.
        Engine.Reset();
        TimeManager.clockShiftSeconds = 0;
    }

    static string NewDir()
    {
        // The Guid in N format is 32 hex digits with no dashes, so every call yields a new folder
        // name.
        string dir = Path.Combine(Path.GetTempPath(), "savestests-" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(dir);
        return dir;
    }

    static SaveDataManager StartSaves()
    {
        // The tests read loaded data straight after this call with no frame stepped, so loading
        // has to finish while the component is being added.
        return new GameObject("saves").AddComponent<SaveDataManager>();
    }

    static Stats StartStats()
    {
        return new GameObject("stats").AddComponent<Stats>();
    }

    /// <summary>
    /// A new process: the save file copied to a folder this run never touched, so PlayerPrefs
    /// must read it back from disk, then a fresh scene.
    /// </summary>
    void Restart()
    {
        string next = NewDir();
        // File.Copy throws FileNotFoundException when playerprefs.json was never written, so a
        // test that skips saving fails here rather than at its asserts.
        File.Copy(Path.Combine(saveDir, "playerprefs.json"), Path.Combine(next, "playerprefs.json"));
        Application.persistentDataPath = next;
        // Callers create fresh SaveDataManager and Stats components after this, and those must
        // read the copied file.
        Engine.Reset();
    }

    [Fact]
    public void FirstStartRaisesDataLoadedWithUsableDefaults()
    {
        bool raised = false;
        // The handler is kept in a variable so the same delegate can be removed in finally; the
        // event is static and would otherwise keep calling into this finished test.
        Action onLoaded = () => raised = true;
        SaveDataManager.OnDataLoaded += onLoaded;
        try
        {
            // raised is checked right after this call with no frame stepped, so the event must
            // fire during start-up itself.
            SaveDataManager saves = StartSaves();

            Assert.True(raised);
            Assert.True(SaveDataManager.dataHasLoaded);
            SavedData_Analytics a = saves.playerAnalytics;
            Assert.True(a.IsFirstRun);
            // -1 stands for a rating never given; RestartKeepsProgress checks that it survives a
            // save and reload unchanged.
            Assert.Equal(-1, a.firstRating);
            Assert.Equal(-1, a.secondRating);
            Assert.Equal(0.5f, a.dragSensitivity);
            // Lower bounds only; the restart test writes rewardDailyCompletion[5] and
            // chestEquippedTimes[2], which these lengths keep in range.
            Assert.True(a.blobCount.Length >= 3);
            Assert.True(a.rewardDailyCompletion.Length >= 28);
            Assert.True(a.chestItemType.Length >= 3);
            Assert.True(a.chestEquippedTimes.Length >= 3);
            Assert.NotNull(a.weaponInSlot);
            Assert.True(saves.canShowAds);
        }
        finally
        {
            SaveDataManager.OnDataLoaded -= onLoaded;
        }
    }

    [Fact]
    public void RestartKeepsProgress()
    {
        SaveDataManager saves = StartSaves();
        StartStats();
        // Values go into several separate stores (analytics, settings, raw prefs, the payload
        // cache, Stats and SimpleSerial), so one reload checks each of them.
        saves.playerAnalytics.numGamesWon = 3;
        saves.playerAnalytics.IsFirstRun = false;
        saves.playerAnalytics.LastDailyRewardTimestamp = 1234567890L;
        saves.playerAnalytics.rewardDailyCompletion[5] = true;
        saves.playerAnalytics.chestEquippedTimes[2] = 42L;
        saves.playerAnalytics.weaponInSlot[1] = "m14";
        saves.playerSettings.leftHanded = true;
        SaveDataManager.SetString("inventory_slot_0", "gold");
        SaveDataManager.SetInt("inventory_size_0", 7);
        saves.CacheAddPayload("m14_silencer_1");
        saves.canShowAds = false;
        Stats.AddGold(50);
        Stats.AddSilver(20, true);
        // After the reload 1500 XP must give playerLevel 2, the level this much XP reaches.
        Stats.Instance.XP = 1500;
        SimpleSerial.SetInt("TutState", 3, false);
        SimpleSerial.SetBool("m14", true, false);
        // The only save call before Restart; every value set above has to reach playerprefs.json
        // by this point to be read back.
        saves.SaveData();

        Restart();
        SaveDataManager again = StartSaves();
        StartStats();

        Assert.Equal(3, again.playerAnalytics.numGamesWon);
        Assert.False(again.playerAnalytics.IsFirstRun);
        Assert.Equal(1234567890L, again.playerAnalytics.LastDailyRewardTimestamp);
        Assert.True(again.playerAnalytics.rewardDailyCompletion[5]);
        Assert.Equal(42L, again.playerAnalytics.chestEquippedTimes[2]);
        Assert.Equal("m14", again.playerAnalytics.weaponInSlot[1]);
        // Never set above, so it must come back as the -1 default rather than 0.
        Assert.Equal(-1, again.playerAnalytics.firstRating);
        Assert.True(again.playerSettings.leftHanded);
        Assert.Equal("gold", SaveDataManager.GetString("inventory_slot_0", "none"));
        Assert.Equal(7, SaveDataManager.GetInt("inventory_size_0", 999));
        Assert.True(again.CacheHasPayload("m14_silencer_1"));
        // Only the payload that was added is reported; a name differing in its last character
        // returns false.
        Assert.False(again.CacheHasPayload("m14_silencer_2"));
        Assert.False(again.canShowAds);
        Assert.Equal(50, Stats.PlayerGold);
        Assert.Equal(20, Stats.PlayerSilver);
        Assert.Equal(1500, Stats.Instance.XP);
        Assert.Equal(2, Stats.Instance.playerLevel);
        Assert.Equal(3, SimpleSerial.GetInt("TutState", 0));
        Assert.True(SimpleSerial.GetBool("m14", false));
    }

    [Fact]
    public void EncryptedDataRoundTripsAndEmptyKeepsTemplate()
    {
        SaveDataManager saves = StartSaves();
        SavedData_Settings source = new SavedData_Settings { leftHanded = true };

        // The resulting text must not contain the field name leftHanded, so it is not the plain
        // serialised object.
        string text = saves.EncryptData(source);
        SavedData_Settings read = (SavedData_Settings)saves.DecryptString(text, new SavedData_Settings());
        SavedData_Settings template = new SavedData_Settings { leftHanded = true };
        // An empty string gives back the template object itself, unchanged, rather than a new
        // default instance.
        object fromEmpty = saves.DecryptString(string.Empty, template);

        Assert.DoesNotContain("leftHanded", text);
        Assert.True(read.leftHanded);
        Assert.Same(template, fromEmpty);
        Assert.True(template.leftHanded);
    }

    [Fact]
    public void SpendingMoreThanTheBalanceIsRefused()
    {
        StartSaves();
        StartStats();
        Stats.AddGold(30);
        Stats.AddSilver(10, true);

        // Each amount is one more than the balance (31 against 30, 11 against 10); both spends
        // must be refused outright, leaving the balances as they were rather than clamped to zero.
        Stats.AddGold(-31);
        Stats.AddSilver(-11, true);
        Assert.Equal(30, Stats.PlayerGold);
        Assert.Equal(10, Stats.PlayerSilver);

        // Spending exactly the balance is allowed: 30 - 30 leaves 0 gold, and 10 - 4 leaves 6
        // silver.
        Stats.AddGold(-30, true);
        Stats.AddSilver(-4, true);
        Assert.Equal(0, Stats.PlayerGold);
        Assert.Equal(6, Stats.PlayerSilver);
    }

    [Fact]
    public void CrossingALevelSetsLevelUpPending()
    {
        StartSaves();
        Stats stats = StartStats();
        // From a fresh Stats at level 1, needed - 1 XP stays one point short of level 2, and the
        // single point added next crosses it.
        int needed = (int)Stats.XPRequiredForLevel(2);

        stats.XP += needed - 1;
        Assert.Equal(1, stats.playerLevel);
        Assert.False(stats.levelUpPending);

        // The crossing point both raises the level and sets levelUpPending, which stayed false
        // while below the threshold.
        stats.XP += 1;
        Assert.Equal(2, stats.playerLevel);
        Assert.True(stats.levelUpPending);
    }

    [Fact]
    public void KillsCountAndPerGameCountersClearAtLevelStart()
    {
        StartSaves();
        Stats stats = StartStats();

        stats.AddKill();
        stats.AddExplosiveKill();
        stats.AddHeadshot();
        stats.AddKillshotMetres(120);
        // Two distances go in; the counter reads 120, not 210 or 90, so it keeps the longest shot.
        stats.AddKillshotMetres(90);

        // Both kill counters read 2 after a single AddKill, so one of the other calls above also
        // counts as a kill.
        Assert.Equal(2, ChallengeType.kill_guys.GetCounter());
        Assert.Equal(2, ChallengeType.kill_guys_in_mission.GetCounter());
        Assert.Equal(1, ChallengeType.kill_explosion_session.GetCounter(true));
        Assert.Equal(1, ChallengeType.kill_headshot.GetCounter());
        Assert.Equal(120, ChallengeType.killshot_metres.GetCounter());

        // Only per-game counters are cleared: kill_guys_in_mission drops to 0 but its record keeps
        // the 2, while kill_guys and killshot_metres keep their values.
        stats.ClearSessionStats();

        Assert.Equal(0, ChallengeType.kill_guys_in_mission.GetCounter());
        Assert.Equal(0, ChallengeType.kill_guys_in_mission.GetCounter(true));
        Assert.Equal(2, ChallengeType.kill_guys_in_mission.GetRecord());
        Assert.Equal(2, ChallengeType.kill_guys.GetCounter());
        Assert.Equal(120, ChallengeType.killshot_metres.GetCounter());
    }

    [Fact]
    public void EnergyIsSpentOneALevelAndRefillsToMax()
    {
        StartSaves();
        Stats stats = StartStats();
        int max = stats.MAX_ENERGY;

        // One call more than the maximum; the extra call must leave energy at 0, not below it.
        for (int i = 0; i < max + 1; i++)
        {
            stats.ConsumeEnergy();
        }
        Assert.Equal(0, stats.energy);

        // Adding max and then one more stops at MAX_ENERGY instead of reaching max + 1.
        stats.AddEnergy(max);
        stats.AddEnergy(1);
        Assert.Equal(max, stats.energy);
    }

    [Fact]
    public void BonusMissionUnlocksADayAfterTheLastGame()
    {
        SaveDataManager saves = StartSaves();
        TimeManager time = new GameObject("time").AddComponent<TimeManager>();
        // The timer asserts below need the time source ready as soon as the component is added.
        Assert.True(TimeManager.secureTimeManagerReady);

        // Stamping the last game at the current time starts a full day's wait.
        saves.playerAnalytics.LastDailyMissionTimeStamp = time.CurrentTimeWrapper;
        Assert.False(time.dailyMissionTimerComplete);
        // 86400 seconds is one day; the range allows up to two seconds to pass between stamping
        // and reading.
        Assert.InRange(time.dailyMissionTimeLeft, 86398, 86400);

        // Shifting the clock by exactly a day completes the wait, and the time left reads 0 rather
        // than a negative number.
        TimeManager.clockShiftSeconds = 86400;
        Assert.True(time.dailyMissionTimerComplete);
        Assert.Equal(0, time.dailyMissionTimeLeft);
        // 5 * 3600 + 12 * 60 + 7 is 18727 seconds; the text shows hours and minutes and drops the
        // 7 leftover seconds.
        Assert.Equal("5h 12m", TimeManager.FormatDay(5 * 3600 + 12 * 60 + 7));
    }

    [Fact]
    public void GameStateFlagsFollowTheState()
    {
        GameState.SetState(GameMode.MENU);
        Assert.True(GameState.isMenu);
        Assert.False(GameState.anyInGame);

        // LOADING counts as neither menu nor in-game.
        GameState.SetState(GameMode.LOADING);
        Assert.False(GameState.isMenu);
        Assert.False(GameState.anyInGame);

        GameState.SetState(GameMode.INGAME);
        Assert.True(GameState.anyInGame);
        Assert.True(GameState.isGameplay);
        Assert.False(GameState.isWonOrFailed);

        // Pausing clears isGameplay while the state stays INGAME; unpausing before the next step
        // keeps the pause out of the WON checks.
        GameState.Pause(true);
        Assert.True(GameState.isPaused);
        Assert.False(GameState.isGameplay);
        GameState.Pause(false);

        // WON still counts as in-game but no longer as gameplay.
        GameState.SetState(GameMode.WON);
        Assert.True(GameState.isWon);
        Assert.True(GameState.isWonOrFailed);
        Assert.True(GameState.anyInGame);
        Assert.False(GameState.isGameplay);

        // SetState also takes a GameState.State value; lost sets isFailed and clears the isWon
        // left by the previous state.
        GameState.SetState(GameState.State.lost);
        Assert.True(GameState.isFailed);
        Assert.False(GameState.isWon);
        Assert.True(GameState.anyInGame);

        // LEVEL_RESET is neither menu nor in-game, only returning to the menu.
        GameState.SetState(GameMode.LEVEL_RESET);
        Assert.True(GameState.isReturningToMenu);
        Assert.False(GameState.anyInGame);
        Assert.False(GameState.isMenu);
    }
}
