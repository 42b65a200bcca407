/*
 * Caches per-panel data for the MenuPanel enum so that repeated calls skip ToString and
 * reflection. Both caches fill on first use for every value from 0 through NUM_PANELS. They are
 * then indexed by the panel's integer value, which assumes the enum runs contiguously from 0.
 */
using System.Collections.Generic;

public static class MenuPanelExtensions
{
	public static List<string> cachedStrings = new List<string> ();
	public static List<bool> cachedShowValues = new List<bool> ();

	public static string ToCachedString (this MenuPanel inPanel)
	{
		if (MenuPanelExtensions.cachedStrings.Count == 0) {
			for (int i = 0; i <= (int)MenuPanel.NUM_PANELS; i++) {
				string item = ((MenuPanel)i).ToString ();
				MenuPanelExtensions.cachedStrings.Add (item);
			}
		}
		return MenuPanelExtensions.cachedStrings [(int)inPanel];
	}

	public static bool ShouldShowcamera (this MenuPanel inPanel)
	{
		if (GameState.isWonOrFailed) {
			return false;
		}
		if (MenuPanelExtensions.cachedShowValues.Count == 0) {
			for (int i = 0; i <= (int)MenuPanel.NUM_PANELS; i++) {
				ShowCameraAttribute[] showCameraAttributes = (ShowCameraAttribute[])inPanel.GetType ().GetField (((MenuPanel)i).ToString ()).GetCustomAttributes (typeof(ShowCameraAttribute), false);
				// A panel without ShowCameraAttribute shows the camera; while a level is won or
				// failed, no panel does.
				MenuPanelExtensions.cachedShowValues.Add ((showCameraAttributes.Length <= 0) ? true : showCameraAttributes [0].ShowCameraValue);
			}
		}
		return MenuPanelExtensions.cachedShowValues [(int)inPanel];
	}
}
