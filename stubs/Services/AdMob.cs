// Stand-in for the AdMob interstitial plugin (AdMob_Manager): no ad network; a load makes an
// interstitial ready and showing one logs and uses it up.
using UnityEngine;

/// <summary>
/// Loads and shows full-screen interstitial adverts.
/// </summary>
public class AdMob_Manager
{
    /// <summary>
    /// The one manager; never null.
    /// </summary>
    public static readonly AdMob_Manager Instance = new AdMob_Manager();

    /// <summary>
    /// Text the game logs to keep the plugin's dependencies referenced.
    /// </summary>
    public string dependencyFailsafe = "AdMob_Manager stand-in: no ad network";

    /// <summary>
    /// Second text the game logs to keep the plugin's dependencies referenced.
    /// </summary>
    public string dependencyFailsafe2 = "AdMob_Manager stand-in: interstitials are only logged";

    /// <summary>
    /// True while a loaded interstitial waits to be shown.
    /// </summary>
    public bool IntIsReady;

    /// <summary>
    /// Shows the loaded interstitial: logs it and clears <see cref="IntIsReady"/>.
    /// </summary>
    public void ShowInterstitial(bool option)
    {
        Debug.Log("AdMob_Manager.ShowInterstitial(" + option + ") ready=" + IntIsReady);
        IntIsReady = false;
    }

    /// <summary>
    /// Loads an interstitial, which is ready at once.
    /// </summary>
    public void LoadInterstitial(bool option1, bool option2)
    {
        Debug.Log("AdMob_Manager.LoadInterstitial(" + option1 + ", " + option2 + ")");
        IntIsReady = true;
    }
}
