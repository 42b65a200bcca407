/*
 * Reads a Challenge's attributes ([ChallengeType], [AugType], [QuantityReq], [Description],
 * [CanBeDaily]) and works out its state. A stored "claimed" always wins; otherwise the challenge
 * is complete but unclaimed once its type's record reaches the wanted quantity, and incomplete
 * before that. The daily challenge stores its state and reads its record apart from the
 * normal list, so the same challenge can be claimed in one and still open in the other.
 */
using System.ComponentModel;
using System.Reflection;

/// <summary>
/// Extension methods on Challenge; states live in SaveDataManager's key/value store.
/// </summary>
public static class ChallengeExtension
{
    /// <summary>
    /// The store key, e.g. "challenge_state_kill_guys_1" or "daily_challenge_state_kill_guys_1".
    /// </summary>
    private static string StateKey(Challenge inChallenge, bool isDaily)
    {
        return (isDaily ? "daily_challenge_state_" : "challenge_state_") + inChallenge;
    }

    /// <summary>
    /// claimed when stored so; otherwise complete_unclaimed once the record (daily or normal)
    /// reaches the wanted quantity; otherwise incomplete.
    /// </summary>
    public static ChallengeState GetChallengeState(this Challenge inChallenge, bool isDaily)
    {
        ChallengeState stored = (ChallengeState)SaveDataManager.GetInt(StateKey(inChallenge, isDaily), (int)ChallengeState.incomplete);
        if (stored == ChallengeState.claimed)
        {
            return ChallengeState.claimed;
        }
        if (inChallenge.GetChallengeType().GetRecord(isDaily) >= inChallenge.GetWantedQuantity())
        {
            return ChallengeState.complete_unclaimed;
        }
        return ChallengeState.incomplete;
    }

    /// <summary>
    /// Stores the state and saves, so a claim survives a quit. Only claimed sticks: storing
    /// anything else leaves the state to the record.
    /// </summary>
    public static void SetState(this Challenge inChallenge, ChallengeState inState, bool isDaily)
    {
        SaveDataManager.SetInt(StateKey(inChallenge, isDaily), (int)inState);
        SaveDataManager.SaveAnalytics();
    }

    /// <summary>
    /// The counter kind the challenge is judged on.
    /// </summary>
    public static ChallengeType GetChallengeType(this Challenge inChallenge)
    {
        ChallengeTypeAttribute attr = GetAttribute<ChallengeTypeAttribute>(inChallenge);
        return attr != null ? attr.ChallengeTypeValue : ChallengeType.COUNT;
    }

    /// <summary>
    /// The kind of item the challenge rewards.
    /// </summary>
    public static AugType augType(this Challenge inChallenge)
    {
        AugTypeAttribute attr = GetAttribute<AugTypeAttribute>(inChallenge);
        return attr != null ? attr.AugValue : AugType.none;
    }

    /// <summary>
    /// The record needed to complete the challenge.
    /// </summary>
    public static int GetWantedQuantity(this Challenge inChallenge)
    {
        QuantityReqAttribute attr = GetAttribute<QuantityReqAttribute>(inChallenge);
        return attr != null ? attr.QuantityValue : 0;
    }

    /// <summary>
    /// The description with {0} replaced by the wanted quantity, e.g. "Kill 5 targets".
    /// </summary>
    public static string GetFormattedDescription(this Challenge inChallenge)
    {
        DescriptionAttribute attr = GetAttribute<DescriptionAttribute>(inChallenge);
        return attr != null ? string.Format(attr.Description, inChallenge.GetWantedQuantity()) : string.Empty;
    }

    /// <summary>
    /// True when the challenge may be picked as the daily challenge ([CanBeDaily(true)]).
    /// </summary>
    public static bool CanBeDaily(this Challenge inChallenge)
    {
        CanBeDailyAttribute attr = GetAttribute<CanBeDailyAttribute>(inChallenge);
        return attr != null && attr.CanBeDailyValue;
    }

    private static T GetAttribute<T>(Challenge inChallenge) where T : System.Attribute
    {
        FieldInfo field = typeof(Challenge).GetField(inChallenge.ToString());
        if (field == null)
        {
            return null;
        }
        object[] attributes = field.GetCustomAttributes(typeof(T), false);
        return attributes.Length > 0 ? (T)attributes[0] : null;
    }
}
