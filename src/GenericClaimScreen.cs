/*
 * The reward popup used for ad rewards, the bonus mission and claimed challenges. It shows a title,
 * a top line and a body, and a chest that opens by itself and lays out the given items. The items
 * go into the inventory once, when the popup closes (ChestBase calls SubAddItems).
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Shows a list of rewards and grants them on close.
/// </summary>
public class GenericClaimScreen : ChestBase
{
    [Header("Public Members")]
    public UILabel titleLabel, topLabel, bodyLabel;
    public RewardChest myChest;
    public UIPanel overlayPanel;

    [Header("Debug (ReadOnly)")]
    public List<Augment> cachedRewards = new List<Augment>();

    /// <summary>
    /// Fills the texts and opens the chest on the given items. PopupManager sets isExpectingLoad
    /// and shows the window first, so these items are the ones granted on close.
    /// </summary>
    public void ManualSetup(List<Augment> inAugments, string inTitle, string inTopLine, string inBody)
    {
        cachedRewards = inAugments;

        titleLabel.text = inTitle;
        topLabel.text = inTopLine;
        bodyLabel.text = inBody;

        (GetComponent<PopupWindow>().icon as UISprite).spriteName = AugEnumExtensions.GetSpriteName(inAugments[0].myType);

        CancelInvoke();
        myChest.SetGenericMode();
        myChest.ManualSetup(false, true, overlayPanel.cachedTransform, RewardState.collected, NullCallback, cachedRewards);
        myChest.PuffIntoExistence(true);

        SoundManager.Instance.PlaySound(SoundID.item_pickup);
    }

    public override void SubDisable()
    {
        myChest.DestroyIcons();
    }

    /// <summary>
    /// Adds a copy of every reward; the list may hold shared templates.
    /// </summary>
    public override void SubAddItems()
    {
        foreach (Augment reward in cachedRewards)
        {
            InventoryManager.Instance.AddItem(reward.CloneMe());
        }
    }
}
