// Stand-in for the Google Play Games sign-in plugin (GooglePlayManager, GooglePlayGames): no
// account service; the local player's name is a setting, read from the environment variable
// GAME_PLAYER_NAME. A non-empty name signs in, an empty one is refused.
using System;
using System.Reflection;
using UnityEngine;

namespace GooglePlayGames
{
    /// <summary>
    /// Keeps the plugin's namespace present; the game imports it but uses none of its types.
    /// </summary>
    internal static class NamespacePlaceholder
    {
    }
}

/// <summary>
/// Signs the player in to Google Play and tells the game's login screen the outcome.
/// </summary>
public class GooglePlayManager
{
    /// <summary>
    /// The one manager; never null.
    /// </summary>
    public static readonly GooglePlayManager Instance = new GooglePlayManager();

    /// <summary>
    /// The name the local player signs in under; empty means sign-in is refused. Read from the
    /// environment variable GAME_PLAYER_NAME.
    /// </summary>
    public static string localPlayerName = Environment.GetEnvironmentVariable("GAME_PLAYER_NAME") ?? string.Empty;

    /// <summary>
    /// Signs in under <see cref="localPlayerName"/>: when it is set, Social.localUser becomes an
    /// authenticated user of that name and the game's LoginModule.lastActive.OnManagerLoggedIn()
    /// is called; when it is empty, the user stays signed out and OnManagerLoginFailed() is called.
    /// </summary>
    public void SignIn()
    {
        bool accepted = !string.IsNullOrEmpty(localPlayerName);
        Debug.Log("GooglePlayManager.SignIn() as \"" + localPlayerName + "\" -> " + (accepted ? "signed in" : "refused"));
        Social.platform.user.SetSignedIn(accepted ? localPlayerName : null);
        NotifyLoginModule(accepted ? "OnManagerLoggedIn" : "OnManagerLoginFailed");
    }

    /// <summary>
    /// Calls the named method on the game's LoginModule.lastActive. The game assembly references
    /// this one, not the other way round, so the class is found by name.
    /// </summary>
    private static void NotifyLoginModule(string methodName)
    {
        Type loginModule = Type.GetType("LoginModule, Game", true);
        object lastActive = loginModule.GetField("lastActive", BindingFlags.Public | BindingFlags.Static).GetValue(null);
        MethodInfo method = loginModule.GetMethod(methodName, BindingFlags.Public | BindingFlags.Instance);
        method.Invoke(lastActive, BindingFlags.DoNotWrapExceptions, null, null, null);
    }
}
