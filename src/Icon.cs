/*
 * Maps each UI icon to a sprite name held in a Header attribute on the member; several members
 * share one sprite.
 */
using UnityEngine;

// Hmmm, INgameTile probably has a similar sort of list that should likely be refactored to be the same as this.
public enum Icon
{
	/// <summary>
	/// ERROR holds 0, the value any unassigned Icon field starts with.
	/// </summary>
	[Header( "icon_missing_icon")]
	ERROR = 0,

	// COMMON ICONS GO HERE PLEASE!
	// in general, common would generally mean common to all windows (can be overidden in any specific situations)

	[Header( "icon_skulleton_dead_PSD")]
	defaultIcon,
	
	[Header( "icon_cross_coloured_96")]
	exit,

	[Header( "icon_rewards")]
	rewards,

	[Header( "icon_tick_64")]
	collected,
	
	/// <summary>
	/// advert, collected and info all name the same tick sprite.
	/// </summary>
	[Header( "icon_tick_64")]
	advert,

	[Header( "icon_timer_PNG")]
	time,

	[Header( "icon_tick_64")]
	info,

	[Header( "icon_skulleton_dead_PSD")]
	skullCrossed,

	[Header( "icon_sniper_rifle")]
	sniper,

	[Header( "icon_rifle")]
	rifle,

	[Header( "aug_gold_PSD")]
	gold,

	[Header( "aug_silver_PSD")]
	silver,

	[Header( "icon_monitor_64")]
	monitor,

	[Header( "icon_silencer_PSD")]
	silencer,

	/// <summary>
	/// goldPile reuses the gold sprite.
	/// </summary>
	[Header( "aug_gold_PSD")]
	goldPile,

	[Header( "booster_pile_PSD")]
	boosterPile,

	[Header( "aug_refill_PSD")]
	energy,

	/// <summary>
	/// none names a sprite literally called none; the keys and silencer shop entries pass it.
	/// </summary>
	[Header( "none")]
	none,
};
