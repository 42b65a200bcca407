/*
 * The stat lines of an item info panel. For an augment it lists, one per label, what the item
 * changes: each multiplier or switch that differs from its default, as the matching ItemStats
 * text, and for chests, refills, upgrades, keys and cash the line that describes their use.
 * Unused labels are hidden.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Lists an augment's effects as ItemStats lines.
/// </summary>
public class StatsGroup : MonoBehaviour
{
    /// <summary>
    /// The labels to fill, top to bottom.
    /// </summary>
    [Header("Public Members")]
    public List<UILabel> statLabels = new List<UILabel>();

    /// <summary>
    /// Writes the augment's stat lines into the labels and hides the rest.
    /// </summary>
    public void ShowStatsForAugment(Augment inAugment)
    {
        List<string> lines = new List<string>();
        foreach (ItemStats stat in StatsForAugment(inAugment))
        {
            string line = GetDescription(stat);
            if (stat == ItemStats.unlockLong || stat == ItemStats.unlockMedium || stat == ItemStats.unlockShort)
            {
                line += TimeManager.FormatDay(inAugment.defaultUnlockTime);
            }
            lines.Add(line);
        }

        for (int i = 0; i < statLabels.Count; i++)
        {
            bool used = i < lines.Count;
            statLabels[i].gameObject.SetActive(used);
            statLabels[i].text = used ? lines[i] : string.Empty;
        }
    }

    /// <summary>
    /// The ItemStats that apply to the augment, in ItemStats order.
    /// </summary>
    public static List<ItemStats> StatsForAugment(Augment inAugment)
    {
        List<ItemStats> stats = new List<ItemStats>();

        if (inAugment.broadcastSpotter) stats.Add(ItemStats.spotter);
        if (inAugment.zoomMaxMultiplier != 1f) stats.Add(ItemStats.zoomMax);
        if (inAugment.silenceMultiplier != 1f) stats.Add(ItemStats.silence);
        if (inAugment.chamberSizeMultiplier != 1) stats.Add(ItemStats.chamberSize);
        if (inAugment.bulletsBetweenBreachesMultiplier != 1) stats.Add(ItemStats.bulletsBeforeReload);
        if (inAugment.damageMultiplier != 1f) stats.Add(ItemStats.damage);
        if (inAugment.extraTimeSeconds > 0) stats.Add(ItemStats.extraTime);
        if (inAugment.reloadSpeedMultiplier != 1f) stats.Add(ItemStats.reloadSpeed);
        if (inAugment.speedMultiplier != 1f) stats.Add(ItemStats.fireSpeed);
        if (inAugment.stabilityMultiplier != 1f) stats.Add(ItemStats.stability);
        if (inAugment.accuracyMultiplier != 1f) stats.Add(ItemStats.accuracy);
        if (inAugment.rangeMultiplier != 1f) stats.Add(ItemStats.range);
        if (inAugment.broadcastXray) stats.Add(ItemStats.xRay);

        switch (inAugment.myType)
        {
            case AugType.crate_large:
                stats.Add(ItemStats.containsLoot);
                stats.Add(ItemStats.valueHigh);
                stats.Add(ItemStats.unlockLong);
                break;
            case AugType.crate_med:
                stats.Add(ItemStats.containsLoot);
                stats.Add(ItemStats.valueMedium);
                stats.Add(ItemStats.unlockMedium);
                break;
            case AugType.crate_small:
                stats.Add(ItemStats.containsLoot);
                stats.Add(ItemStats.valueLow);
                stats.Add(ItemStats.unlockShort);
                break;
            case AugType.refill:
                stats.Add(ItemStats.refill);
                break;
            case AugType.upgrade:
                stats.Add(ItemStats.upgrade);
                break;
            case AugType.key:
                stats.Add(ItemStats.boosterKeys);
                break;
            case AugType.gold:
            case AugType.silver:
                stats.Add(ItemStats.spendItOnStuff);
                break;
        }

        return stats;
    }

    /// <summary>
    /// The stat's MutableDescription text.
    /// </summary>
    public static string GetDescription(ItemStats inStat)
    {
        object[] attributes = inStat.GetType().GetField(inStat.ToString()).GetCustomAttributes(typeof(MutableDescriptionAttribute), false);
        foreach (object attb in attributes)
        {
            MutableDescriptionAttribute DAttrib = attb as MutableDescriptionAttribute;
            if (DAttrib != null)
            {
                return DAttrib.DescriptionValue;
            }
        }
        return inStat.ToString();
    }
}
