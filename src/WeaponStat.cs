/*
 * Weapon stats, each with an upper-case label in MutableDescription, noise showing as SILENCE;
 * NOTHING marks an unused stat slot.
 */
using UnityEngine;

public enum WeaponStat
{
	[MutableDescription( "AMMO" )] chamberSize,
	[MutableDescription( "ZOOM" )] maxZoom,
	[MutableDescription( "STABILITY" )] stability,
	[MutableDescription( "RANGE" )] range,
	[MutableDescription( "DAMAGE" )] damage,
	[MutableDescription( "SPEED" )] speed,
	[MutableDescription( "SILENCE" )] noise,

	[MutableDescription( "NOTHING" )] NOTHING,
};
