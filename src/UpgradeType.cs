/*
 * Weapon part upgrades. Each part names the two WeaponStats it raises with UpgradeStats, a
 * fully-upgraded message with StatComplete, and list text with MutableDescription.
 */
using UnityEngine;
using System;

public enum UpgradeType
{
	/// <summary>
	/// magazine raises only chamberSize; NOTHING fills the unused second slot.
	/// </summary>
	[UpgradeStats(WeaponStat.chamberSize, WeaponStat.NOTHING)]
	[StatComplete("Magazine capacity is fully upgraded!")]
	[MutableDescription("-More shots between reloads")]
	magazine,

	[UpgradeStats(WeaponStat.maxZoom, WeaponStat.range)]
	[StatComplete("Sights are fully upgraded!")]
	[MutableDescription( "-Longer Range\n-More Zoom" )]
	sights,

	[UpgradeStats(WeaponStat.stability, WeaponStat.speed)]
	[StatComplete("Grips are fully upgraded!")]
	[MutableDescription( "-More Stability\n-Faster shots + reloads" )]
	grip,

	/// <summary>
	/// speed appears for both grip and receiver, damage for receiver and barrel, and range for
	/// sights and barrel.
	/// </summary>
	[UpgradeStats(WeaponStat.speed, WeaponStat.damage)]
	[StatComplete("This part is fully upgraded!")]
	[MutableDescription("-Faster shots + reloads\n-More damage")]
	receiver,

	[UpgradeStats(WeaponStat.damage, WeaponStat.range)]
	[StatComplete("The barrel is fully upgraded!")]
	[MutableDescription("-More Damage\n-Longer Range")]
	barrel,

	[UpgradeStats(WeaponStat.noise, WeaponStat.stability)]
	[StatComplete("It's fully upgraded!")]
	[MutableDescription("-Quieten shots.\n-Increased Stability")]
	muzzle,

	/// <summary>
	/// COUNT also carries all three attributes, with NOTHING in both stat slots.
	/// </summary>
	[UpgradeStats(WeaponStat.NOTHING, WeaponStat.NOTHING)]
	[StatComplete("Shouldn't see this message!")]
	[MutableDescription("Quillon: shouldn't see this description.")]
	COUNT
};
