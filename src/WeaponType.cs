/*
 * Weapon kinds; only sniper and rifle have a label and icon. Reserved slots take 4 to 13, so COUNT
 * is 14.
 */
using UnityEngine;

public enum WeaponType
{
	[MutableDescription("Sniper Rifle")]
	[WeaponIcon(Icon.sniper)]
	sniper,

	[MutableDescription("Assault Rifle")]
	[WeaponIcon(Icon.rifle)]
	rifle,

	pistol,	// for evolve poses
	strawberry,	// the infinite ammo eval weapon :)
	reserved1,
	reserved2,
	reserved3,
	reserved4,
	reserved5,
	reserved6,
	reserved7,
	reserved8,
	reserved9,
	reserved10,
	
	COUNT
};
