/* AUTO-GENERATED FILE.  DO NOT MODIFY. */

public static class GPGSIds
{
    /// <summary>
    /// Being const, this id is copied into each calling assembly at compile time.
    /// </summary>
    public const string leaderboard_highest_xp = "LEADERBOARD_ID_PLACEHOLDER";
}
