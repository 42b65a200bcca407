/*
 * The services on the menu: the cross-promotion adverts (MIAS and its tiles) with their address
 * from the settings.
 */
using UnityEngine;

public static partial class Scenes
{
    /// <summary>Adds MIAS and the advert tiles to the menu scene.</summary>
    static void Services(MenuManager menu)
    {
    }
}
