/*
 * Fills a detail view for one Augment with its icon, title, description and stats, then decides
 * whether the sell and equip buttons are shown. Callers pass the augment and a sell flag to
 * ManualStart each time the view is opened. Stats display is delegated to the StatsGroup.
 */
using UnityEngine.Advertisements;

using UnityEngine;

public class Info_Generic : MonoBehaviour
{

    [Header("Public Members")]
    public UISprite iconSprite;
    public UILabel titleLable;
    public UILabel bodyLabel;
    public StatsGroup myStatsgroup;
    public UILabel sellValueLabel;
    public UIWidget sellButton;
    public UILabel equipTimeLabel;
    public UIWidget equipButton;

    [Header("Debug (ReadOnly)")]
    public Augment cachedAugment;

    public void ManualStart(Augment inAugment, bool inCanSell)
    {
        iconSprite.spriteName = inAugment.myType.GetSpriteName();
        titleLable.text = inAugment.myName;
        bodyLabel.text = inAugment.description;
        myStatsgroup.ShowStatsForAugment(inAugment);

        // Cash augments can never be sold, whatever flag the caller passed.
        if (inAugment.isCash)
        {
            inCanSell = false;
        }

        if (inCanSell)
        {
            // The label is only rewritten when selling is allowed; a hidden button keeps its old
            // text.
            sellValueLabel.text = "$: " + inAugment.defactoValue;
        }
        sellButton.gameObject.SetActive(inCanSell);

        // The equip button appears only for chest augments while at least one chest slot is empty;
        // every other case hides it.
        if (inAugment.isChest)
        {
            if (InventoryManager.Instance.GetNumEmptyChestSlotsCount() < 1)
            {
                equipButton.gameObject.SetActive(false);
            }
            else
            {
                equipButton.gameObject.SetActive(true);
                // Minutes are scaled by 60 as a long before formatting, so 90 minutes passes 5400.
                equipTimeLabel.text = TimeManager.FormatDay(inAugment.crateTimeMinutes * 60L);
                if (InventoryManager.Instance.GetNumEmptyChestSlotsCount() > 0 && InventoryManager.Instance.GetFirstEmptyChestSlotIndex() > -1)
                {
                }
            }
        }
        else
        {
            equipButton.gameObject.SetActive(false);
        }
    }
}
