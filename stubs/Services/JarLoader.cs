// Stand-in for the Android Java bridge (JarLoader): toasts are written to the log.
using UnityEngine;

/// <summary>
/// Calls into the Android side of the game.
/// </summary>
public static class JarLoader
{
    /// <summary>
    /// Shows a short toast message; the stand-in logs it.
    /// </summary>
    public static void DisplayToastMessage(string message)
    {
        Debug.Log("JarLoader.DisplayToastMessage(" + message + ")");
    }
}
