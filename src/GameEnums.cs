/*
 * Declares the game's shared enumerations: button and UI states, camera and bullet modes,
 * asset-bundle download results, cover groups, and the challenge system. The challenge part is
 * driven by attributes. Each Challenge member names its ChallengeType, whether it can be a daily,
 * a required quantity, a reward AugType and a Description template. Each ChallengeType adds a unit
 * postfix, a header and a ClearSession flag. Several enums end in a COUNT member whose value
 * equals the number of members before it, and several begin with a none- or unset-style member
 * that is their zero default.
 */
using System.ComponentModel;
using UnityEngine;

/// <summary>
/// unset is value 0, so a field of this type that was never assigned reads as unset rather than as
/// any real button state.
/// </summary>
public enum AugButtonState { unset, available, active, empty, countingDown, hide }

/// <summary>
/// Members take implicit values from their position, none 0 through upgrade 12, so inserting or
/// reordering shifts every later value; the Challenge rewards below name members rather than
/// numbers.
/// </summary>
public enum AugType
{
	none,
	gold,
	silver,
	crate_small,
	crate_med,
	crate_large,
	eagle,
	rampage,
	superscope,
	gojuice,
	refill,
	key,
	upgrade,
	/// <summary>
	/// COUNT is 13, the number of members before it including none, so it works as an array length
	/// or exclusive loop bound over every AugType.
	/// </summary>
	COUNT
}

/// <summary>
/// inventory is value 0 and therefore the default; there is no separate unset member.
/// </summary>
public enum BlobType { inventory, challengeBlob, rewards }

public enum BreathState { idle, active, cooldown }

/// <summary>
/// nuffink is value 0, so an unassigned action reads as nuffink.
/// </summary>
public enum BroadcastAction
{
	nuffink,
	LEVELPASSED,
	LEVELFAILED,
	LEVELPAUSED,
	LEVELUNPAUSED,
	ALERT,
	HEARDSOUND,
	OutlineActive,
	SpotterActive,
	SpookyActive,
	enteringCinematicMode
}

public enum BroadcastSource { spontaneous, rebroadcast }

/// <summary>
/// uninitialised is the zero default; nothing in the enum itself forces a bullet through these
/// states in the order listed.
/// </summary>
public enum BulletState { uninitialised, movingCamera, leavingGun, shooting, enteringBody, crumpled, gone }

/// <summary>
/// INACTIVE is 0, PENDING 1 and SUCCESS 2, and the six FAILED_ members fill 3 to 8 in a row; any
/// range test over the failures stays correct only while new failure codes go at the end.
/// </summary>
public enum BundleState
{
	INACTIVE,
	PENDING,
	SUCCESS,
	FAILED_NO_CONNECTION,
	FAILED_MOBILE_CONNECTION,
	FAILED_STORAGE_ERROR,
	FAILED_INVALID_REQUEST,
	FAILED_DOWNLOAD_ERROR,
	FAILED_UNKNOWN_ERROR
}

/// <summary>
/// The numbering differs from BundleState: PENDING is 0 here but 1 there, and there is no INACTIVE,
/// so casting the integer from one enum to the other gives the wrong state.
/// </summary>
public enum BundleVersionState { PENDING, FAILED, SUCCESSFUL }

/// <summary>
/// trap is value 0, so an unassigned ButtonType reads as trap rather than as a neutral value.
/// </summary>
public enum ButtonType
{
	trap,
	back,
	mainMenu_debug,
	mainmenu_options,
	mainmenu_leaderboards,
	dragarea_test,
	fire,
	zoom_max,
	zoom_min,
	switchWeapon,
	levelPassedContinue,
	levelPassedRetry,
	intro_enterLevel,
	/// <summary>
	/// Popup(true) is set on exactly six members: the three cached_ buttons here and the three
	/// cachedPause buttons below.
	/// </summary>
	[Popup(true)] cached_ok,
	[Popup(true)] cached_cancel,
	[Popup(true)] cached_close,
	dlc_error_return,
	ingame_escape_unknown_trigger,
	energyButton,
	xpButton,
	pause,
	unpause,
	[Popup(true)] cachedPauseOK,
	[Popup(true)] cachedPauseYes,
	[Popup(true)] cachedPauseNo,
	pauseContinue,
	pauseExit,
	reallyExitYes,
	reallyExitNo,
	pauseStoreYes,
	pauseStoreNo,
	/// <summary>
	/// dbg_level0 to dbg_level3 take the values 31 to 34 and stay adjacent only while nothing is
	/// inserted among them or earlier.
	/// </summary>
	dbg_level0,
	dbg_level1,
	dbg_level2,
	dbg_level3,
	dbg_disable_debug,
	dbg_next,
	dbg_prev,
	debugYes,
	debugNo,
	worldNext,
	worldPrevious,
	mainMenu_play,
	mainMenu_back,
	mainMenu_shop,
	mainmenu_inventory,
	mainmenu_dailyrewards,
	mainmenu_challenge,
	loginbutton,
	purchaseTypeSelection,
	/// <summary>
	/// Appending new buttons after the last member keeps every existing value unchanged, but
	/// inserting one anywhere above shifts all later values.
	/// </summary>
	showLeaderboards_mainMenu,
	exitGame,
	rateGame,
	moreGames,
	showLeaderboards_inPopup
}

/// <summary>
/// UNSET is value 0, which keeps an unassigned camera mode apart from every real mode.
/// </summary>
public enum CamMode { UNSET, RANDOM, INTRO, INGAME, BULLET, WON, LOST, RETURNINGTOMENUFROMINGAME }

/// <summary>
/// Each member's attributes define one challenge. Its Description holds a {0} composite-format
/// placeholder for a number. Members of one type form a ladder of rising QuantityReq; for example,
/// kill_guys runs 5, 10, 25, 50, 100 and 200.
/// </summary>
public enum Challenge
{
	[ChallengeType(ChallengeType.kill_guys), CanBeDaily(false), QuantityReq(5), AugType(AugType.rampage), Description("Kill {0} targets")]
	kill_guys_1,
	[ChallengeType(ChallengeType.kill_guys), CanBeDaily(false), QuantityReq(10), AugType(AugType.eagle), Description("Kill {0} targets")]
	kill_guys_2,
	[ChallengeType(ChallengeType.kill_guys), CanBeDaily(false), QuantityReq(25), AugType(AugType.refill), Description("Kill {0} targets")]
	kill_guys_3,
	[ChallengeType(ChallengeType.kill_guys), CanBeDaily(false), QuantityReq(50), AugType(AugType.gojuice), Description("Kill {0} targets")]
	kill_guys_4,
	[ChallengeType(ChallengeType.kill_guys), CanBeDaily(false), QuantityReq(100), AugType(AugType.key), Description("Kill {0} targets")]
	kill_guys_5,
	[ChallengeType(ChallengeType.kill_guys), CanBeDaily(false), QuantityReq(200), AugType(AugType.crate_small), Description("Kill {0} targets")]
	kill_guys_6,

	/// <summary>
	/// CanBeDaily is true only for the one-game types and for killshot_metres; every
	/// cumulative-total type has it false.
	/// </summary>
	[ChallengeType(ChallengeType.kill_guys_in_mission), CanBeDaily(true), QuantityReq(4), AugType(AugType.rampage), Description("Kill {0} targets in one game")]
	kill_guys_session_1,
	[ChallengeType(ChallengeType.kill_guys_in_mission), CanBeDaily(true), QuantityReq(5), AugType(AugType.refill), Description("Kill {0} targets in one game")]
	kill_guys_session_2,
	[ChallengeType(ChallengeType.kill_guys_in_mission), CanBeDaily(true), QuantityReq(7), AugType(AugType.crate_large), Description("Kill {0} targets in one game")]
	kill_guys_session_3,

	[ChallengeType(ChallengeType.kill_explosion), CanBeDaily(false), QuantityReq(5), AugType(AugType.gojuice), Description("Kill {0} targets with explosions")]
	kill_explosion_1,
	[ChallengeType(ChallengeType.kill_explosion), CanBeDaily(false), QuantityReq(10), AugType(AugType.refill), Description("Kill {0} targets with explosions")]
	kill_explosion_2,
	[ChallengeType(ChallengeType.kill_explosion), CanBeDaily(false), QuantityReq(20), AugType(AugType.crate_small), Description("Kill {0} targets with explosions")]
	kill_explosion_3,
	[ChallengeType(ChallengeType.kill_explosion), CanBeDaily(false), QuantityReq(50), AugType(AugType.crate_med), Description("Kill {0} targets with explosions")]
	kill_explosion_4,

	[ChallengeType(ChallengeType.kill_explosion_session), CanBeDaily(true), QuantityReq(2), AugType(AugType.crate_small), Description("Kill {0} targets with explosions in one game")]
	kill_explosion_session_1,
	[ChallengeType(ChallengeType.kill_explosion_session), CanBeDaily(true), QuantityReq(5), AugType(AugType.rampage), Description("Kill {0} targets with explosions in one game")]
	kill_explosion_session_2,

	/// <summary>
	/// Where QuantityReq is 1 the Description uses the singular, as here and in chest_unlocks_1 and
	/// upgrade_weapons_1, so changing that quantity means rewording the text as well.
	/// </summary>
	[ChallengeType(ChallengeType.kill_headshot), CanBeDaily(false), QuantityReq(1), AugType(AugType.eagle), Description("Kill {0} target with a headshot")]
	kill_headshot_1,
	[ChallengeType(ChallengeType.kill_headshot), CanBeDaily(false), QuantityReq(5), AugType(AugType.key), Description("Kill {0} targets with headshots")]
	kill_headshot_2,
	[ChallengeType(ChallengeType.kill_headshot), CanBeDaily(false), QuantityReq(10), AugType(AugType.rampage), Description("Kill {0} targets with headshots")]
	kill_headshot_3,
	[ChallengeType(ChallengeType.kill_headshot), CanBeDaily(false), QuantityReq(50), AugType(AugType.refill), Description("Kill {0} targets with headshots")]
	kill_headshot_4,
	[ChallengeType(ChallengeType.kill_headshot), CanBeDaily(false), QuantityReq(100), AugType(AugType.crate_small), Description("Kill {0} targets with headshots")]
	kill_headshot_5,
	[ChallengeType(ChallengeType.kill_headshot), CanBeDaily(false), QuantityReq(150), AugType(AugType.crate_large), Description("Kill {0} targets with headshots")]
	kill_headshot_6,

	[ChallengeType(ChallengeType.kill_headshot_session), CanBeDaily(true), QuantityReq(3), AugType(AugType.gojuice), Description("Kill {0} targets with headshots in one game")]
	kill_headshot_session_1,
	[ChallengeType(ChallengeType.kill_headshot_session), CanBeDaily(true), QuantityReq(5), AugType(AugType.eagle), Description("Kill {0} targets with headshots in one game")]
	kill_headshot_session_2,

	[ChallengeType(ChallengeType.kill_silently), CanBeDaily(false), QuantityReq(2), AugType(AugType.rampage), Description("Kill {0} targets silently")]
	kill_silently_1,
	[ChallengeType(ChallengeType.kill_silently), CanBeDaily(false), QuantityReq(4), AugType(AugType.refill), Description("Kill {0} targets silently")]
	kill_silently_2,
	[ChallengeType(ChallengeType.kill_silently), CanBeDaily(false), QuantityReq(8), AugType(AugType.eagle), Description("Kill {0} targets silently")]
	kill_silently_3,
	[ChallengeType(ChallengeType.kill_silently), CanBeDaily(false), QuantityReq(16), AugType(AugType.key), Description("Kill {0} targets silently")]
	kill_silently_4,
	[ChallengeType(ChallengeType.kill_silently), CanBeDaily(false), QuantityReq(32), AugType(AugType.gojuice), Description("Kill {0} targets silently")]
	kill_silently_5,
	[ChallengeType(ChallengeType.kill_silently), CanBeDaily(false), QuantityReq(64), AugType(AugType.crate_large), Description("Kill {0} targets silently")]
	kill_silently_6,

	[ChallengeType(ChallengeType.kill_silently_session), CanBeDaily(true), QuantityReq(2), AugType(AugType.key), Description("Kill {0} targets silently in one game")]
	kill_silently_session_1,
	[ChallengeType(ChallengeType.kill_silently_session), CanBeDaily(true), QuantityReq(4), AugType(AugType.rampage), Description("Kill {0} targets silently in one game")]
	kill_silently_session_2,
	[ChallengeType(ChallengeType.kill_silently_session), CanBeDaily(true), QuantityReq(5), AugType(AugType.gojuice), Description("Kill {0} targets silently in one game")]
	kill_silently_session_3,

	[ChallengeType(ChallengeType.kill_runners), CanBeDaily(false), QuantityReq(15), AugType(AugType.refill), Description("Kill {0} runners")]
	kill_runners_1,
	[ChallengeType(ChallengeType.kill_runners), CanBeDaily(false), QuantityReq(25), AugType(AugType.gojuice), Description("Kill {0} runners")]
	kill_runners_2,
	[ChallengeType(ChallengeType.kill_runners), CanBeDaily(false), QuantityReq(30), AugType(AugType.key), Description("Kill {0} runners")]
	kill_runners_3,

	[ChallengeType(ChallengeType.kill_runners_session), CanBeDaily(true), QuantityReq(3), AugType(AugType.gojuice), Description("Kill {0} runners in one game")]
	kill_runners_session_1,
	[ChallengeType(ChallengeType.kill_runners_session), CanBeDaily(true), QuantityReq(5), AugType(AugType.rampage), Description("Kill {0} runners in one game")]
	kill_runners_session_2,

	/// <summary>
	/// For killshot_metres the quantity is a distance, which matches the "m" postfix on its type.
	/// These challenges can be daily even though their type sets ClearSession(false).
	/// </summary>
	[ChallengeType(ChallengeType.killshot_metres), CanBeDaily(true), QuantityReq(100), AugType(AugType.rampage), Description("Make a killshot over {0} metres")]
	killshot_metres_1,
	[ChallengeType(ChallengeType.killshot_metres), CanBeDaily(true), QuantityReq(120), AugType(AugType.gojuice), Description("Make a killshot over {0} metres")]
	killshot_metres_2,
	[ChallengeType(ChallengeType.killshot_metres), CanBeDaily(true), QuantityReq(140), AugType(AugType.key), Description("Make a killshot over {0} metres")]
	killshot_metres_3,
	[ChallengeType(ChallengeType.killshot_metres), CanBeDaily(true), QuantityReq(150), AugType(AugType.crate_large), Description("Make a killshot over {0} metres")]
	killshot_metres_4,

	[ChallengeType(ChallengeType.chest_unlocks), CanBeDaily(false), QuantityReq(1), AugType(AugType.eagle), Description("Unlock {0} boost crate")]
	chest_unlocks_1,
	[ChallengeType(ChallengeType.chest_unlocks), CanBeDaily(false), QuantityReq(2), AugType(AugType.crate_small), Description("Unlock {0} boost crates")]
	chest_unlocks_2,
	[ChallengeType(ChallengeType.chest_unlocks), CanBeDaily(false), QuantityReq(3), AugType(AugType.crate_med), Description("Unlock {0} boost crates")]
	chest_unlocks_3,
	[ChallengeType(ChallengeType.chest_unlocks), CanBeDaily(false), QuantityReq(5), AugType(AugType.crate_large), Description("Unlock {0} boost crates")]
	chest_unlocks_4,
	/// <summary>
	/// chest_unlocks_4 and chest_unlocks_5 give the same reward, crate_large, for 5 and 8 crates.
	/// </summary>
	[ChallengeType(ChallengeType.chest_unlocks), CanBeDaily(false), QuantityReq(8), AugType(AugType.crate_large), Description("Unlock {0} boost crates")]
	chest_unlocks_5,

	/// <summary>
	/// Across all challenges the rewards are drawn only from rampage, eagle, refill, gojuice, key
	/// and the three crate sizes; gold, silver, superscope and upgrade are never given.
	/// </summary>
	[ChallengeType(ChallengeType.upgrade_weapons), CanBeDaily(false), QuantityReq(1), AugType(AugType.key), Description("Apply {0} weapon upgrade")]
	upgrade_weapons_1,
	[ChallengeType(ChallengeType.upgrade_weapons), CanBeDaily(false), QuantityReq(2), AugType(AugType.crate_small), Description("Apply {0} weapon upgrades")]
	upgrade_weapons_2,
	[ChallengeType(ChallengeType.upgrade_weapons), CanBeDaily(false), QuantityReq(5), AugType(AugType.crate_large), Description("Apply {0} weapon upgrades")]
	upgrade_weapons_3,

	/// <summary>
	/// COUNT is 49, the number of challenges above. It has only ChallengeType(COUNT) and a
	/// Description, with no CanBeDaily, QuantityReq or AugType.
	/// </summary>
	[ChallengeType(ChallengeType.COUNT), Description("Count...")]
	COUNT
}

/// <summary>
/// Values run incomplete 0, complete_unclaimed 1, claimed 2.
/// </summary>
public enum ChallengeState
{
	[Description("")] incomplete,
	[Description("Claim Me!")] complete_unclaimed,
	[Description("Claimed!")] claimed
}

/// <summary>
/// Most types come in pairs: a cumulative total with ClearSession(false) followed by its one-game
/// variant with ClearSession(true). killshot_metres, chest_unlocks and upgrade_weapons have no
/// one-game twin. kill_runners comes before kill_silently here, the reverse of the Challenge list,
/// so the two orders can't be matched by position.
/// </summary>
public enum ChallengeType
{
	[PostFix(" kills"), Header("Kills - Total"), ClearSession(false)]
	kill_guys,
	[PostFix(" kills"), Header("Kills - 1 game"), ClearSession(true)]
	kill_guys_in_mission,
	[PostFix(" kills"), Header("Explosive Kills - Total"), ClearSession(false)]
	kill_explosion,
	[PostFix(" kills"), Header("Explosive Kills - 1 game"), ClearSession(true)]
	kill_explosion_session,
	[PostFix(" kills"), Header("Headshots - Total"), ClearSession(false)]
	kill_headshot,
	[PostFix(" kills"), Header("Headshots - 1 game"), ClearSession(true)]
	kill_headshot_session,
	[PostFix(" kills"), Header("Kill Runners - Total"), ClearSession(false)]
	kill_runners,
	[PostFix(" kills"), Header("Kill Runners - 1 game"), ClearSession(true)]
	kill_runners_session,
	[PostFix(" kills"), Header("Silent Kills - Total"), ClearSession(false)]
	kill_silently,
	[PostFix(" kills"), Header("Silent Kills - 1 game"), ClearSession(true)]
	kill_silently_session,
	/// <summary>
	/// This PostFix has no leading space, unlike every other PostFix in the enum.
	/// </summary>
	[PostFix("m"), Header("Long Range"), ClearSession(false)]
	killshot_metres,
	[PostFix(" crates"), Header("Boost Crates"), ClearSession(false)]
	chest_unlocks,
	[PostFix(" upgrades"), Header("Upgrades"), ClearSession(false)]
	upgrade_weapons,
	/// <summary>
	/// COUNT is 13 and, unlike every member before it, carries no attributes.
	/// </summary>
	COUNT
}

/// <summary>
/// COUNT is 3, the number of chests before it.
/// </summary>
public enum Chest { chest_one, chest_two, chest_three, COUNT }

public enum ClaimButtonType { none, gotoInventory, chestClicked }

/// <summary>
/// ANY is value 0 and so the default. ANY and COUNT, which is 12, bracket the eleven concrete
/// groups from blue through vstripes.
/// </summary>
public enum CoverGroup
{
	ANY,
	blue,
	red,
	green,
	orange,
	purple,
	yellow,
	darkish,
	lightish,
	polkadot,
	hstripes,
	vstripes,
	COUNT
}
