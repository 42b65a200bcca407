/*
 * Saved progress per ChallengeType: a counter (what has been done so far: a running total, or the
 * current game for per-game types) and a record, the best value the counter ever reached, which
 * is what challenges are judged on. The daily challenge keeps its own counter and record under
 * separate keys, so resetting one never touches the other. Also reads the type's Header,
 * PostFix and ClearSession attributes.
 */
using System.Reflection;
using UnityEngine;

/// <summary>
/// Extension methods on ChallengeType; values live in SaveDataManager's key/value store.
/// </summary>
public static class ChallengeTypeExtension
{
    /// <summary>
    /// The store key, e.g. "challenge_counter_kill_guys" or "daily_challenge_record_kill_guys".
    /// </summary>
    private static string Key(ChallengeType inType, string inWhat, bool isDaily)
    {
        return (isDaily ? "daily_challenge_" : "challenge_") + inWhat + "_" + inType;
    }

    /// <summary>
    /// The saved counter (0 when never set).
    /// </summary>
    public static int GetCounter(this ChallengeType inType, bool isDaily = false)
    {
        return SaveDataManager.GetInt(Key(inType, "counter", isDaily), 0);
    }

    /// <summary>
    /// Saves the counter; a value above the record becomes the new record, and each challenge of
    /// the type it first reaches (of the daily list, only today's) adds a challenge badge.
    /// </summary>
    public static void SetCounter(this ChallengeType inType, int inValue, bool isDaily = false)
    {
        SaveDataManager.SetInt(Key(inType, "counter", isDaily), inValue);
        int record = inType.GetRecord(isDaily);
        if (inValue > record)
        {
            inType.SetRecord(inValue, isDaily);
            for (int i = 0; i < ChallengeManager.MAX_ITEMS; i++)
            {
                Challenge challenge = (Challenge)i;
                if (challenge.GetChallengeType() == inType && record < challenge.GetWantedQuantity() && inValue >= challenge.GetWantedQuantity()
                    && (!isDaily || i == SaveDataManager.Instance.playerAnalytics.currentDailyChallenge))
                {
                    ReminderManager.AddBlob(BlobType.challengeBlob);
                }
            }
        }
    }

    /// <summary>
    /// The best counter value reached (0 when never set).
    /// </summary>
    public static int GetRecord(this ChallengeType inType, bool isDaily = false)
    {
        return SaveDataManager.GetInt(Key(inType, "record", isDaily), 0);
    }

    /// <summary>
    /// Overwrites the record, lower values included (used to reset it).
    /// </summary>
    public static void SetRecord(this ChallengeType inType, int inValue, bool isDaily = false)
    {
        SaveDataManager.SetInt(Key(inType, "record", isDaily), inValue);
    }

    /// <summary>
    /// Counts one more, raising the record along with it.
    /// </summary>
    public static void AddCounter(this ChallengeType inType, bool isDaily = false)
    {
        inType.SetCounter(inType.GetCounter(isDaily) + 1, isDaily);
    }

    /// <summary>
    /// True for the per-game types ([ClearSession(true)]), whose counter restarts with each level.
    /// </summary>
    public static bool ShouldClearOnsession(this ChallengeType inType)
    {
        ClearSessionAttribute attr = GetAttribute<ClearSessionAttribute>(inType);
        return attr != null && attr.ClearSessionValue;
    }

    /// <summary>
    /// The type's heading from its Header attribute, e.g. "Kills - Total"; empty without one.
    /// </summary>
    public static string GetHeader(this ChallengeType inType)
    {
        HeaderAttribute attr = GetAttribute<HeaderAttribute>(inType);
        return attr != null ? attr.header : string.Empty;
    }

    /// <summary>
    /// The unit written after a value, from the PostFix attribute, e.g. " kills" or "m".
    /// </summary>
    public static string GetPostFix(this ChallengeType inType)
    {
        PostFixAttribute attr = GetAttribute<PostFixAttribute>(inType);
        return attr != null ? attr.PostfixValue : string.Empty;
    }

    private static T GetAttribute<T>(ChallengeType inType) where T : System.Attribute
    {
        FieldInfo field = typeof(ChallengeType).GetField(inType.ToString());
        if (field == null)
        {
            return null;
        }
        object[] attributes = field.GetCustomAttributes(typeof(T), false);
        return attributes.Length > 0 ? (T)attributes[0] : null;
    }
}
