// Stand-in for the Google Analytics plugin (GoogleAnalytics): nothing is sent; each call is logged
// with its arguments.
using UnityEngine;

/// <summary>
/// Records screens, events and errors for analytics.
/// </summary>
public class GoogleAnalytics
{
    /// <summary>
    /// The one tracker; never null.
    /// </summary>
    public static readonly GoogleAnalytics Instance = new GoogleAnalytics();

    /// <summary>
    /// Records an event with a label and a value.
    /// </summary>
    public void LogEvent(string category, string action, string label, long value)
    {
        Debug.Log("GoogleAnalytics.LogEvent(" + category + ", " + action + ", " + label + ", " + value + ")");
    }

    /// <summary>
    /// Records an event with no label or value.
    /// </summary>
    public void LogEvent(string category, string action)
    {
        Debug.Log("GoogleAnalytics.LogEvent(" + category + ", " + action + ")");
    }

    /// <summary>
    /// Records that a screen was shown.
    /// </summary>
    public void LogScreen(string screenName)
    {
        Debug.Log("GoogleAnalytics.LogScreen(" + screenName + ")");
    }

    /// <summary>
    /// Records an error.
    /// </summary>
    public void LogError(string description, bool isFatal)
    {
        Debug.Log("GoogleAnalytics.LogError(" + description + ", " + isFatal + ")");
    }

    /// <summary>
    /// Records an event of the cross-promotion adverts.
    /// </summary>
    public void IASLogEvent(string category, string action, string label, long value = 0)
    {
        Debug.Log("GoogleAnalytics.IASLogEvent(" + category + ", " + action + ", " + label + ", " + value + ")");
    }

    /// <summary>
    /// Records an error of the cross-promotion adverts.
    /// </summary>
    public void IASLogError(string description, bool isFatal)
    {
        Debug.Log("GoogleAnalytics.IASLogError(" + description + ", " + isFatal + ")");
    }
}
