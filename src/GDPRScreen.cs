/*
 * The consent window for personalised ads. Bootstrap starts it after the boot overlay fades and
 * waits for hasShown. A player who has answered before is not asked again: the window stays
 * hidden and hasShown is set at once. Otherwise the window shows until the player accepts or
 * declines; the answer is saved in HasOptedIntoPersonalisedAds, the ads service is told, and the
 * window closes.
 */
using UnityEngine;

/// <summary>
/// Asks once for consent to personalised ads and remembers the answer.
/// </summary>
public class GDPRScreen : MonoBehaviour
{
    /// <summary>
    /// Key in SaveDataManager's store; 1 once the player has answered.
    /// </summary>
    public const string ANSWERED_KEY = "gdpr_answered";

    /// <summary>
    /// True once the question is out of the way for this run, asked or not.
    /// </summary>
    public static bool hasShown = false;
    public static GDPRScreen lastInstance;

    /// <summary>
    /// Shows the window unless the player has already answered.
    /// </summary>
    public void ManualStartIfRequired()
    {
        lastInstance = this;

        if (SaveDataManager.GetInt(ANSWERED_KEY, 0) == 1)
        {
            hasShown = true;
        }
        else
        {
            gameObject.SetActive(true);
        }
    }

    /// <summary>
    /// The accept button: personalised ads allowed.
    /// </summary>
    public void AcceptClicked()
    {
        StoreAnswer(true);
    }

    /// <summary>
    /// The decline button: personalised ads not allowed.
    /// </summary>
    public void DeclineClicked()
    {
        StoreAnswer(false);
    }

    void StoreAnswer(bool inOptedIn)
    {
        SaveDataManager.Instance.playerAnalytics.HasOptedIntoPersonalisedAds = inOptedIn;
        SaveDataManager.SetInt(ANSWERED_KEY, 1);
        SaveDataManager.SaveAnalytics();

        RewardAds.Instance.OnConsentChanged();

        ContinueClicked_2();
    }

    /// <summary>
    /// Closes the window and lets the boot go on.
    /// </summary>
    public void ContinueClicked_2()
    {
        gameObject.SetActive(false);
        hasShown = true;
    }
}
