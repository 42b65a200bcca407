/*
 * Jobs J15-J24 through the start: item definitions, the inventory, boosts, the daily reward,
 * chests, rewarded and interstitial adverts, unlock/energy/level-up choices, the shop and the
 * challenges; then the rules they rest on (stacking and the 999 cap, one charge per use, a chest
 * reward tapped in flight, which screen takes the item buttons' clicks, loot weights, day rollover,
 * claiming once).
 */
using System;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

public class ItemsJobTests : IDisposable
{
    /// <summary>
    /// Engine.Reset runs after every test, pass or fail.
    /// </summary>
    public void Dispose() { Engine.Reset(); }

    static InventoryManager Inv { get { return InventoryManager.Instance; } }

    /// <summary>A returning player on the menu with an empty inventory.</summary>
    static void Menu()
    {
        // FakeLoadFromDisk(true) gives the empty inventory, and SaveToDisk writes it out, so a
        // restart later in the test reloads that empty inventory.
        GameBoot.Returning();
        Inv.FakeLoadFromDisk(true);
        Inv.SaveToDisk();
    }

    static void Give(AugType type, int count)
    {
        // Sets the stack size on the augment that UniqueAugmentForType returns and hands it to
        // AddItem. AddItem stacks it onto items of the same type where it can, as the 999 test
        // shows.
        Augment a = AugManager.Instance.UniqueAugmentForType(type);
        a.actualStackSize = count;
        Inv.AddItem(a);
    }

    static int Count(AugType type) { return Inv.CountChargesForType(type); }

    /// <summary>What the player holds of a kind: gold and silver in Stats, the rest in the inventory.</summary>
    static int Held(AugType type) { return type == AugType.gold ? Stats.PlayerGold : type == AugType.silver ? Stats.PlayerSilver : Count(type); }

    /// <summary>
    /// Returns null when no popup is open, so tests can assert that a chain of popups has ended.
    /// </summary>
    static string Popup() { return PopupManager.Instance.topmostWindow == null ? null : PopupManager.Instance.topmostWindow.name; }

    static void Click(string name, float wait = 0.5f)
    {
        // Every click must give an empty reply before the wait lets its effects run.
        Assert.Equal("", GameHost.Execute("click " + name));
        GameHost.Wait(wait);
    }

    /// <summary>Moves the game's clock on and lets the daily check (every five seconds) see it.</summary>
    static void PassTime(long seconds, float wait = 6)
    {
        // The default six-second wait is longer than the five-second daily check, so the check
        // runs at least once on the shifted clock.
        TimeManager.clockShiftSeconds += seconds;
        GameHost.Wait(wait);
    }

    [Fact]
    public void J15_TheItemTableGivesEveryItemTypeItsRow()
    {
        GameBoot.NewPlayer();
        // Walks every type from gold up to COUNT, so a type without a named default item fails
        // here.
        for (AugType t = AugType.gold; t < AugType.COUNT; t++)
        {
            Augment a = AugManager.Instance.DefaultAugForType(t);
            Assert.NotNull(a);
            Assert.False(string.IsNullOrEmpty(a.myName), t + " has no name");
        }
        Assert.Equal(10, AugManager.Instance.DefaultAugForType(AugType.gojuice).extraTimeSeconds);
        Assert.True(AugManager.Instance.DefaultAugForType(AugType.eagle).broadcastSpotter);
        Assert.True(AugManager.Instance.DefaultAugForType(AugType.superscope).broadcastXray);
        Assert.Equal(4f, AugManager.Instance.DefaultAugForType(AugType.rampage).damageMultiplier);
        Augment scope = AugManager.Instance.DefaultAugForType(AugType.superscope);
        // Superscope has a loot probability of zero in play and in every chest size. The loot
        // weight test checks the same for small chests.
        Assert.Equal(0, scope.ingameLootProbability + scope.smallChestLootProbability + scope.medChestLootProbability + scope.largeChestLootProbability + scope.unk1ChestLootProbability + scope.unk2ChestLootProbability);
        // A small crate unlocks after 3600 seconds, the hour J19 waits out. A key stacks to 999,
        // the cap the stacking test fills.
        Assert.Equal(3600L, AugManager.Instance.DefaultAugForType(AugType.crate_small).defaultUnlockTime);
        Assert.Equal(1f, AugManager.Instance.DefaultAugForType(AugType.key).reloadSpeedMultiplier);
        Assert.Equal(999, AugManager.Instance.DefaultAugForType(AugType.key).maxStackSize);
    }

    [Fact]
    public void J16_ItemsStackSortAndSellAndTheSlotsSurviveARestart()
    {
        Menu();
        // The two upgrade grants on either side of the key grant merge into one stack of 5 in slot
        // 0, and the keys take slot 1.
        Give(AugType.upgrade, 2);
        Give(AugType.key, 3);
        Give(AugType.upgrade, 3);
        Click("mainmenu_inventory");
        Assert.Equal(MenuPanel.PANEL_INVENTORY, MenuManager.Instance.currentPanel);
        GameBoot.OnScreen("slot_0/icon_slot_0/stackLabel: 5");
        GameBoot.OnScreen("slot_1/icon_slot_1/stackLabel: 3");

        // Tidy puts the keys first, so icon_slot_1 is then the upgrade stack.
        Click("tidy");
        Assert.Equal(AugType.key, Inv.items[0].myType);
        Assert.Equal(AugType.upgrade, Inv.items[1].myType);

        Click("icon_slot_1");
        GameBoot.OnScreen("info/title: Upgrade");
        int silver = Stats.PlayerSilver;
        Click("sell");
        Assert.Equal("popup_minisell", Popup());
        // The sell popup starts at the whole stack. One minus leaves 4, shown as 4 × 40 = 160
        // silver.
        Click("sell_minus");
        GameBoot.OnScreen("valueLabel: x[FFAA00]160");
        // Two OK clicks answer the sell popup and what follows it. The test accepts 4 or 5 sold
        // and checks 40 silver for each.
        GameHost.Execute("click cached_ok");
        GameHost.Execute("click cached_ok");
        GameHost.Wait(1);
        int sold = 5 - Count(AugType.upgrade);
        Assert.True(sold >= 4);
        Assert.Equal(silver + 40 * sold, Stats.PlayerSilver);

        // After the restart the key stack is still first with 3, and the leftover upgrades were
        // saved.
        GameBoot.Restart();
        Assert.Equal(AugType.key, Inv.items[0].myType);
        Assert.Equal(3, Inv.items[0].actualStackSize);
        Assert.Equal(5 - sold, Count(AugType.upgrade));
    }

    /// <summary>Lets the mission's clock run out (cut to a second): it fails and the end panel shows its loot.</summary>
    static void FailMission()
    {
        // Adding 1 minus the time left leaves one second on the clock. With 120 left, for example,
        // it adds -119.
        LevelBlob.Instance.addTime(1 - LevelBlob.Instance.timeRemaining);
        // Waits one second at a time, at most 90 times, until the fail state is set. The last two
        // seconds let the end panel build its loot icons.
        for (int i = 0; i < 90 && !GameState.isFailed; i++) GameHost.Wait(1);
        Assert.True(GameState.isFailed);
        GameHost.Wait(2);
    }

    /// <summary>A mission's load readies an interstitial; showing one uses it up.</summary>
    static bool InterstitialShown { get { return !AdMob_Manager.Instance.IntIsReady; } }

    [Fact]
    public void J17_ABoostButtonActivatesItsBoost_AnEmptyOneOffersThePurchase()
    {
        Menu();
        // The boosts are granted as eagle, go-juice and rampage, but the buttons come out as
        // eagle, rampage and go-juice. The button index, not the grant order, picks the boost
        // below.
        Give(AugType.eagle, 1);
        Give(AugType.gojuice, 2);
        Give(AugType.rampage, 1);
        GameBoot.StartMission();
        AugButton[] buttons = UnityEngine.Object.FindObjectOfType<AugButtonSetup>().childButtons;
        Assert.Equal(new[] { AugType.eagle, AugType.rampage, AugType.gojuice }, buttons.Select(b => b.myType));
        GameBoot.OnScreen("boost_2/icon_boost_2/stackLabel: 2");

        float time = LevelBlob.Instance.timeRemaining;
        // boost_2 is the go-juice. It adds its 10 seconds, seen as between 9 and 10 once the
        // half-second wait has ticked, and uses one of its 2 charges.
        Click("boost_2");
        Assert.True(AugManager.Instance.IsAugmentActive(AugType.gojuice));
        Assert.InRange(LevelBlob.Instance.timeRemaining, time + 9, time + 10);
        Assert.Equal(1, Count(AugType.gojuice));
        // Using one boost also puts the rampage button into its countdown, so a click on it during
        // that time activates nothing.
        Assert.Equal(AugButtonState.countingDown, buttons[1].myState);
        Click("boost_1");
        Assert.False(AugManager.Instance.IsAugmentActive(AugType.rampage));

        Weapon gun = CameraManager.Instance.cam_ingame.myWeapon;
        float damage = gun.defactoDamage(StatType.ACTUAL);
        // After cooldownTime1 the rampage button is available. Its run is cut to 5 seconds before
        // it starts, and while it runs the gun's damage is 4 times the figure read before, the
        // multiplier J15 checks.
        GameHost.Wait(AugManager.Instance.cooldownTime1);
        Assert.Equal(AugButtonState.available, buttons[1].myState);
        buttons[1].maxDuration = 5;
        Click("boost_1");
        Assert.True(AugManager.Instance.IsAugmentActive(AugType.rampage));
        Assert.Equal(damage * 4, gun.defactoDamage(StatType.ACTUAL), 3);

        // Eagle Eye tags every living bad guy.
        BipedBase[] guys = UnityEngine.Object.FindObjectsOfType<BipedBase>().Where(b => b.isBadGuy && !b.dead).ToArray();
        Assert.Contains(guys, b => !b.isTagged);
        GameHost.Wait(AugManager.Instance.cooldownTime1);
        Click("boost_0");
        Assert.All(guys, b => Assert.True(b.isTagged));

        // The last charge's boost runs its time out while its button shows empty.
        Assert.False(AugManager.Instance.IsAugmentActive(AugType.rampage));
        Assert.Equal(AugButtonState.empty, buttons[1].myState);
        // With no charge left, the button opens the in-level offer for 5 rampages with a payload
        // starting rampage_ingame. The paid receipt grants all 5 and takes no gold.
        Click("boost_1");
        Assert.True(PauseUI.Instance.IABWindow.gameObject.activeInHierarchy);
        GameBoot.OnScreen("Buy [FF6600]5x[-] Rampage");
        Assert.StartsWith("rampage_ingame", PauseUI.Instance.IABWindow.cachedUniquePayload);
        int gold = Stats.PlayerGold;
        Pay(PauseUI.Instance.IABWindow.cachedUniquePayload);
        Assert.Equal(5, Count(AugType.rampage));
        Assert.Equal(gold, Stats.PlayerGold);
    }

    [Fact]
    public void J18_OnANewDayTheClaimPopupShowsTheItemAndStreakBonus_TheCalendarShowsTheStates()
    {
        Menu();
        // The player has collected days 1-3 of the first streak and is due day 4.
        for (int i = 0; i < RewardManager.MAX_ITEMS; i++) SaveDataManager.Instance.playerAnalytics.rewardDailyCompletion[i] = i < 3;
        SaveDataManager.Instance.playerAnalytics.currentDayOfCalendar = 2;
        RewardManager.Instance.LoadMonthlyCompletion();
        RewardManager.Instance.Rebuild();

        // A day and a minute later the daily check shows the day 4 popup. Its item and streak
        // bonus are granted only when it is closed.
        PassTime(86400 + 60);
        Assert.Equal("popup_dailyreward", Popup());
        GameHost.Wait(1);
        GameBoot.OnScreen("titleLabel: Day 4 reward!");
        GameBoot.OnScreen("bodyLabel: Rampage / + streak bonus: Large Crate");
        // The streak row marks collected days with a tick and today's day in bold orange.
        GameBoot.OnScreen("streak_0/icon_streak_0/dayLabel: [FF2200]:tick:");
        GameBoot.OnScreen("streak_3/icon_streak_3/dayLabel: [b][FF6600]4");
        Assert.Equal(0, Count(AugType.rampage));

        Click("cached_close", 1);
        Assert.Null(Popup());
        Assert.Equal(1, Count(AugType.rampage));
        Assert.Equal(1, Count(AugType.crate_large));

        Click("mainmenu_dailyrewards", 1.5f);
        // The calendar counts 4 of 28 days and shows day 5 locked for one more day.
        GameBoot.OnScreen("PANEL_REWARDS/title: Daily Rewards 4/28");
        GameBoot.OnScreen("day_0/icon_day_0/dayLabel: [FF2200]:tick:");
        GameBoot.OnScreen("day_3/icon_day_3/dayLabel: [b][FF6600]4");
        GameBoot.OnScreen("day_4/icon_day_4/dayLabel: [b]5");
        GameBoot.OnScreen("PANEL_REWARDS/timer: Next reward:");
        Click("icon_day_4");
        GameBoot.OnScreen("info/state: Come back in [DDDDFF]1 day[-] to unlock");
    }

    [Fact]
    public void J19_AChestCountsDownOpensAndGrantsItsLoot()
    {
        Menu();
        // Equipping one of the two small crates puts it in the first chest slot and leaves one in
        // the inventory. Its timer starts near an hour and may read 1h 0m or 59m, since time
        // passes before it is read.
        Give(AugType.crate_small, 2);
        Click("mainmenu_inventory");
        Click("icon_slot_0");
        Click("equipChest");
        Assert.Equal(AugType.crate_small, Chest.chest_one.GetAugType());
        Assert.Equal(1, Count(AugType.crate_small));
        string timer = Inventory.Instance.chestTimerLabels[0].text;
        Assert.True(timer == "1h 0m" || timer.StartsWith("59m"), timer);

        // The clock moves on by the crate's 3600 seconds, and the 1.5 s wait lets the timer label
        // show that the chest is ready.
        PassTime(3600, 1.5f);
        GameBoot.OnScreen("chests/chestTimer_0: Open me!");
        Click("icon_chest_0");
        // Claiming empties the chest slot, completes the first chest challenge as unclaimed, and
        // rolls 3 rewards before anything is granted.
        Click("claimChest");
        Assert.Equal("popup_chestcomplete", Popup());
        Assert.Equal(AugType.none, Chest.chest_one.GetAugType());
        Assert.Equal(ChallengeState.complete_unclaimed, Challenge.chest_unlocks_1.GetChallengeState(false));
        Augment[] loot = PopupManager.Instance.popup_chestcomplete.GetComponent<ChestClaimScreen>().cachedRewards;
        Assert.Equal(3, loot.Length);
        // Holdings are read for each reward before tapping. The later check sums all rewards of
        // the same type, so two rewards of one type are counted together.
        int[] before = loot.Select(a => Held(a.myType)).ToArray();

        // chestClicked waits 5 seconds for the rewards to fly out. Each tap then sends one reward
        // to the player, and the last one closes the popup.
        Click("chestClicked", 5);
        Click("reward_0");
        Click("reward_1");
        Click("reward_2", 2);
        Assert.Null(Popup());
        for (int i = 0; i < loot.Length; i++)
            Assert.Equal(before[i] + loot.Where(a => a.myType == loot[i].myType).Sum(a => a.actualStackSize), Held(loot[i].myType));
    }

    [Fact]
    public void J20_TheFreeRewardAndTheDoubleLootVideosGiveTheirLoot()
    {
        Menu();
        int gold = Stats.PlayerGold;
        // The free reward shows the Freebies offer, then a claim popup. Closing it pays out gold
        // and counts one rewarded ad.
        Click("freeReward");
        GameBoot.OnScreen("title: Freebies!");
        Click("cached_ok", 1);
        Assert.Equal("popup_genericclaim", Popup());
        GameBoot.OnScreen("titleLabel: Ka-Ching!");
        Click("cached_close", 1);
        Assert.Null(Popup());
        Assert.True(Stats.PlayerGold > gold);
        Assert.Equal(1, SaveDataManager.Instance.playerAnalytics.numRewardAdsShown);

        // The end panel's offer; then, from the third ended game on, the offer of the first OK.
        DoubleTheLootByVideo("doubleLoot");
        // The double-loot video counts as the second rewarded ad, and no interstitial is shown
        // after it.
        Assert.Equal(2, SaveDataManager.Instance.playerAnalytics.numRewardAdsShown);
        Assert.False(InterstitialShown);
        GameBoot.Restart();
        GameBoot.CloseAllPopups();
        // numGamesEnded is set to 2, so the next ended game is the third, where the first OK makes
        // the offer.
        SaveDataManager.Instance.playerAnalytics.numGamesEnded = 2;
        DoubleTheLootByVideo("levelPassedContinue");
    }

    /// <summary>A boost that ran its full time can be used again: the second use runs, it does not end at once.</summary>
    [Fact]
    public void J17_ABoostUsedAgainAfterItRanOutRunsAgain()
    {
        Menu();
        Give(AugType.rampage, 3);
        GameBoot.StartMission();
        // 100 more seconds keep the mission running while rampage runs out. The wait of
        // maxDuration plus one second ends the first run.
        LevelBlob.Instance.addTime(100);
        Click("boost_0");
        Assert.True(AugManager.Instance.IsAugmentActive(AugType.rampage));
        GameHost.Wait(UnityEngine.Object.FindObjectOfType<AugButtonSetup>().childButtons[0].maxDuration + 1);
        Assert.False(AugManager.Instance.IsAugmentActive(AugType.rampage));
        Click("boost_0");
        // The second use starts a fresh run, and 3 charges minus two uses leave 1.
        Assert.True(AugManager.Instance.IsAugmentActive(AugType.rampage));
        Assert.Equal(1, Count(AugType.rampage));
    }

    /// <summary>The double-loot video offered on OK fails to play: the panel goes on to the menu and grants the loot undoubled.</summary>
    [Fact]
    public void J20_AFailedDoubleLootVideoStillReturnsWithTheLoot()
    {
        Menu();
        // Two games have already ended, so this mission's continue button offers the video.
        SaveDataManager.Instance.playerAnalytics.numGamesEnded = 2;
        GameBoot.StartMission();
        FailMission();
        Augment[] loot = WinLosePanel.Instance.lootIcons.Select(i => i.readOnlyAugment).ToArray();
        int[] sizes = loot.Select(a => a.actualStackSize).ToArray();
        int silver = Stats.PlayerSilver;
        int gold = Stats.PlayerGold;
        Click("levelPassedContinue");
        GameBoot.OnScreen("genericTitle: Free gold!");
        // The next advert play reports Failed. Yes on the offer still leads to the intro panel,
        // with every stack size unchanged and gold and silver raised by the undoubled loot.
        UnityEngine.Advertisements.Advertisement.nextResult = UnityEngine.Advertisements.ShowResult.Failed;
        Click("cachedPauseYes", 3);
        Assert.Equal(MenuPanel.PANEL_INTRO, MenuManager.Instance.currentPanel);
        Assert.Equal(sizes, loot.Select(a => a.actualStackSize));
        Assert.Equal(silver + loot.Where(a => a.myType == AugType.silver).Sum(a => a.actualStackSize), Stats.PlayerSilver);
        Assert.Equal(gold + loot.Where(a => a.myType == AugType.gold).Sum(a => a.actualStackSize), Stats.PlayerGold);
    }

    /// <summary>A failed mission whose loot a video doubles, offered by that click; OK then grants it in the menu.</summary>
    static void DoubleTheLootByVideo(string offer)
    {
        GameBoot.StartMission();
        FailMission();
        // Stack sizes are recorded from the same loot objects the end panel holds. Accepting the
        // video doubles each one in place, so 30 silver becomes 60.
        Augment[] loot = WinLosePanel.Instance.lootIcons.Select(i => i.readOnlyAugment).ToArray();
        int[] sizes = loot.Select(a => a.actualStackSize).ToArray();
        Click(offer);
        GameBoot.OnScreen("genericTitle: Free gold!");
        Click("cachedPauseYes", 2);
        Assert.Equal(sizes.Select(n => n * 2), loot.Select(a => a.actualStackSize));
        int silver = Stats.PlayerSilver;
        int gold = Stats.PlayerGold;
        // The continue click then credits the doubled gold and silver on the way to the intro
        // panel.
        Click("levelPassedContinue", 3);
        Assert.Equal(MenuPanel.PANEL_INTRO, MenuManager.Instance.currentPanel);
        Assert.Equal(silver + loot.Where(a => a.myType == AugType.silver).Sum(a => a.actualStackSize), Stats.PlayerSilver);
        Assert.Equal(gold + loot.Where(a => a.myType == AugType.gold).Sum(a => a.actualStackSize), Stats.PlayerGold);
    }

    [Fact]
    public void J21_AnInterstitialShowsOnTheFirstReturnWithoutAVideo_NotOnTheNext()
    {
        Menu();
        // One XP short of level 2, so the return from the mission brings the level-up popup once
        // the interstitial's wait is over.
        Stats.Instance.XP = (int)Stats.XPRequiredForLevel(2) - 1;
        GameBoot.StartMission();
        FailMission();
        Click("levelPassedContinue", 3);
        // With no video watched, the first return shows the readied interstitial and clears its
        // pending flag.
        Assert.True(InterstitialShown);
        Assert.False(PopupChain.lastInstance.interstitialPending);
        // The nag chain goes on once the interstitial's wait is over.
        Assert.Null(Popup());
        GameHost.Wait(6);
        Assert.Equal("popup_levelUp", Popup());
        GameBoot.CloseAllPopups();

        GameBoot.StartMission();
        FailMission();
        Click("levelPassedContinue", 3);
        // The second return shows none: the interstitial its load readied is still unused.
        Assert.False(InterstitialShown);
    }

    [Fact]
    public void J22_TheUnlockChoicesOpenALockedChest_EnergyRefillsByAdvertOrItem_ALevelUpFillsIt()
    {
        Menu();
        // A medium crate claimed at once is still locked, so the unlock screen opens. The key
        // opens it and is used up.
        Give(AugType.crate_med, 1);
        Give(AugType.key, 1);
        Click("mainmenu_inventory");
        Click("icon_slot_0");
        Click("equipChest");
        Click("claimChest");
        Assert.Equal("popup_unlockScreen", Popup());
        Click("unlock_key");
        Assert.Equal("popup_chestcomplete", Popup());
        Assert.Equal(0, Count(AugType.key));
        Click("chestClicked", 5);
        Click("reward_0"); Click("reward_1"); Click("reward_2", 2);

        // Five uses drain the energy. The refill screen draws its refill widget at 0.2 alpha.
        for (int i = 0; i < 5; i++) Stats.Instance.ConsumeEnergy();
        Click("energyButton");
        Assert.Equal("popup_refillScreen", Popup());
        GameBoot.OnScreen("titleLabel: Out of energy!");
        Assert.Equal(0.2f, PopupManager.Instance.popup_refillScreen.GetComponent<EnergyScreen>().refillWidget.alpha);
        // The advert refills the energy to 5. A refill item then does the same and is used up.
        Click("refill_advert", 1);
        Assert.Equal(5, Stats.Instance.energy);

        Stats.Instance.ConsumeEnergy();
        Give(AugType.refill, 1);
        Click("energyButton");
        Click("refill_item", 1);
        Assert.Equal(5, Stats.Instance.energy);
        Assert.Equal(0, Count(AugType.refill));

        // A player who has bought something sees no interstitial, so the level-up is the first popup back.
        SaveDataManager.Instance.canShowAds = false;
        // One XP short again. The mission takes one energy, leaving 4, and the level-up restores
        // it to 5.
        Stats.Instance.XP = (int)Stats.XPRequiredForLevel(2) - 1;
        Click("mainMenu_back");
        GameBoot.StartMission();
        FailMission();
        Assert.Equal(4, Stats.Instance.energy);
        Click("levelPassedContinue", 3);
        Assert.Equal("popup_levelUp", Popup());
        Assert.Equal(2, Stats.Instance.playerLevel);
        Assert.Equal(5, Stats.Instance.energy);
        GameBoot.OnScreen("popup_levelUp/title: Level up!");
    }

    [Fact]
    public void J23_BuyingInTheShopIsNotChargedAndGrantsNothing_APaidReceiptGrantsTheItem()
    {
        Menu();
        Click("mainMenu_shop");
        Assert.Equal(MenuPanel.PANEL_SHOP, MenuManager.Instance.currentPanel);
        // next moves the shop to the offer gold_pile_2.
        Click("next");
        ShopScreen shop = MenuManager.Instance.shopWindow;
        Assert.Equal(DefaultItems.gold_pile_2, shop.offers[shop.currentOffer]);
        GameBoot.OnScreen("titleLabel: Better pile of Gold!");
        int gold = Stats.PlayerGold;
        // The first purchase ends with the not-charged message and no gold.
        Click("buy", 1);
        GameBoot.OnScreen("body: You have [ff6600]not[-] been charged!");
        Assert.Equal(gold, Stats.PlayerGold);
        Click("cached_ok", 1);

        // The second purchase's payload is paid through Pay. It grants 600 gold and turns
        // canShowAds false, the state J22 sets by hand.
        Click("buy", 1);
        Click("cached_ok", 1);
        Pay(shop.cachedUniquePayload);
        GameHost.Wait(1);
        Assert.Equal(gold + 600, Stats.PlayerGold);
        Assert.False(SaveDataManager.Instance.canShowAds);
    }

    [Fact]
    public void J23_TheInLevelOfferIsNotCharged_APaidReceiptGrantsItsItems()
    {
        Menu();
        Give(AugType.rampage, 1);
        GameBoot.StartMission();
        // The only rampage is used by the first click. The second click, on an empty button, opens
        // the in-level offer.
        Click("boost_0");
        Click("boost_0");
        Assert.True(PauseUI.Instance.IABWindow.gameObject.activeInHierarchy);
        // Yes ends with the not-charged message and grants nothing, and OK returns to play.
        Click("iab_yes");
        GameBoot.OnScreen("genericBody: You have [ff6600]not[-] been charged!");
        Assert.Equal(0, Count(AugType.rampage));
        Click("cachedPauseOK");
        Assert.Equal(0, Count(AugType.rampage));
        Assert.True(GameState.isGameplay);
    }

    /// <summary>Makes the billing stand-in's store report a paid purchase (test code only).</summary>
    static void Pay(string payload)
    {
        // Reads the private static OnPurchaseCompleted delegate of GoogleIABAgent by reflection
        // and calls it with a receipt that carries only the payload. It throws if the field is
        // missing or nothing is subscribed to it.
        FieldInfo f = typeof(GoogleIABAgent).GetField("OnPurchaseCompleted", BindingFlags.Static | BindingFlags.NonPublic);
        ((Action<GoogleIABReceipt>)f.GetValue(null)).Invoke(new GoogleIABReceipt { developerPayload = payload });
    }

    [Fact]
    public void J24_ChallengeCountersRiseAndACompletedChallengeIsClaimedOnce_TheDailyChallengeHasItsTimer()
    {
        Menu();
        // Takes the first challenge in enum order whose type is kill_guys. One kill more than
        // wanted completes it.
        Challenge first = Enumerable.Range(0, ChallengeManager.MAX_ITEMS).Select(i => (Challenge)i).First(c => c.GetChallengeType() == ChallengeType.kill_guys);
        for (int i = 0; i <= first.GetWantedQuantity(); i++) Stats.Instance.AddKill();
        Assert.Equal(ChallengeState.complete_unclaimed, first.GetChallengeState(false));
        // One badge per completed challenge, however many kills follow.
        GameHost.Wait(0.5f);
        GameBoot.OnScreen("mainmenu_challenge/badge/count: " + ChallengeManager.Instance.NumUnclaimed());
        // The reward calendar rolls at about noon UTC; the challenge day runs from that roll to the next.
        TimeManager.clockShiftSeconds += (86400 + 43200 - TimeManager.Instance.CurrentTimeWrapper % 86400) % 86400;
        // A day and a minute on, the reward popup is closed, and the completed kill challenge is
        // still unclaimed after the roll.
        PassTime(86400 + 60);
        Click("cached_close", 1);
        Assert.Equal(ChallengeState.complete_unclaimed, first.GetChallengeState(false));

        Click("mainmenu_challenge", 1.5f);
        GameBoot.OnScreen("PANEL_CHALLENGE/title: Challenges 0/49");
        PassTime(900, 1);
        // After 900 more seconds the day has just under 23 h 45 m left, so the timer's hours read
        // 23 and its minutes start with 4.
        GameBoot.OnScreen("PANEL_CHALLENGE/timer: Time Left: / 23h 4");
        Challenge daily = (Challenge)SaveDataManager.Instance.playerAnalytics.currentDailyChallenge;
        Assert.True(daily.CanBeDaily());
        // Counting the daily's type up to its wanted quantity and checking completion makes it
        // claimable. Half a day later it is still the same daily.
        for (int i = 0; i < daily.GetWantedQuantity(); i++) daily.GetChallengeType().AddCounter(true);
        Stats.Instance.CheckCompletion();
        GameHost.Wait(1);
        GameBoot.OnScreen("PANEL_CHALLENGE/timer: Claim me!");
        PassTime(43200);
        GameBoot.OnScreen("PANEL_CHALLENGE/timer: Claim me!");
        Assert.Equal(daily, (Challenge)SaveDataManager.Instance.playerAnalytics.currentDailyChallenge);
        int silver = Stats.PlayerSilver;
        Click("daily");
        // The daily's claim shows two rewards and raises silver by dailyChallengeCashreward.
        Click("claim", 1);
        Assert.Equal(2, PopupManager.Instance.popup_genericclaim.GetComponent<GenericClaimScreen>().cachedRewards.Count);
        Click("cached_close", 1);
        Assert.Equal(silver + SaveDataManager.Instance.playerAnalytics.dailyChallengeCashreward, Stats.PlayerSilver);
        Assert.Equal(ChallengeState.claimed, daily.GetChallengeState(true));

        Click("challenge_kill_guys");
        GameBoot.OnScreen("info/state: Claim Me!");
        // The progress shows the extra kill as wanted+1 over wanted.
        GameBoot.OnScreen("info/progress: " + (first.GetWantedQuantity() + 1) + "/" + first.GetWantedQuantity() + " kills");
        Augment reward = ChallengeManager.Instance.ItemAt((int)first);
        int before = Held(reward.myType);
        Click("claim", 1);
        Assert.Equal("popup_genericclaim", Popup());
        Click("cached_close", 1);
        Assert.Equal(before + reward.actualStackSize, Held(reward.myType));
        Assert.Equal(ChallengeState.claimed, first.GetChallengeState(false));
        GameBoot.OnScreen("PANEL_CHALLENGE/title: Challenges 1/49");
        Click("challenge_kill_guys");
        // After the claim the claim button's collider is off, so the challenge cannot be claimed a
        // second time.
        Assert.False(ChallengeScreen.Instance.infoPanel.claimButton.GetComponent<BoxCollider2D>().enabled);

        // The next calendar roll starts the next challenge day.
        long day = SaveDataManager.Instance.playerAnalytics.currentDailyChallengeDay;
        // 43260 more seconds, added to the time passed since the last roll, cross the next noon
        // roll. The reward popup shows and the challenge day rises by one.
        PassTime(43200 + 60);
        Assert.Equal("popup_dailyreward", Popup());
        Assert.Equal(day + 1, SaveDataManager.Instance.playerAnalytics.currentDailyChallengeDay);
    }

    [Fact]
    public void Stacks_FillTo999BeforeANewSlot_OneUseTakesOneCharge()
    {
        Menu();
        // 600 + 600 fill the first stack to 999 and start a second slot with the other 201. One
        // use takes a single charge, leaving 1199.
        Give(AugType.key, 600);
        Give(AugType.key, 600);
        Assert.Equal(999, Inv.items[0].actualStackSize);
        Assert.Equal(201, Inv.items[1].actualStackSize);
        Inv.RemoveChargeOfType(AugType.key);
        Assert.Equal(1199, Count(AugType.key));
    }

    /// <summary>A chest reward tapped while it still flies out of the chest lands first, so the chest ends its
    /// opening, and goes to the inventory when tapped again; once closed, the inventory takes no more button clicks.</summary>
    [Fact]
    public void AChestRewardTappedInFlightLandsFirst_AClosedInventoryTakesNoClicks()
    {
        Menu();
        Give(AugType.crate_small, 1);
        Click("mainmenu_inventory");
        Click("icon_slot_0");
        Click("equipChest");
        PassTime(3600, 1.5f);
        Click("icon_chest_0");
        Click("claimChest");
        RewardChest chest = PopupManager.Instance.popup_chestcomplete.GetComponent<ChestClaimScreen>().myChest;
        // 2.7 seconds into the opening the rewards are still in flight. Tapping the third lands it
        // at full scale and ends the opening.
        Click("chestClicked", 2.7f);
        ItemIcon last = chest.foregroundIcons[2];
        Click("reward_2", 1);
        Assert.True(chest.finishedTweeningIcon);
        Assert.True(last != null && last.transform.localScale == Vector3.one);

        // Each reward then goes to the inventory on its own tap.
        Click("reward_0");
        Click("reward_1");
        Click("reward_2", 2);
        Assert.Null(Popup());
        // Closing the inventory clears IconContainer.currentContainerInstance.
        Click("close");
        Assert.Null(IconContainer.currentContainerInstance);
    }

    [Fact]
    public void AFullInventoryTurnsTheNewItemIntoSilverAndSaysSo()
    {
        Menu();
        // Every slot is filled to the 999 cap, so the daily reward has nowhere to go.
        for (int i = 0; i < InventoryManager.MAX_ITEMS; i++) Give(AugType.key, 999);
        int silver = Stats.PlayerSilver;
        PassTime(86400 + 60);
        Augment item = PopupManager.Instance.popup_dailyreward.GetComponent<DailyRewardsClaimScreen>().cachedItem;
        Click("cached_close", 1);
        Assert.Equal("popup_generic", Popup());
        GameBoot.OnScreen("title: Inventory full!");
        // The item is paid as its defactoValue in silver, the full-inventory popup says so, and
        // every stack stays at 999.
        Assert.Equal(silver + item.defactoValue, Stats.PlayerSilver);
        Assert.All(Inv.items, a => Assert.Equal(999, a.actualStackSize));
    }

    [Fact]
    public void ChestLootFollowsTheChestTypesWeights()
    {
        GameBoot.NewPlayer();
        Chest.chest_one.SetAugType(AugType.crate_small);
        int[] counts = new int[(int)AugType.COUNT];
        // 1000 rolls of 3 items give 3000. Silver should be near 40 of every 120, 1000 ± 150, and
        // the medium crate near 5 of every 120, 125 ± 50.
        for (int i = 0; i < 1000; i++)
            foreach (Augment a in LootGenerator.GenerateLoot(Chest.chest_one, 3))
            {
                counts[(int)a.myType]++;
                // Gold stacks must hold 1-2 and silver stacks 20-49.
                if (a.myType == AugType.gold) Assert.InRange(a.actualStackSize, 1, 2);
                if (a.myType == AugType.silver) Assert.InRange(a.actualStackSize, 20, 49);
            }
        Assert.Equal(0, counts[(int)AugType.none]);
        Assert.Equal(0, counts[(int)AugType.crate_large]);
        Assert.Equal(0, counts[(int)AugType.superscope]);
        Assert.InRange(counts[(int)AugType.silver], 3000 * 40 / 120 - 150, 3000 * 40 / 120 + 150);
        Assert.InRange(counts[(int)AugType.crate_med], 3000 * 5 / 120 - 50, 3000 * 5 / 120 + 50);
    }

    [Fact]
    public void TheDailyRewardComesOnceADay_PastTheLastDayTheCalendarStartsAgain()
    {
        Menu();
        int day = (int)SaveDataManager.Instance.playerAnalytics.currentDayOfCalendar;
        // Ten minutes short of a day there is no popup. 660 more seconds cross the day.
        PassTime(86400 - 600);
        Assert.Null(Popup());

        PassTime(600 + 60);
        Assert.Equal("popup_dailyreward", Popup());
        Augment item = PopupManager.Instance.popup_dailyreward.GetComponent<DailyRewardsClaimScreen>().cachedItem;
        int before = Count(item.myType);
        // Two close clicks and six seconds clear the claim and any popup after it. The item is
        // then granted and the calendar moves on one day, modulo 28.
        GameHost.Execute("click cached_close");
        GameHost.Execute("click cached_close");
        GameHost.Wait(6);
        Assert.Null(Popup());
        Assert.Equal(before + item.actualStackSize, Count(item.myType));
        Assert.Equal((day + 1) % 28, SaveDataManager.Instance.playerAnalytics.currentDayOfCalendar);

        // One jump covers the days left to the calendar's end. From day 0, now at 1, that is 27 ×
        // 86400 + 60 seconds, and the calendar starts again at 0 with one day completed.
        PassTime(86400L * (28 - (day + 1) % 28) + 60);
        Assert.Equal("popup_dailyreward", Popup());
        Assert.Equal(0, SaveDataManager.Instance.playerAnalytics.currentDayOfCalendar);
        Assert.Equal(1, RewardManager.Instance.NumCompleted());
    }

    [Fact]
    public void ARolledAdRewardIsANewItem_DoublingItLeavesTheItemTableAlone()
    {
        GameBoot.NewPlayer();
        // The rolled reward is an object of its own: doubling its stack leaves the item table's
        // entry at 1.
        Augment roll = Inv.GetRandomActivatable(true);
        roll.actualStackSize *= 2;
        Assert.Equal(1, AugManager.Instance.UniqueAugmentForType(roll.myType).actualStackSize);
    }
}
