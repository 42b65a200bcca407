// Stand-in for the OneSignal push notification plugin (OneSignalManager): nothing is scheduled;
// each call is logged with its arguments.
using UnityEngine;

/// <summary>
/// Schedules the game's push notifications.
/// </summary>
public class OneSignalManager
{
    /// <summary>
    /// The one manager; never null.
    /// </summary>
    public static readonly OneSignalManager Instance = new OneSignalManager();

    /// <summary>
    /// Refreshes the scheduled notifications.
    /// </summary>
    public void UpdateNotifications(bool option)
    {
        Debug.Log("OneSignalManager.UpdateNotifications(" + option + ")");
    }
}
