// Shop ownership and challenges: what a purchase grants and records, when a challenge completes,
// that a claim sticks, that the daily challenge is kept apart from the list, and the daily roll.
using System;
using System.IO;
using UnityEngine;
using Xunit;

public class ShopChallengeTests : IDisposable
{
    readonly string saveDir;

    /// <summary>
    /// xUnit builds a new instance for every [Fact], so this constructor runs before each test. It
    /// points the save path at a new empty folder, resets the engine, zeroes the clock shift and
    /// clears ShopScreen's two static settings. These are statics and would otherwise carry over
    /// from whichever test ran before.
    /// </summary>
    public ShopChallengeTests()
    {
        saveDir = NewDir();
        Application.persistentDataPath = saveDir;
        Engine.Reset();
        TimeManager.clockShiftSeconds = 0;
        ShopScreen.returnToArmoryOnCompleteion = false;
        ShopScreen.autoBuyItem = DefaultItems.NOTHING;
    }

    /// <summary>
    /// Runs after each test. It resets the engine and the clock shift again, so a shifted clock or
    /// live managers from this class do not reach the next test that runs.
    /// </summary>
    public void Dispose()
    {
        Engine.Reset();
        TimeManager.clockShiftSeconds = 0;
    }

    /// <summary>
    /// The GUID in "N" format, with no hyphens, gives each call its own folder. Two tests, or two
    /// runs, therefore never read each other's playerprefs.json.
    /// </summary>
    static string NewDir()
    {
        string dir = Path.Combine(Path.GetTempPath(), "shopchallengetests-" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(dir);
        return dir;
    }

    /// <summary>
    /// All five managers sit on one GameObject. A test calls this after the constructor has set the
    /// save path, so the managers load from that path. Restart calls it again after Engine.Reset,
    /// so the new managers load from the copied save.
    /// </summary>
    static void StartManagers()
    {
        GameObject managers = new GameObject("managers");
        managers.AddComponent<SaveDataManager>();
        managers.AddComponent<TimeManager>();
        managers.AddComponent<Stats>();
        managers.AddComponent<ShopData>();
        managers.AddComponent<ChallengeManager>();
    }

    /// <summary>
    /// A new process: the save file copied to a folder this run never touched, then a fresh scene.
    /// </summary>
    void Restart()
    {
        string next = NewDir();
        // Only playerprefs.json is carried over. File.Copy throws if the first run never wrote
        // that file, so a purchase or claim that was not saved fails the test here.
        File.Copy(Path.Combine(saveDir, "playerprefs.json"), Path.Combine(next, "playerprefs.json"));
        // The path is switched before Engine.Reset and StartManagers. The new managers can then
        // only learn what the copied file holds, and nothing the first run kept in memory.
        Application.persistentDataPath = next;
        Engine.Reset();
        StartManagers();
    }

    [Fact]
    public void NonConsumableIsOwnedAfterPurchaseAndAfterRestart()
    {
        StartManagers();
        ShopItem silencer = ShopData.Instance.ItemForPayload("m14_silencer_1");
        Assert.False(ShopData.Instance.PayloadOwned("m14_silencer_1"));

        // ProcessItem applies the purchase directly. The next check shows that ownership is kept
        // per payload: m14_silencer_2 stays unowned.
        ShopScreen.ProcessItem(silencer);

        Assert.True(ShopData.Instance.PayloadOwned("m14_silencer_1"));
        Assert.False(ShopData.Instance.PayloadOwned("m14_silencer_2"));
        // A non-consumable purchase turns canShowAds off, and the check after Restart shows the
        // flag is saved along with ownership.
        Assert.False(SaveDataManager.Instance.canShowAds);

        Restart();
        Assert.True(ShopData.Instance.PayloadOwned("m14_silencer_1"));
        Assert.False(SaveDataManager.Instance.canShowAds);
    }

    [Fact]
    public void ConsumableGrantsItsContentsButIsNeverOwned()
    {
        StartManagers();
        int goldBefore = Stats.PlayerGold;

        ShopScreen.ProcessItem(ShopData.Instance.ItemForPayload("gold_2"));
        ShopScreen.ProcessItem(ShopData.Instance.ItemForPayload("gold_2"));

        // Two purchases of gold_2 add 1200 between them, which is 600 each. No ownership and no
        // cache entry are recorded, so a consumable can be bought again and again.
        Assert.Equal(goldBefore + 1200, Stats.PlayerGold);
        Assert.False(ShopData.Instance.PayloadOwned("gold_2"));
        Assert.False(SaveDataManager.Instance.CacheHasPayload("gold_2"));
    }

    [Fact]
    public void ShopItemsComeFromTheCatalogueAttributes()
    {
        StartManagers();
        // A DefaultItems value without a shop attribute returns null. NOTHING and gold_dud_3 are
        // therefore not sellable items.
        Assert.Null(DefaultItems.NOTHING.GetShopItemAttribute());
        Assert.Null(DefaultItems.gold_dud_3.GetShopItemAttribute());

        // The item is looked up through the payload named in stash_variety's attribute, so its
        // prices and contents come from that attribute. Index 5 of its content arrays holds 50
        // gold, and GetSKUString returns the SKUS value's name.
        ShopItem variety = ShopData.Instance.ItemForPayload(DefaultItems.stash_variety.GetShopItemAttribute().payload);
        Assert.Equal(SKUS.booster_pack_2_low, variety.lowPrice);
        Assert.Equal(SKUS.booster_pack_2_regular, variety.highPrice);
        Assert.Equal(AugType.gold, variety.augTypes[5]);
        Assert.Equal(50, variety.augQuantities[5]);
        Assert.Equal("booster_pack_2_low", variety.lowPrice.GetSKUString());
        // An unknown payload gives null rather than an exception.
        Assert.Null(ShopData.Instance.ItemForPayload("no_such_item"));
    }

    [Fact]
    public void ChallengeCompletesAtItsWantedQuantityAndIsClaimedOnce()
    {
        StartManagers();
        // kill_guys_1 and kill_guys_2 both read the shared kill_guys counter. Each challenge
        // compares that counter with its own wanted quantity.
        Challenge c = Challenge.kill_guys_1; // kill 5 targets
        Assert.Equal(5, c.GetWantedQuantity());
        Assert.Equal("Kill 5 targets", c.GetFormattedDescription());

        // Four kills leave the counter at 4, below the wanted 5, so the challenge is incomplete
        // and nothing is waiting to be claimed.
        for (int i = 0; i < 4; i++)
        {
            ChallengeType.kill_guys.AddCounter();
        }
        Assert.Equal(ChallengeState.incomplete, c.GetChallengeState(false));
        Assert.Equal(0, ChallengeManager.Instance.NumUnclaimed());

        ChallengeType.kill_guys.AddCounter();
        Assert.Equal(ChallengeState.complete_unclaimed, c.GetChallengeState(false));
        // The same counter of 5 leaves kill_guys_2 incomplete, so its wanted quantity is above 5.
        Assert.Equal(ChallengeState.incomplete, Challenge.kill_guys_2.GetChallengeState(false));
        Assert.Equal(1, ChallengeManager.Instance.NumUnclaimed());

        // A claim sticks: a sixth kill does not move the challenge back to complete_unclaimed.
        // NumCompleted still counts it after it has been claimed.
        c.SetState(ChallengeState.claimed, false);
        ChallengeType.kill_guys.AddCounter();
        Assert.Equal(ChallengeState.claimed, c.GetChallengeState(false));
        Assert.Equal(0, ChallengeManager.Instance.NumUnclaimed());
        Assert.Equal(1, ChallengeManager.Instance.NumCompleted());

        Restart();
        // The claimed state survives a restart, so SetState saves it.
        Assert.Equal(ChallengeState.claimed, c.GetChallengeState(false));
        Assert.Equal(1, ChallengeManager.Instance.NumCompleted());
    }

    [Fact]
    public void RecordKeepsTheBestCounterAcrossLevels()
    {
        StartManagers();
        // Session challenges read the per-mission counter kill_guys_in_mission, not the lifetime
        // kill_guys counter.
        Challenge c = Challenge.kill_guys_session_1; // kill 4 targets in one game
        for (int i = 0; i < 3; i++)
        {
            ChallengeType.kill_guys_in_mission.AddCounter();
            ChallengeType.kill_guys.AddCounter();
        }
        // Clearing the per-level data zeroes the mission counter and keeps its best value, 3, as
        // the record. The lifetime kill_guys counter keeps its 3.
        ChallengeManager.Instance.ClearPerLevelChallengeData();

        Assert.Equal(0, ChallengeType.kill_guys_in_mission.GetCounter());
        Assert.Equal(3, ChallengeType.kill_guys_in_mission.GetRecord());
        Assert.Equal(3, ChallengeType.kill_guys.GetCounter());

        // 3 kills in one game and 3 in the next never make 4 in one game.
        for (int i = 0; i < 3; i++)
        {
            ChallengeType.kill_guys_in_mission.AddCounter();
        }
        // After the clear, three more kills put the counter at 3 and the record stays 3. Neither
        // reaches the wanted 4, so the challenge completes only on the fourth kill in this
        // mission.
        Assert.Equal(ChallengeState.incomplete, c.GetChallengeState(false));
        ChallengeType.kill_guys_in_mission.AddCounter();
        Assert.Equal(ChallengeState.complete_unclaimed, c.GetChallengeState(false));
    }

    [Fact]
    public void DailyAndNormalStatesAreKeptApart()
    {
        StartManagers();
        Challenge c = Challenge.kill_headshot_session_1; // 3 headshots in one game
        for (int i = 0; i < 3; i++)
        {
            // AddCounter(true) counts toward the daily copy only. The same challenge's normal
            // state stays incomplete.
            ChallengeType.kill_headshot_session.AddCounter(true);
        }
        Assert.Equal(ChallengeState.complete_unclaimed, c.GetChallengeState(true));
        Assert.Equal(ChallengeState.incomplete, c.GetChallengeState(false));

        for (int i = 0; i < 3; i++)
        {
            ChallengeType.kill_headshot_session.AddCounter(false);
        }
        // Claiming the daily copy leaves the normal copy complete_unclaimed, even though the
        // normal counter also reached 3.
        c.SetState(ChallengeState.claimed, true);
        Assert.Equal(ChallengeState.claimed, c.GetChallengeState(true));
        Assert.Equal(ChallengeState.complete_unclaimed, c.GetChallengeState(false));
    }

    [Fact]
    public void NewChallengeDayRollsTheDailyChallengeAndRestartsItOnlyThen()
    {
        StartManagers();
        SavedData_Analytics a = SaveDataManager.Instance.playerAnalytics;
        // The challenge day is the reward timestamp divided by 86400 in whole days. For example, a
        // timestamp of 172900 gives day 2.
        a.LastDailyRewardTimestamp = TimeManager.Instance.CurrentTimeWrapper;
        ChallengeManager.Instance.CheckDailyChallengeDay();
        Challenge daily = (Challenge)a.currentDailyChallenge;
        long day = a.currentDailyChallengeDay;
        Assert.True(daily.CanBeDaily());
        Assert.Equal(a.LastDailyRewardTimestamp / 86400, day);
        Assert.True(a.dailyChallengeCashreward > 0);

        ChallengeType type = daily.GetChallengeType();
        // The daily counter is set to the wanted quantity and the normal counter to 2. Then the
        // daily copy is claimed, so the next-day roll can be checked against both.
        type.SetCounter(daily.GetWantedQuantity(), true);
        type.SetCounter(2);
        daily.SetState(ChallengeState.claimed, true);

        // Later the same day nothing changes.
        ChallengeManager.Instance.CheckDailyChallengeDay();
        // A second check on the same day number keeps the same challenge and its claimed state.
        // The daily challenge rolls only when the day changes.
        Assert.Equal(daily, (Challenge)a.currentDailyChallenge);
        Assert.Equal(ChallengeState.claimed, daily.GetChallengeState(true));

        // The reward calendar's next day starts over; the normal counters are untouched.
        a.LastDailyRewardTimestamp += 86400;
        // With the timestamp one day later, the check moves to day + 1. It picks a challenge that
        // can be daily, zeroes the daily record and sets the old daily's state back to incomplete.
        // The normal record of 2 stays as it was.
        ChallengeManager.Instance.CheckDailyChallengeDay();
        Assert.Equal(day + 1, a.currentDailyChallengeDay);
        Assert.True(((Challenge)a.currentDailyChallenge).CanBeDaily());
        Assert.Equal(0, type.GetRecord(true));
        Assert.Equal(ChallengeState.incomplete, daily.GetChallengeState(true));
        Assert.Equal(2, type.GetRecord());
    }
}
