/*
 * The player's saved progress and counters: nag and rating history, games played, the daily
 * reward calendar, the daily challenge, weapon slots, crates and the drag sensitivity. It is
 * stored as one blob by SaveDataManager; every array starts sized so callers can index it.
 */
using System;

/// <summary>
/// Saved player progress and analytics counters (SaveDataManager.playerAnalytics).
/// </summary>
[Serializable]
public class SavedData_Analytics
{
    public int numTimesLoaded;
    public int lastPlayedWorldID;
    public int numGamesEnded;
    public int numGamesWon;
    public int numGamesFailed;
    public int numLevelsPlayed;
    public int numLevelsFailed;
    public int numlevelsCompleted;
    public int interstitialsShown;
    public int lastNagID;
    public int secondLastNagID;
    public int bonusMissionNagCount;
    public int googlePlayNagCount;
    public int unclaimedRewardNagCount;
    public int unclaimedChestNagCount;
    public int dailyChallengeNagCount;
    public int bonusMisisonNagsAccepted;
    public int numRatings;
    public int numRewardAdsFailed;
    public int numRewardAdsSkipped;
    public int numRewardAdsShown;
    public int activeWeaponSlot;

    /// <summary>
    /// Today's daily challenge, as a Challenge value.
    /// </summary>
    public int currentDailyChallenge;
    public int dailyChallengeCashreward;

    /// <summary>
    /// The star ratings given in the rating popup; -1 until given.
    /// </summary>
    public int firstRating = -1;
    public int secondRating = -1;

    /// <summary>
    /// Day index (0-27) within the daily reward calendar.
    /// </summary>
    public long currentDayOfCalendar;

    /// <summary>
    /// Unix seconds (TimeManager.CurrentTimeWrapper) of the last daily reward claim.
    /// </summary>
    public long LastDailyRewardTimestamp;

    /// <summary>
    /// Unix seconds of the last finished game; the bonus mission unlocks a day after it.
    /// </summary>
    public long LastDailyMissionTimeStamp;
    public long currentDailyChallengeDay;

    public bool IsFirstRun = true;
    public bool HasOptedIntoPersonalisedAds;
    public bool hasAskedAboutDoublingRewards;
    public bool hasEverSignedIntoGooglePlay;

    /// <summary>
    /// Drag sensitivity slider value; 0.5 gives a drag multiplier of 1.
    /// </summary>
    public float dragSensitivity = 0.5f;

    /// <summary>
    /// Weapon payload per slot; empty entries are filled with defaults by WeaponDetails.
    /// </summary>
    public string[] weaponInSlot = EmptyStrings((int)WeaponType.COUNT);

    /// <summary>
    /// Reminder blob count per BlobType.
    /// </summary>
    public int[] blobCount = new int[3];

    /// <summary>
    /// Which days of the 28-day reward calendar have been claimed.
    /// </summary>
    public bool[] rewardDailyCompletion = new bool[RewardManager.MAX_ITEMS];

    /// <summary>
    /// AugType of the crate in each Chest slot.
    /// </summary>
    public int[] chestItemType = new int[(int)Chest.COUNT];

    /// <summary>
    /// Unix seconds at which each Chest slot's crate was equipped.
    /// </summary>
    public long[] chestEquippedTimes = new long[(int)Chest.COUNT];

    private static string[] EmptyStrings(int inCount)
    {
        string[] rv = new string[inCount];
        for (int i = 0; i < inCount; i++)
        {
            rv[i] = string.Empty;
        }
        return rv;
    }
}
