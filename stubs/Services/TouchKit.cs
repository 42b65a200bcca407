// Stand-in for the TouchKit gesture plugin (TouchKit, TKAbstractGestureRecognizer,
// TKPinchRecognizer): keeps the registered recognizers; with no touch screen, none recognises a
// gesture.
using System;
using System.Collections.Generic;

/// <summary>
/// Base of every gesture recognizer.
/// </summary>
public abstract class TKAbstractGestureRecognizer
{
}

/// <summary>
/// Recognises a two-finger pinch.
/// </summary>
public class TKPinchRecognizer : TKAbstractGestureRecognizer
{
    /// <summary>
    /// Raised each time the pinch changes.
    /// </summary>
    public event Action<TKPinchRecognizer> gestureRecognizedEvent;

    /// <summary>
    /// Change of the pinch's scale since the last event.
    /// </summary>
    public float deltaScale;
}

/// <summary>
/// Holds the active gesture recognizers.
/// </summary>
public static class TouchKit
{
    private static readonly List<TKAbstractGestureRecognizer> recognizers = new List<TKAbstractGestureRecognizer>();

    /// <summary>
    /// Registers a recognizer.
    /// </summary>
    public static void addGestureRecognizer(TKAbstractGestureRecognizer recognizer)
    {
        recognizers.Add(recognizer);
    }

    /// <summary>
    /// Unregisters every recognizer.
    /// </summary>
    public static void removeAllGestureRecognizers()
    {
        recognizers.Clear();
    }
}
