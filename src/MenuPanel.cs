/*
 * Numbers the menu panels 0 to 12 and flags each with a ShowCamera attribute; only init, intro,
 * weapon and ingame carry true.
 */
using UnityEngine;

public enum MenuPanel
{
    [ShowCamera(true)]
	PANEL_INIT = 0,
    [ShowCamera(true)]
    PANEL_INTRO = 1,
    [ShowCamera(true)]
    PANEL_WEAPON = 2,
    [ShowCamera(false)]
    PANEL_PURCHASE = 3,
    [ShowCamera(false)]
    PANEL_LEVELSELECT = 4,
    [ShowCamera(true)]
    PANEL_INGAME = 5,
    [ShowCamera(false)]
    PANEL_LOADING = 6,
    [ShowCamera(false)]
    PANEL_INVENTORY = 7,
    [ShowCamera(false)] 
    PANEL_SHOP = 8,
    [ShowCamera(false)]
    PANEL_OPTIONS = 9,
    [ShowCamera(false)]
    PANEL_REWARDS = 10,
    [ShowCamera(false)]
    PANEL_CHALLENGE = 11,
    [ShowCamera(false)]
    PANEL_BACKSCREEN = 12,

    /// <summary>
    /// NUM_PANELS is 13, the number of panels listed above it.
    /// </summary>
    [ShowCamera(false)]
    NUM_PANELS = 13

}
