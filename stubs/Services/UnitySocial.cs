// Stand-in for the Unity engine's social API (UnityEngine.Social, UnityEngine.SocialPlatforms):
// one local platform whose local user starts signed out; the Google Play sign-in stand-in
// (GooglePlayManager) signs it in. Leaderboards are only logged.
using UnityEngine.SocialPlatforms;

namespace UnityEngine.SocialPlatforms
{
    /// <summary>
    /// Whether a user is online.
    /// </summary>
    public enum UserState
    {
        Online,
        OnlineAndAway,
        OnlineAndBusy,
        Offline,
        Playing
    }

    /// <summary>
    /// A player's public profile.
    /// </summary>
    public interface IUserProfile
    {
        /// <summary>The player's display name.</summary>
        string userName { get; }

        /// <summary>Whether the player is online.</summary>
        UserState state { get; }

        /// <summary>The player's avatar, or null.</summary>
        Texture2D image { get; }
    }

    /// <summary>
    /// The player on this device.
    /// </summary>
    public interface ILocalUser : IUserProfile
    {
        /// <summary>True once the player has signed in.</summary>
        bool authenticated { get; }
    }

    /// <summary>
    /// A social service.
    /// </summary>
    public interface ISocialPlatform
    {
        /// <summary>The player on this device.</summary>
        ILocalUser localUser { get; }
    }

    /// <summary>
    /// The local player: signed out (no name, offline, no avatar) until signed in.
    /// </summary>
    internal class LocalUser : ILocalUser
    {
        // One player per device: kept in static fields, as a new start of the program has them.
        static string name = string.Empty;
        static Texture2D avatar;
        static bool signedIn;

        public string userName { get { return name; } }
        public UserState state { get { return signedIn ? UserState.Online : UserState.Offline; } }
        public Texture2D image { get { return avatar; } }
        public bool authenticated { get { return signedIn; } }

        /// <summary>
        /// Signs the player in under the given name, with a blank placeholder avatar, or out when
        /// the name is null.
        /// </summary>
        internal void SetSignedIn(string newName)
        {
            signedIn = newName != null;
            name = newName ?? string.Empty;
            avatar = signedIn ? new Texture2D(64, 64) { name = newName } : null;
        }
    }

    /// <summary>
    /// The one social service on this machine.
    /// </summary>
    internal class LocalPlatform : ISocialPlatform
    {
        internal readonly LocalUser user = new LocalUser();

        public ILocalUser localUser { get { return user; } }
    }
}

namespace UnityEngine
{
    /// <summary>
    /// Entry point of the social API.
    /// </summary>
    public static class Social
    {
        internal static readonly LocalPlatform platform = new LocalPlatform();

        /// <summary>
        /// The active social service.
        /// </summary>
        public static ISocialPlatform Active { get { return platform; } }

        /// <summary>
        /// The player on this device.
        /// </summary>
        public static ILocalUser localUser { get { return platform.localUser; } }

        /// <summary>
        /// Opens the leaderboards; the stand-in logs it.
        /// </summary>
        public static void ShowLeaderboardUI()
        {
            Debug.Log("Social.ShowLeaderboardUI()");
        }
    }
}
