/*
 * The armoury: WeaponDetails with the weapon prefabs (their parts and tiers), and the weapon
 * panel (WeapSelect, its widgets and the stage the gun stands on).
 */
using UnityEngine;

public static partial class Scenes
{
    /// <summary>Adds WeaponDetails, the weapon prefabs and the PANEL_WEAPON screen to the menu scene.</summary>
    static void Armoury(MenuManager menu)
    {
    }
}
