/*
 * Fills the challenge screen's info panel for the selected challenge: its description, the
 * reward icons and names (the daily challenge adds a second reward, its silver), a status line
 * from the state's Description ("Claim Me!", "Claimed!") and the claim button, which only takes
 * clicks while the challenge is complete and unclaimed. ChallengeScreen then overwrites
 * headerLabel with the heading row's progress text.
 */
using System.ComponentModel;
using UnityEngine;

/// <summary>
/// The challenge info panel.
/// </summary>
public class Info_Challenge : MonoBehaviour
{
    [Header("Public Members")]
    public UISprite icon;
    public UISprite secondIcon;
    public UILabel headerLabel;
    public UILabel bodyLabel;
    public UILabel rewardLabel;
    public UILabel stateLabel;
    public UIWidget claimButton;

    /// <summary>
    /// Shows inChallenge with its reward inMain and, for the daily challenge, inSecond (null
    /// otherwise). isDaily picks the daily or the normal state and record.
    /// </summary>
    public void ManualStart(Augment inMain, Augment inSecond, Challenge inChallenge, bool isDaily)
    {
        ChallengeType type = inChallenge.GetChallengeType();
        headerLabel.text = type.GetRecord(isDaily) + "/" + inChallenge.GetWantedQuantity() + type.GetPostFix();
        bodyLabel.text = inChallenge.GetFormattedDescription();

        icon.spriteName = inMain.myType.GetSpriteName();
        string rewardText = inMain.actualStackSize + "x " + inMain.myName;
        secondIcon.gameObject.SetActive(inSecond != null);
        if (inSecond != null)
        {
            secondIcon.spriteName = inSecond.myType.GetSpriteName();
            rewardText += " + " + inSecond.actualStackSize + "x " + inSecond.myName;
        }
        rewardLabel.text = rewardText;

        ChallengeState state = inChallenge.GetChallengeState(isDaily);
        stateLabel.text = DescriptionOf(state);

        // As in Info_Rewards, the BoxCollider2D decides whether the button takes clicks.
        bool canClaim = state == ChallengeState.complete_unclaimed;
        claimButton.GetComponent<BoxCollider2D>().enabled = canClaim;
        claimButton.alpha = canClaim ? 1f : 0.25f;
    }

    private static string DescriptionOf(ChallengeState inState)
    {
        object[] attributes = typeof(ChallengeState).GetField(inState.ToString()).GetCustomAttributes(typeof(DescriptionAttribute), false);
        return attributes.Length > 0 ? ((DescriptionAttribute)attributes[0]).Description : string.Empty;
    }
}
