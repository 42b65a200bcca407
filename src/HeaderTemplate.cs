/*
 * A heading row of the challenge screen: headerLabel names the challenge type (ChallengeScreen
 * writes it) and statLabel shows progress on a challenge as "record/wanted" plus the type's unit,
 * e.g. "3/5 kills". ItemIcons keep a link to their row and ChallengeScreen copies statLabel into
 * the info panel's heading.
 */
using UnityEngine;

/// <summary>
/// A challenge type heading with its progress label.
/// </summary>
public class HeaderTemplate : MonoBehaviour
{
    [Header("Public Members")]
    public UILabel statLabel;
    public UILabel headerLabel;

    /// <summary>
    /// Writes the progress on inChallenge. Per-game types (clearOnSession) show their best single
    /// game, marked "Best: ". triplet marks the daily challenge's heading, shared by its two reward
    /// icons, and reads the daily record.
    /// </summary>
    public void ManualStart(Challenge inChallenge, bool clearOnSession, bool triplet)
    {
        ChallengeType type = inChallenge.GetChallengeType();
        statLabel.text = (clearOnSession ? "Best: " : string.Empty) + type.GetRecord(triplet) + "/" + inChallenge.GetWantedQuantity() + type.GetPostFix();
    }

    /// <summary>
    /// Called when the linked icon is deselected. The progress stays: ChallengeScreen deselects
    /// every icon before it copies the selected one's progress into the info panel.
    /// </summary>
    public void Clear()
    {
    }
}
