/*
 * Runs the challenge list and the daily challenge. The 49 challenges (13 types) are judged by
 * ChallengeExtension from saved counters; this manager counts claimed and unclaimed ones, hands
 * out reward items, restarts the per-game counters at each level load, and rolls the daily
 * challenge. A challenge day is the daily reward calendar's, from one RewardManager roll to the
 * next (keyed by the whole day of Unix time of LastDailyRewardTimestamp); when it changes, a new
 * [CanBeDaily(true)] challenge and a silver reward are picked, and the daily counters, records and
 * states start again. Like RewardManager, one instance serves and progress lives in
 * SaveDataManager's playerAnalytics.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The challenge manager singleton.
/// </summary>
public class ChallengeManager : MonoBehaviour
{
    public static ChallengeManager Instance;

    #region Constants
    /// <summary>The number of ChallengeType kinds (ChallengeType.COUNT).</summary>
    public const int MAX_TYPES = 13;
    /// <summary>The number of challenges (Challenge.COUNT).</summary>
    public const int MAX_ITEMS = 49;
    /// <summary>Seconds in a challenge day.</summary>
    public const long DAY_LENGTH = 86400;
    /// <summary>The daily silver reward is a random multiple of 10 from 10 x MIN to 10 x MAX.</summary>
    public const int MIN_CASH_REWARD_TENS = 10;
    public const int MAX_CASH_REWARD_TENS = 25;
    #endregion

    public void Awake()
    {
        if (Instance == null)
        {
            Instance = this;
        }
        else
        {
            gameObject.SetActive(false);
            return;
        }
    }

    /// <summary>
    /// On the first check of a new challenge day: picks the daily challenge among those that can
    /// be daily and its silver reward, zeroes every daily counter and record, clears the old daily
    /// challenge's state, stores the day and saves. Nothing happens while the stored day is today.
    /// </summary>
    public void CheckDailyChallengeDay()
    {
        long today = SaveDataManager.Instance.playerAnalytics.LastDailyRewardTimestamp / DAY_LENGTH;
        if (SaveDataManager.Instance.playerAnalytics.currentDailyChallengeDay == today)
        {
            return;
        }

        List<Challenge> candidates = new List<Challenge>();
        for (int i = 0; i < MAX_ITEMS; i++)
        {
            Challenge challenge = (Challenge)i;
            if (challenge.CanBeDaily())
            {
                candidates.Add(challenge);
            }
        }
        Challenge picked = candidates[Random.Range(0, candidates.Count)];

        for (int x = 0; x < MAX_TYPES; x++)
        {
            ChallengeType challengeType = (ChallengeType)x;
            challengeType.SetCounter(0, true);
            challengeType.SetRecord(0, true);
        }
        // Only the current daily challenge is ever given a daily state.
        Challenge previous = (Challenge)SaveDataManager.Instance.playerAnalytics.currentDailyChallenge;
        previous.SetState(ChallengeState.incomplete, true);

        Debug.Log("ChallengeManager: day " + today + ", daily challenge " + picked);
        SaveDataManager.Instance.playerAnalytics.currentDailyChallenge = (int)picked;
        SaveDataManager.Instance.playerAnalytics.currentDailyChallengeDay = today;
        SaveDataManager.Instance.playerAnalytics.dailyChallengeCashreward = Random.Range(MIN_CASH_REWARD_TENS, MAX_CASH_REWARD_TENS + 1) * 10;
        SaveDataManager.SaveAnalytics();
    }

    /// <summary>
    /// A new reward item for challenge number inIndex (the kind named by its AugType attribute).
    /// </summary>
    public Augment ItemAt(int inIndex)
    {
        return AugManager.Instance.UniqueAugmentForType(((Challenge)inIndex).augType());
    }

    /// <summary>
    /// How many of the challenge list are claimed (shown as "n/49").
    /// </summary>
    public int NumCompleted()
    {
        int numCompleted = 0;
        for (int i = 0; i < MAX_ITEMS; i++)
        {
            if (((Challenge)i).GetChallengeState(false) == ChallengeState.claimed)
            {
                numCompleted += 1;
            }
        }
        return numCompleted;
    }

    /// <summary>
    /// How many rewards wait to be claimed: complete but unclaimed challenges of the list, plus
    /// the daily challenge when it is.
    /// </summary>
    public int NumUnclaimed()
    {
        int numUnclaimed = 0;
        for (int i = 0; i < MAX_ITEMS; i++)
        {
            if (((Challenge)i).GetChallengeState(false) == ChallengeState.complete_unclaimed)
            {
                numUnclaimed += 1;
            }
        }
        Challenge daily = (Challenge)SaveDataManager.Instance.playerAnalytics.currentDailyChallenge;
        if (daily.GetChallengeState(true) == ChallengeState.complete_unclaimed)
        {
            numUnclaimed += 1;
        }
        return numUnclaimed;
    }

    /// <summary>
    /// Debug: moves the stored challenge day back one, so the check that follows starts a new
    /// daily challenge at once, and has the challenge screen reload.
    /// </summary>
    public void AdvanceDay()
    {
        SaveDataManager.Instance.playerAnalytics.currentDailyChallengeDay -= 1;
        SaveDataManager.SaveAnalytics();
        CheckDailyChallengeDay();

        if (ChallengeScreen.Instance != null)
            ChallengeScreen.Instance.InvalidateCache();
    }

    /// <summary>
    /// Zeroes the counters (normal and daily) of the per-game types at a level load. Records stay:
    /// they hold the best single game.
    /// </summary>
    public void ClearPerLevelChallengeData()
    {
        for (int x = 0; x < MAX_TYPES; x++)
        {
            ChallengeType challengeType = (ChallengeType)x;
            if (challengeType.ShouldClearOnsession())
            {
                challengeType.SetCounter(0, false);
                challengeType.SetCounter(0, true);
            }
        }
        SaveDataManager.SaveAnalytics();
    }
}
