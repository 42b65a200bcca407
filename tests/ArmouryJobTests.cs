// The armoury through the start (J11-J14): the slot's gun, orbit and part focus, buying guns and
// part tiers, choosing slot weapons, the mission minimum stats; then the rules they rest on:
// tier prices, saved tier ownership, and a stat exactly at its minimum.
using UnityEngine;
using Xunit;

/// <summary>
/// Each test boots its own game through GameBoot. xUnit builds a new instance for every test and
/// calls Dispose after it, so Engine.Reset runs after each test, pass or fail.
/// </summary>
public class ArmouryJobTests : System.IDisposable
{
    public void Dispose()
    {
        Engine.Reset();
    }

    /// <summary>A returning player in the armoury, with the given money.</summary>
    static WeapSelect ReturningPlayerInArmoury(int gold = 0, int silver = 0)
    {
        // The money is added after GameBoot.Returning has done its restart, so it goes into the
        // game the test goes on to use.
        GameBoot.Returning();
        Stats.AddGold(gold, true);
        Stats.AddSilver(silver, true);
        // The click must give an empty reply, and the menu must then be on the armoury panel,
        // before the test reads WeapSelect.Instance.
        Assert.Equal("", GameHost.Execute("click mainMenu_play"));
        Assert.Equal(MenuPanel.PANEL_WEAPON, MenuManager.Instance.currentPanel);
        return WeapSelect.Instance;
    }

    static WeaponUpgrade Part(UpgradeType type)
    {
        // Reads the gun the armoury shows at the time of the call, so after a purchase or a slot
        // change it follows the new current weapon.
        return WeapSelect.Instance.currentWeapon.UpgradeForType(type);
    }

    [Fact]
    public void J11_ShowsTheSlotGunOrbitsAndFocusesAPart()
    {
        WeapSelect ws = ReturningPlayerInArmoury();
        Assert.Contains("PANEL_WEAPON/weaponName: BOLT 700", GameHost.Screen());

        // The angle is read before the drag. A drag of 80 to the right must then lower it by more
        // than 0.15 radians.
        float orbit = ws.orbitRadians;
        GameHost.Execute("drag 80 0");
        Assert.True(ws.orbitRadians < orbit - 0.15f);

        // Focusing a part dims the others. After the half-second wait the sights aim at full
        // opacity and the barrel at 0.25. The widget and stat labels describe the previewed tier,
        // here a zoom gain of 0.2 and no damage gain.
        GameHost.Execute("click part_sights");
        Assert.Equal(UpgradeType.sights, ws.focusType);
        GameHost.Wait(0.5f);
        Assert.Equal(1f, Part(UpgradeType.sights).opacityTarget);
        Assert.Equal(0.25f, Part(UpgradeType.barrel).opacityTarget);
        string screen = GameHost.Screen();
        Assert.Contains("upgradeWidget/title: Improved Scope  2 / 4", screen);
        Assert.Contains("STATLABEL_1_maxZoom/added: [FF6600]0.2[-]", screen);
        Assert.Contains("STATLABEL_4_damage/added: 0", screen);

        // Clicking a stat label moves the focus to the part that raises that stat, here from
        // damage to the barrel.
        GameHost.Execute("click STATLABEL_4_damage");
        GameHost.Wait(0.2f);
        Assert.Equal(UpgradeType.barrel, ws.focusType);

        // Back sets the focus to UpgradeType.COUNT at once. After the wait the barrel is fully
        // opaque again and the sights preview is back at tier 0.
        GameHost.Execute("click mainMenu_back");
        Assert.Equal(UpgradeType.COUNT, ws.focusType);
        GameHost.Wait(0.5f);
        Assert.Equal(1f, Part(UpgradeType.barrel).opacityTarget);
        Assert.Equal(0, Part(UpgradeType.sights).previewTier);
    }

    [Fact]
    public void J12_BuysAGunWithGoldAndATierWithSilverElseOpensTheShop()
    {
        // Prices follow the formula tested below. Sights tier 1 costs (int)(100 × 1.5) = 150
        // silver, so 200 leaves 50. Tier 2 costs (int)(100 × 2.25) = 225, more than the 50 left.
        WeapSelect ws = ReturningPlayerInArmoury(gold: 400, silver: 200);

        GameHost.Execute("click part_sights");
        float zoom = ws.currentWeapon.ValueForStat(WeaponStat.maxZoom, StatType.ACTUAL);
        GameHost.Execute("click upgrade_silver");
        Assert.Equal(50, Stats.PlayerSilver);
        Assert.Equal(1, Part(UpgradeType.sights).actualTier);
        // The bought tier is saved under a key of its own. It is read back with false as the
        // default, so a missing key fails the check.
        Assert.True(SimpleSerial.GetBool("sniper_bolt_1_1", false));
        // The first tier bought completes this challenge but leaves it unclaimed.
        Assert.Equal(ChallengeState.complete_unclaimed, Challenge.upgrade_weapons_1.GetChallengeState(false));
        Assert.True(ws.currentWeapon.ValueForStat(WeaponStat.maxZoom, StatType.ACTUAL) > zoom);

        // The next tier costs 225 silver: the shop opens on the upgrade stash.
        GameHost.Execute("click tier_next");
        GameHost.Execute("click upgrade_silver");
        Assert.Equal(MenuPanel.PANEL_SHOP, MenuManager.Instance.currentPanel);
        Assert.Equal(DefaultItems.stash_upgrades, MenuManager.Instance.shopWindow.offers[0]);

        // Back from the shop, the armoury shows the part and tier that sent the player there.
        GameHost.Execute("click mainMenu_back");
        GameHost.Execute("click mainMenu_play");
        Assert.Equal(UpgradeType.sights, ws.focusType);
        Assert.Equal(2, Part(UpgradeType.sights).previewTier);
        GameHost.Execute("click mainMenu_back");
        // The list gets 0.3 s to open before a gun in it is clicked.
        GameHost.Execute("click slot_0");
        GameHost.Wait(0.3f);
        GameHost.Execute("click weapon_sniper_heavy");
        GameHost.Execute("click weapon_buy");
        // The heavy sniper took 300 of the 400 gold. It is owned, saved and put straight into slot
        // 0.
        Assert.Equal(100, Stats.PlayerGold);
        Assert.True(SimpleSerial.GetBool("sniper_heavy", false));
        Assert.Equal("sniper_heavy", WeaponDetails.Instance.GetActiveWeaponString(0));
        Assert.Contains("PANEL_WEAPON/owned/text: OWNED", GameHost.Screen());

        // Too little gold for the other gun: the shop offers a gold pile first.
        GameHost.Execute("click slot_0");
        GameHost.Wait(0.3f);
        GameHost.Execute("click weapon_rifle_battle");
        GameHost.Execute("click weapon_buy");
        Assert.Equal(MenuPanel.PANEL_SHOP, MenuManager.Instance.currentPanel);
        Assert.Equal(DefaultItems.gold_pile_2, MenuManager.Instance.shopWindow.offers[0]);
        // Opening the shop spends nothing, so the gold is still 100.
        Assert.Equal(100, Stats.PlayerGold);
    }

    [Fact]
    public void ASilencerTierIsAShopProduct_BillingAnswersUnpaidAndTheMuzzleStaysBare()
    {
        // The muzzle's buy button for this tier is upgrade_shop. It opens the shop on the silencer
        // product even though the player holds silver and gold.
        ReturningPlayerInArmoury(gold: 400, silver: 400);
        GameHost.Execute("click part_muzzle");
        GameHost.Execute("click upgrade_shop");
        Assert.Equal(MenuPanel.PANEL_SHOP, MenuManager.Instance.currentPanel);
        Assert.Equal(DefaultItems.m40_silencer_1, MenuManager.Instance.shopWindow.offers[0]);
        GameHost.Execute("click buy");
        // A second after buying, the not-charged message shows, and the muzzle of slot 0's gun
        // stays at tier 0.
        GameHost.Wait(1);
        GameBoot.OnScreen("body: You have [ff6600]not[-] been charged!");
        Assert.Equal(0, WeaponDetails.Instance.activeWeaponPrefab(0).UpgradeForType(UpgradeType.muzzle).actualTier);
    }

    [Fact]
    public void J13_ChoosesTheSlotWeaponFromTheListAndSwapsIt()
    {
        ReturningPlayerInArmoury();
        GameHost.Execute("click slot_1");
        GameHost.Wait(0.3f);
        string screen = GameHost.Screen();
        Assert.Contains("title: Sniper Rifles", screen);
        Assert.Contains("title: Assault Rifles", screen);
        Assert.Contains("weapon_sniper_heavy/notOwned/text: NOT OWNED", screen);

        GameHost.Execute("click weapon_sniper_heavy");
        // Picking an unowned gun shows its stats in the side panel but leaves no active
        // weapon_select button, so it cannot be put in the slot.
        Assert.Null(Scenes.FindActive("weapon_select"));
        Assert.Contains("sidePanel/statRow(Clone)/value: 85", GameHost.Screen());

        // The gun of slot 0 chosen for slot 1: the slots swap.
        GameHost.Execute("click weapon_sniper_bolt");
        GameHost.Execute("click weapon_select");
        Assert.Contains("slot_0/name: CARBINE M4", GameHost.Screen());
        Assert.Contains("slot_1/name: BOLT 700", GameHost.Screen());

        // The restart shows that the swap was saved and not only drawn on screen.
        GameBoot.Restart();
        Assert.Equal("rifle_carbine", WeaponDetails.Instance.GetActiveWeaponString(0));
        Assert.Equal("sniper_bolt", WeaponDetails.Instance.GetActiveWeaponString(1));
    }

    [Fact]
    public void J14_FromAMissionWithUnmetStatsTheArmouryFocusesThePartThatRaisesThem()
    {
        WeapSelect ws = ReturningPlayerInArmoury(silver: 1000);
        // The boss level needs 60 damage and the slot's gun has 58.8, so the level screen warns
        // instead of starting.
        GameHost.Execute("click armoury_play");
        GameHost.Execute("click level_boss");
        Assert.Contains("warning: [ff6600]A weapon with at least [ffffff]60[-] damage is required!", GameHost.Screen());

        // The warning's upgrade button returns to the armoury focused on the receiver, with the
        // gap shown in the minimum stats widget.
        GameHost.Execute("click upgrade");
        GameHost.Wait(0.5f);
        Assert.Equal(MenuPanel.PANEL_WEAPON, MenuManager.Instance.currentPanel);
        Assert.Equal(UpgradeType.receiver, ws.focusType);
        Assert.Contains("minStatsWidget/damage: DAMAGE [FF2200]58.8[-] / 60", GameHost.Screen());

        // One receiver tier bought with silver closes the gap, and the widget hides.
        GameHost.Execute("click upgrade_silver");
        GameHost.Wait(0.5f);
        Assert.False(ws.minStatsWidget.gameObject.activeSelf);
    }

    [Fact]
    public void TierPricesFollowTheirFormulaAndOwnedTiersCostNothing()
    {
        ReturningPlayerInArmoury();
        WeaponUpgrade sights = Part(UpgradeType.sights);
        // Worked: tier 1 costs 150 silver and 1 gold, tier 2 costs 225 and 2, tier 3 costs 337 and
        // 3, because the (int) cast truncates 337.5 and 3.375.
        for (int tier = 1; tier < sights.maxUpgrades; tier++)
        {
            sights.ShowPreviewTier(tier);
            Assert.Equal((int)(100 * Mathf.Pow(1.5f, tier)), sights.GetSilverPrice(true));
            Assert.Equal((int)(1 * Mathf.Pow(1.5f, tier)), sights.GetGoldPrice(true));
        }
        // Tier 0 is owned from the start, so its silver price is 0.
        sights.ShowPreviewTier(0);
        Assert.Equal(0, sights.GetSilverPrice(true));

        WeaponUpgrade barrel = Part(UpgradeType.barrel);
        // A gold-only tier reports a fixed silver figure instead of a formula price. Its gold
        // price still follows the formula: (int)(1.5²) = 2.
        barrel.ShowPreviewTier(2);
        Assert.True(barrel.goldOnly);
        Assert.Equal(66666666, barrel.GetSilverPrice(true));
        Assert.Equal(2, barrel.GetGoldPrice(true));
    }

    [Fact]
    public void PartTiersBoughtWithAChargeOrGoldStayOwnedAfterARestart()
    {
        // The single upgrade charge lifts the barrel from tier 0 to 1. Gold then lifts it to tier
        // 2 for (int)(1.5²) = 2 of the 10 gold, leaving 8, and the challenge record counts both
        // tiers.
        ReturningPlayerInArmoury(gold: 10);
        Augment charge = AugManager.Instance.UniqueAugmentForType(AugType.upgrade);
        charge.actualStackSize = 1;
        InventoryManager.Instance.AddItem(charge);

        GameHost.Execute("click part_barrel");
        GameHost.Execute("click upgrade_charge");
        Assert.Equal(0, InventoryManager.Instance.CountChargesForType(AugType.upgrade));
        GameHost.Execute("click part_barrel");
        GameHost.Execute("click upgrade_gold");
        Assert.Equal(8, Stats.PlayerGold);
        Assert.Equal(2, Part(UpgradeType.barrel).actualTier);
        Assert.Equal(2, ChallengeType.upgrade_weapons.GetRecord());

        // After the restart the tiers come back from the save: the barrel at 2 and the untouched
        // sights at 0.
        GameBoot.Restart();
        GameBoot.CloseAllPopups();
        GameHost.Execute("click mainMenu_play");
        Assert.Equal(2, Part(UpgradeType.barrel).actualTier);
        Assert.Equal(0, Part(UpgradeType.sights).actualTier);
    }

    [Fact]
    public void AStatExactlyAtItsMinimumCountsAsMet()
    {
        ReturningPlayerInArmoury();
        Weapon gun = WeaponDetails.Instance.activeWeaponPrefab(0);
        float damage = gun.ValueForStat(WeaponStat.damage, StatType.ACTUAL);
        // A minRange and minSpeed of 1 keep the other stats out of the way, so damage alone
        // decides. Equality passes and 0.01 above fails.
        MinStats exact = new MinStats { minDamage = damage, minRange = 1, minSpeed = 1 };
        Assert.True(exact.isSatisfied(gun, StatType.ACTUAL));
        Assert.False(new MinStats { minDamage = damage + 0.01f }.isStatSatisfied(gun, WeaponStat.damage, StatType.ACTUAL));

        GameHost.Execute("click mainMenu_back");
        // The limits are handed over before the panel opens again. A gun exactly at them shows no
        // below-minimum text, and the widget stays hidden.
        WeapSelect.pendingMinStats = exact;
        MenuManager.Instance.SetPanel(MenuPanel.PANEL_WEAPON);
        GameHost.Wait(0.5f);
        Assert.DoesNotContain("BELOW MINIMUM", GameHost.Screen());
        Assert.False(WeapSelect.Instance.minStatsWidget.gameObject.activeSelf);
    }

    [Fact]
    public void J11_AfterADragTheGunHoldsStillUntilTheAutoRotateDelayHasPassed()
    {
        WeapSelect ws = ReturningPlayerInArmoury();
        // The orbit is read after the drag. It must not move during the first second, then it
        // keeps turning the same way within the next, so the auto-rotate delay lies between one
        // and two seconds.
        GameHost.Execute("drag 80 0");
        float orbit = ws.orbitRadians;
        GameHost.Wait(1);
        Assert.Equal(orbit, ws.orbitRadians);
        GameHost.Wait(1);
        Assert.True(ws.orbitRadians < orbit);
    }
}
