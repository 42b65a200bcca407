/*
 * Static switches: quickBoot makes PopupChain.Nag return without showing anything, and Clear turns
 * it off and sets overridePanel to NUM_PANELS.
 */
using UnityEngine;

public class QuickStats : MonoBehaviour {

	public static bool quickBoot = false;
	public static bool isDebugBuild = false;
	
	static public MenuPanel overridePanel = MenuPanel.PANEL_INTRO;

	public static void Clear()
	{
		Debug.Log("Clearing quickstats");
		quickBoot=false;
		overridePanel=MenuPanel.NUM_PANELS;
	}
}
