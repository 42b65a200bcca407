// Stand-in for the Google Play services Java bindings (Com.Google.Android.Gms): only the types the
// game's own Result and PlayerStats interfaces name, with no members.

namespace Com.Google.Android.Gms.Common.Api
{
    /// <summary>
    /// A connection to Google Play services.
    /// </summary>
    public interface GoogleApiClient
    {
    }

    /// <summary>
    /// A result of type R that is still on its way.
    /// </summary>
    public interface PendingResult<R>
    {
    }

    /// <summary>
    /// The status of a finished call.
    /// </summary>
    public class Status
    {
    }
}

namespace Com.Google.Android.Gms.Games.Stats
{
    /// <summary>
    /// The answer to a player statistics request.
    /// </summary>
    public class Stats_LoadPlayerStatsResultObject
    {
    }
}
