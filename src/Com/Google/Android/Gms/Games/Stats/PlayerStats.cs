/*
 * Interfaces mirroring Google Play Games player statistics. Stats.loadPlayerStats takes an API
 * client and a bool and returns a pending result. Stats_LoadPlayerStatsResult extends Result to
 * hand back PlayerStats.
 */
using UnityEngine;

namespace Com.Google.Android.Gms.Games.Stats
{
    public interface PlayerStats
    {
        float getAverageSessionLength();
        float getChurnProbability();
        int getDaysSinceLastPlayed();
        int getNumberOfPurchases();
        int getNumberOfSessions();
        float getSessionPercentile();
        float getSpendPercentile();
        float getSpendProbability();
        float getHighSpenderProbability();
        float getTotalSpendNext28Days();
    }

    public interface Stats
    {
        /// <summary>
        /// The pending result's type is Stats_LoadPlayerStatsResultObject, not the
        /// Stats_LoadPlayerStatsResult interface below.
        /// </summary>
        Com.Google.Android.Gms.Common.Api.PendingResult<Stats_LoadPlayerStatsResultObject> loadPlayerStats(Com.Google.Android.Gms.Common.Api.GoogleApiClient apiClient, bool forceReload);
    }

    public interface Stats_LoadPlayerStatsResult : Com.Google.Android.Gms.Common.Api.Result
    {
        PlayerStats getPlayerStats();
    }
}
