/*
 * The services on the menu: the cross-promotion adverts (MIAS and its tiles) with their address
 * from the settings. The slot list address is GAME_ADVERT_URL; by default a file in the save
 * folder, so a start without the setting reads no network and, finding no file, goes offline.
 */
using UnityEngine;

public static partial class Scenes
{
    /// <summary>Adds MIAS and the advert tiles to the menu scene.</summary>
    static void Services(MenuManager menu)
    {
        Add<MIAS>(Obj("MIAS"), m => m.JSONURL = Setting("GAME_ADVERT_URL", new System.Uri(System.IO.Path.Combine(Application.persistentDataPath, "ads.json")).AbsoluteUri));

        // A random tile on the main menu, two fixed slots on the back screen.
        AdvertTile(menu.panels[(int)MenuPanel.PANEL_INTRO].transform, "mias_tile", -1);
        AdvertTile(menu.panels[(int)MenuPanel.PANEL_BACKSCREEN].transform, "mias_back_0", 0);
        AdvertTile(menu.panels[(int)MenuPanel.PANEL_BACKSCREEN].transform, "mias_back_1", 1);
    }

    /// <summary>A clickable advert tile showing a square advert of that slot (-1 for random).</summary>
    static MIAS_Handler AdvertTile(Transform panel, string name, int slot)
    {
        GameObject go = Obj(name, panel);
        go.AddComponent<UITexture>();
        go.AddComponent<BoxCollider2D>();
        return Add<MIAS_Handler>(go, h => { h.myType = AdType.SQUARE; h.slot = slot; });
    }
}
