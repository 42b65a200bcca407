/*
 * The game's clock: Unix seconds from this machine's clock plus a shift (GAME_CLOCK_SHIFT, in
 * seconds) so day rollovers can be tried, and the derived timers for the daily reward, the bonus
 * mission and the daily challenge. Ready as soon as it wakes (there is no time server).
 */
using System;
using UnityEngine;

public class TimeManager : MonoBehaviour
{
    public const long DAY_SECONDS = 86400;

    public static TimeManager Instance;

    /// <summary>
    /// True once the clock can be trusted; the boot waits for it.
    /// </summary>
    public static bool secureTimeManagerReady;

    /// <summary>
    /// Seconds added to the machine's clock; read from the GAME_CLOCK_SHIFT environment variable
    /// (default 0).
    /// </summary>
    public static long clockShiftSeconds = ReadClockShift();

    /// <summary>
    /// Now, in Unix seconds (UTC), plus clockShiftSeconds.
    /// </summary>
    public long CurrentTimeWrapper
    {
        get
        {
            DateTime epochStart = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
            return (long)(DateTime.UtcNow - epochStart).TotalSeconds + clockShiftSeconds;
        }
    }

    /// <summary>
    /// Seconds since the last daily reward was claimed.
    /// </summary>
    public long timeSinceLastDailyReward
    {
        get { return CurrentTimeWrapper - SaveDataManager.Instance.playerAnalytics.LastDailyRewardTimestamp; }
    }

    /// <summary>
    /// Seconds until the bonus mission unlocks: a day after the last finished game, never below 0.
    /// </summary>
    public long dailyMissionTimeLeft
    {
        get
        {
            long since = CurrentTimeWrapper - SaveDataManager.Instance.playerAnalytics.LastDailyMissionTimeStamp;
            return Math.Max(0, DAY_SECONDS - since);
        }
    }

    /// <summary>
    /// True when the bonus mission is unlocked.
    /// </summary>
    public bool dailyMissionTimerComplete
    {
        get { return dailyMissionTimeLeft == 0; }
    }

    /// <summary>
    /// Seconds until the next challenge day, which starts when RewardManager rolls the calendar.
    /// </summary>
    public long dailyChallengeTimeLeft
    {
        get { return RewardManager.Instance.timeTillNextDay; }
    }

    public void Awake()
    {
        if (Instance != null && Instance != this)
        {
            gameObject.SetActive(false);
            return;
        }
        Instance = this;
        secureTimeManagerReady = true;
    }

    /// <summary>
    /// A duration for a label: "2d 5h", "5h 12m" or "12m 30s".
    /// </summary>
    public static string FormatDay(long inSeconds)
    {
        if (inSeconds < 0)
        {
            inSeconds = 0;
        }
        long days = inSeconds / DAY_SECONDS;
        long hours = inSeconds % DAY_SECONDS / 3600;
        long minutes = inSeconds % 3600 / 60;
        long seconds = inSeconds % 60;
        if (days > 0)
        {
            return days + "d " + hours + "h";
        }
        if (hours > 0)
        {
            return hours + "h " + minutes + "m";
        }
        return minutes + "m " + seconds + "s";
    }

    private static long ReadClockShift()
    {
        long shift;
        if (long.TryParse(Environment.GetEnvironmentVariable("GAME_CLOCK_SHIFT"), out shift))
        {
            return shift;
        }
        return 0;
    }
}
