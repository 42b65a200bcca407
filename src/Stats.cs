/*
 * The player's currencies (gold, silver), XP and level, and energy, saved in SaveDataManager's
 * key/value store; plus the kill tallies that feed the challenge counters. A spend larger than
 * the balance is refused. Crossing a level sets levelUpPending, which the nag chain turns into
 * the level-up popup.
 */
using System;
using UnityEngine;

public class Stats : MonoBehaviour
{
    private const string GOLD_KEY = "stats_gold";
    private const string SILVER_KEY = "stats_silver";
    private const string XP_KEY = "stats_xp";
    private const string ENERGY_KEY = "stats_energy";

    /// <summary>
    /// Gold paid for a full energy refill from the refill popup.
    /// </summary>
    public const int REFILL_GOLD_COST = 5;

    public static Stats Instance;

    /// <summary>
    /// Energy held when full; a level costs one.
    /// </summary>
    [Header("Public Members")]
    public int MAX_ENERGY = 5;

    /// <summary>
    /// Set when XP crosses into a new level; cleared when the level-up popup shows.
    /// </summary>
    [Header("Debug (ReadOnly)")]
    public bool levelUpPending;

    /// <summary>
    /// Set by a level-up, cleared when a level finishes loading: one level-up per level played.
    /// </summary>
    public bool didLevelUpAlready;

    public void Awake()
    {
        if (Instance != null && Instance != this)
        {
            gameObject.SetActive(false);
            return;
        }
        Instance = this;
    }

    #region Currency
    public static int PlayerGold
    {
        get { return SaveDataManager.GetInt(GOLD_KEY, 0); }
    }

    public static int PlayerSilver
    {
        get { return SaveDataManager.GetInt(SILVER_KEY, 0); }
    }

    /// <summary>
    /// Adds (or with a negative amount spends) gold and saves; a spend larger than the balance is
    /// refused. saveNow: now or marked for a server save; both save locally.
    /// </summary>
    public static void AddGold(int inAmount, bool saveNow = false)
    {
        AddCurrency(GOLD_KEY, inAmount);
    }

    /// <summary>
    /// Adds (or with a negative amount spends) silver and saves; a spend larger than the balance
    /// is refused.
    /// </summary>
    public static void AddSilver(int inAmount, bool saveNow)
    {
        AddCurrency(SILVER_KEY, inAmount);
    }

    private static void AddCurrency(string inKey, int inAmount)
    {
        int balance = SaveDataManager.GetInt(inKey, 0);
        if (balance + inAmount < 0)
        {
            Debug.LogError("Stats: refused to spend " + (-inAmount) + " " + inKey + " with only " + balance);
            return;
        }
        SaveDataManager.SetInt(inKey, balance + inAmount);
        SaveDataManager.SaveAnalytics();
    }
    #endregion

    #region XP
    /// <summary>
    /// Total XP earned. Setting it saves, and crossing into a new level sets levelUpPending.
    /// </summary>
    public int XP
    {
        get { return SaveDataManager.GetInt(XP_KEY, 0); }
        set
        {
            int oldLevel = playerLevel;
            SaveDataManager.SetInt(XP_KEY, value);
            SaveDataManager.SaveAnalytics();
            if (playerLevel > oldLevel && !didLevelUpAlready)
            {
                levelUpPending = true;
                didLevelUpAlready = true;
            }
        }
    }

    /// <summary>
    /// The level XP has reached, from 1.
    /// </summary>
    public int playerLevel
    {
        get
        {
            int xp = XP;
            int level = 1;
            while (xp >= XPRequiredForLevel(level + 1))
            {
                level++;
            }
            return level;
        }
    }

    /// <summary>
    /// Total XP at which inLevel starts: 0 for level 1, then 1000, 3000, 6000...
    /// </summary>
    public static float XPRequiredForLevel(int inLevel)
    {
        if (inLevel <= 1)
        {
            return 0f;
        }
        return 500f * (inLevel - 1) * inLevel;
    }

    /// <summary>
    /// The fixed XP a level gives on top of its action and time bonus: 100, 300 or 600 for
    /// tiers 1 (training/special), 2 (main) and 3 (boss).
    /// </summary>
    public static int XPRewardTier(int inTier)
    {
        return 50 * inTier * (inTier + 1);
    }

    /// <summary>
    /// Shows the level-up popup when a level-up is pending; true if it did.
    /// </summary>
    public bool CheckAndTriggerLevelPopup(MenuManager.ButtonCallback inCallback)
    {
        if (!levelUpPending)
        {
            return false;
        }
        PopupManager.Instance.ShowPopup_LevelUp(inCallback);
        return true;
    }

    /// <summary>
    /// Shows the player's level and how far the next one is.
    /// </summary>
    public void XPClicked()
    {
        int next = (int)XPRequiredForLevel(playerLevel + 1);
        PopupManager.ShowGenericPopup("Level " + playerLevel, "XP: " + XP + "\nNext level at " + next + " XP", true, CB_Null, false, CB_Null, true, CB_Null, Icon.info);
    }
    #endregion

    #region Energy
    /// <summary>
    /// Energy left; starts full.
    /// </summary>
    public int energy
    {
        get { return SaveDataManager.GetInt(ENERGY_KEY, MAX_ENERGY); }
        private set
        {
            SaveDataManager.SetInt(ENERGY_KEY, value);
            SaveDataManager.SaveAnalytics();
        }
    }

    /// <summary>
    /// Adds energy, up to MAX_ENERGY.
    /// </summary>
    public void AddEnergy(int inAmount)
    {
        energy = Math.Min(energy + inAmount, MAX_ENERGY);
    }

    /// <summary>
    /// Takes the one energy a level costs.
    /// </summary>
    public void ConsumeEnergy()
    {
        energy = Math.Max(energy - 1, 0);
    }

    /// <summary>
    /// Offers the ways to refill energy: an advert, a refill item, gold or the shop.
    /// </summary>
    public void EnergyClicked()
    {
        string title = energy > 0 ? "Energy " + energy + "/" + MAX_ENERGY : "Out of energy!";
        PopupManager.Instance.ShowPopup_Refill(title, CB_RefillAdvert, CB_RefillItem, CB_RefillGold, CB_RefillShop, CB_Null);
    }

    private void RefillEnergy()
    {
        AddEnergy(MAX_ENERGY);
    }

    public void CB_RefillAdvert()
    {
        RewardAds.Instance.ShowRewardAd(AdPlacements.rewardedVideo, RefillEnergy);
    }

    /// <summary>
    /// Uses one refill item, or opens the shop on the refill stash without one.
    /// </summary>
    public void CB_RefillItem()
    {
        if (InventoryManager.Instance.CountChargesForType(AugType.refill) > 0)
        {
            InventoryManager.Instance.RemoveChargeOfType(AugType.refill);
            RefillEnergy();
        }
        else
        {
            CB_RefillShop();
        }
    }

    /// <summary>
    /// Pays REFILL_GOLD_COST gold for a refill, or opens the shop on a gold pile without it.
    /// </summary>
    public void CB_RefillGold()
    {
        if (PlayerGold >= REFILL_GOLD_COST)
        {
            AddGold(-REFILL_GOLD_COST, true);
            RefillEnergy();
        }
        else
        {
            ShopScreen.autoBuyItem = DefaultItems.gold_pile;
            MenuManager.Instance.SetPanel(MenuPanel.PANEL_SHOP);
        }
    }

    /// <summary>
    /// Opens the shop on the refill stash.
    /// </summary>
    public void CB_RefillShop()
    {
        ShopScreen.autoBuyItem = DefaultItems.stash_refills;
        MenuManager.Instance.SetPanel(MenuPanel.PANEL_SHOP);
    }

    public void CB_Null()
    {
    }
    #endregion

    #region Challenge counters
    /// <summary>
    /// A bullet kill of an enemy.
    /// </summary>
    public void AddKill()
    {
        Bump(ChallengeType.kill_guys);
        Bump(ChallengeType.kill_guys_in_mission);
        CheckCompletion();
    }

    /// <summary>
    /// An explosion kill of an enemy; it also counts as a kill.
    /// </summary>
    public void AddExplosiveKill()
    {
        Bump(ChallengeType.kill_guys);
        Bump(ChallengeType.kill_guys_in_mission);
        Bump(ChallengeType.kill_explosion);
        Bump(ChallengeType.kill_explosion_session);
        CheckCompletion();
    }

    /// <summary>
    /// A kill of a fleeing enemy.
    /// </summary>
    public void AddRunner()
    {
        Bump(ChallengeType.kill_runners);
        Bump(ChallengeType.kill_runners_session);
        CheckCompletion();
    }

    public void AddHeadshot()
    {
        Bump(ChallengeType.kill_headshot);
        Bump(ChallengeType.kill_headshot_session);
        CheckCompletion();
    }

    /// <summary>
    /// A kill before any alert.
    /// </summary>
    public void AddSilent()
    {
        Bump(ChallengeType.kill_silently);
        Bump(ChallengeType.kill_silently_session);
        CheckCompletion();
    }

    /// <summary>
    /// A killshot over inMetres; the longest one is kept.
    /// </summary>
    public void AddKillshotMetres(int inMetres)
    {
        if (inMetres > ChallengeType.killshot_metres.GetCounter())
        {
            ChallengeType.killshot_metres.SetCounter(inMetres);
        }
        if (inMetres > ChallengeType.killshot_metres.GetCounter(true))
        {
            ChallengeType.killshot_metres.SetCounter(inMetres, true);
        }
        CheckCompletion();
    }

    /// <summary>
    /// Zeroes the one-game counters (normal and daily) as a level starts.
    /// </summary>
    public void ClearSessionStats()
    {
        for (int i = 0; i < (int)ChallengeType.COUNT; i++)
        {
            ChallengeType type = (ChallengeType)i;
            if (type.ShouldClearOnsession())
            {
                type.SetCounter(0);
                type.SetCounter(0, true);
            }
        }
        SaveDataManager.SaveAnalytics();
    }

    /// <summary>
    /// Raises each challenge record (normal and daily) to its counter and saves; a challenge is
    /// complete once its record reaches the wanted quantity.
    /// </summary>
    public void CheckCompletion()
    {
        for (int i = 0; i < (int)ChallengeType.COUNT; i++)
        {
            ChallengeType type = (ChallengeType)i;
            if (type.GetCounter() > type.GetRecord())
            {
                type.SetRecord(type.GetCounter());
            }
            if (type.GetCounter(true) > type.GetRecord(true))
            {
                type.SetRecord(type.GetCounter(true), true);
            }
        }
        SaveDataManager.SaveAnalytics();
    }

    public static void Bump(ChallengeType inType)
    {
        inType.AddCounter();
        inType.AddCounter(true);
    }
    #endregion
}
