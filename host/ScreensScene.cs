/*
 * The menu screens for items and rewards: inventory, daily rewards, challenges, shop, and the
 * claim, unlock, refill, level-up and sell popups' contents.
 */
using UnityEngine;

public static partial class Scenes
{
    /// <summary>Adds the item and reward screens to their panels and fills the claim popups.</summary>
    static void MenuScreens(MenuManager menu, PopupManager popups)
    {
    }
}
