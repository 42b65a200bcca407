/*
 * The mission requirement panel of the armoury. While a mission's minimum stats are pending it
 * springs in beside the gun's stats and shows, for damage, range and speed, the gun's value
 * against the minimum: green once met, red while short. WeapSelect starts and stops it and calls
 * UpdateLabels every frame; the labels are rewritten when the screen is dirty.
 */
using UnityEngine;

/// <summary>
/// Shows WeapSelect.pendingMinStats against the shown gun.
/// </summary>
public class MinStatsWidget : BasicSpringWidget
{
    public const string MET_COLOUR = "[66FF66]";
    public const string UNMET_COLOUR = "[FF2200]";

    [Header("Public Members")]
    public UILabel titleLabel;
    public UILabel damageLabel;
    public UILabel rangeLabel;
    public UILabel speedLabel;

    [Header("Debug (ReadOnly)")]
    public Weapon cachedWeapon;

    public override void ManualStart(Weapon inWeapon)
    {
        // Set before UpdateLabels, which does nothing without a weapon.
        cachedWeapon = inWeapon;
        base.ManualStart(inWeapon);

        UpdateLabels(true);
    }

    /// <summary>
    /// Rewrites the three requirement lines when inDirty is set and minimum stats are pending.
    /// </summary>
    public void UpdateLabels(bool inDirty)
    {
        if (!inDirty || cachedWeapon == null || WeapSelect.pendingMinStats == null)
        {
            return;
        }

        titleLabel.text = "Mission needs:";
        damageLabel.text = FormatLine(WeaponStat.damage);
        rangeLabel.text = FormatLine(WeaponStat.range);
        speedLabel.text = FormatLine(WeaponStat.speed);
    }

    /// <summary>
    /// e.g. "DAMAGE [FF2200]80[-] / 100" while the gun's 80 damage is short of 100.
    /// </summary>
    public string FormatLine(WeaponStat inStat)
    {
        MinStats minStats = WeapSelect.pendingMinStats;
        bool met = minStats.isStatSatisfied(cachedWeapon, inStat, StatType.ACTUAL);
        string current = cachedWeapon.ValueForStat(inStat, StatType.ACTUAL).ToString("0.#");
        string needed = minStats.ValueForStat(inStat).ToString("0.#");

        return WeaponStatExtensions.GetDescription(inStat) + " " + (met ? MET_COLOUR : UNMET_COLOUR) + current + "[-] / " + needed;
    }
}
