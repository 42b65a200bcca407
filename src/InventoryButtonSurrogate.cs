/*
 * Stands on the menu's inventory button so that items flying into the inventory can make it
 * pulse.
 */
using UnityEngine;

/// <summary>
/// The menu's inventory button, pulsed when an item lands in the inventory.
/// </summary>
public class InventoryButtonSurrogate : MonoBehaviour
{
    /// <summary>
    /// The one instance.
    /// </summary>
    public static InventoryButtonSurrogate Instance;

    /// <summary>
    /// The pulse (a TweenScale on the button).
    /// </summary>
    [Header("Public Members")]
    public UITweener pulseTweener;

    void Awake()
    {
        Instance = this;
    }

    /// <summary>
    /// Plays the pulse from the start.
    /// </summary>
    public void Pulse()
    {
        pulseTweener.ResetToBeginning();
        pulseTweener.PlayForward();
    }
}
