/*
 * Extension methods that keep per-chest data in the saved player analytics. The chest enum's
 * integer value indexes both the item-type array and the equip-time array. The unlock timer is
 * derived from the time the chest was equipped and the default unlock time of its item type's
 * default augment.
 */
using UnityEngine;

public static class ChestExtension
{
    public static AugType GetAugType(this Chest inChest)
    {
        return (AugType)SaveDataManager.Instance.playerAnalytics.chestItemType[(int)inChest];
    }

    public static void SetAugType(this Chest inChest, AugType inAugType)
    {
        SaveDataManager.Instance.playerAnalytics.chestItemType[(int)inChest] = (int)inAugType;
    }

    /// <summary>
    /// Time left is the default time minus (now − equip time), clamped at 0. Example: default 3600,
    /// equipped at 1000, now 1600 gives 3600 − 600 = 3000. If now is before the equip time, the
    /// result exceeds the default; the equip time is then reset to now and the full default is
    /// returned.
    /// </summary>
    public static long GetTimeLeft(this Chest inChest, string querySource)
    {
        long now = TimeManager.Instance.CurrentTimeWrapper;

        long equipTime = GetEquippedTimestamp(inChest);

        long haveSpent = (now - equipTime);
        long rv = inChest.GetDefaultTime() - haveSpent;
        if (rv > inChest.GetDefaultTime())
        {
            Debug.Log(" resetting timestamp: rv = " + rv + " vs " + inChest.GetDefaultTime());
            SetEquippedTimestamp(inChest);
            rv = inChest.GetDefaultTime();
        }
        if (rv < 0)
        {
            rv = 0;
        }
        return rv;
    }
    // returns time in seconds
    public static long GetDefaultTime(this Chest inChest)
    {
        AugType queryType = inChest.GetAugType();
        Augment defaultAug = AugManager.Instance.DefaultAugForType(queryType);
        return defaultAug.defaultUnlockTime;
    }

    public static long GetEquippedTimestamp(this Chest inChest)
    { 
        return SaveDataManager.Instance.playerAnalytics.chestEquippedTimes[(int)inChest];
    }

    public static void SetEquippedTimestamp(this Chest inChest)
    {


        Debug.Log("Setting the equipped timestamp " + inChest);
        SaveDataManager.Instance.playerAnalytics.chestEquippedTimes[(int)inChest] = TimeManager.Instance.CurrentTimeWrapper;
    }

    // THIS IS JUST USED for the debugger button for "increment time"
    public static void IncrementTimestamp(this Chest inChest)
    {
        long currentValue = GetEquippedTimestamp(inChest);
        // Moves the equip time one hour (3600 seconds) earlier, so GetTimeLeft drops by 3600 until
        // it reaches 0.
        currentValue -= (60L * 60L);

        SaveDataManager.Instance.playerAnalytics.chestEquippedTimes[(int)inChest] = currentValue;
    }

    // used to increment this timestamp from the debugger menu.
    public static string GetTimestampString(this Chest inChest)
    {

        return inChest.ToString() + "_TimeStamp";
    }
}
