/*
 * Catalogues every item the shop can sell. Each member carries a ShopItemAttr giving its string
 * id, display name, a low and a regular SKUS product, a flag, an Icon, and two arrays: AugType
 * kinds and amounts. Values are written at section starts (8, 14, 15, 19, then 20 onward), with
 * dud members padding the gaps, so each entry keeps the same number. The flag is true for the
 * gold, key and booster stash entries and false for the energy upgrades and silencers.
 */
using UnityEngine;

/// <summary>
/// An implicit run must end exactly one below the next written value. dud1 is 1, so double_energy
/// is 2, infinite_energy 3, and dud3 to dud6 fill 4 to 7, meeting gold_pile at 8. Adding a member
/// inside a run pushes the rest up, and one of them then shares a number with the written member
/// after it.
/// </summary>
public enum DefaultItems
{
	// special
	NOTHING = 0, 

	// dud entries
	dud1 = 1,

	/// <summary>
	/// The energy upgrades use their own double_energy and infinite_energy SKUS pairs rather than a
	/// shared pack product.
	/// </summary>
	[ShopItemAttr( "up_double_energy", "2X Energy + Reload!", SKUS.double_energy_low, SKUS.double_energy_regular, false, Icon.energy, new AugType[]{}, new int[]{})]
	double_energy,

	[ShopItemAttr( "up_infinite_energy", "Infinite Energy + Reload!", SKUS.infinite_energy_low, SKUS.infinite_energy_regular, false, Icon.energy, new AugType[]{}, new int[]{})]
	infinite_energy,
	
	dud3,
	dud4,
	dud5,
	dud6,

	// Default items without any prefix are for main game menu Stash

	// First, gold packs
	[ShopItemAttr( "gold_1", "Pile of Gold!", SKUS.cash_pack_2_low, SKUS.cash_pack_2_regular, true, Icon.goldPile, new AugType[]{AugType.gold}, new int[]{200})]
	gold_pile	= 8,

	/// <summary>
	/// Shares the cash_pack_2 products with gold_pile; only the id, the name and the amount (600
	/// against 200) differ.
	/// </summary>
	[ShopItemAttr( "gold_2", "Better pile of Gold!", SKUS.cash_pack_2_low, SKUS.cash_pack_2_regular, true, Icon.goldPile, new AugType[]{AugType.gold}, new int[]{600})]
	gold_pile_2	= 9,

	// duds
	gold_dud_2, // 10
	gold_dud_3, // 11
	gold_dud_4, // 12
	gold_dud_5, // 13

	// Keys!
	[ShopItemAttr( "keys_20", "20 keys!", SKUS.cash_pack_2_low, SKUS.cash_pack_2_regular, true, Icon.none, new AugType[]{AugType.key}, new int[]{20})]
	keys_20	= 14,

	// Now, booster crates

	[ShopItemAttr( "stash_largecrate", "A pile of large crates.", SKUS.booster_pack_1_low, SKUS.booster_pack_1_regular, true, Icon.boosterPile, new AugType[]{AugType.crate_large}, new int[]{20})]
	stash_randomCrates = 15,

	// Now buyable bundles of each crate type

	[ShopItemAttr( "stash_crates", "5 of each!", SKUS.booster_pack_1_low, SKUS.booster_pack_1_regular, true, Icon.boosterPile, new AugType[]{AugType.eagle, AugType.gojuice, AugType.gojuice, AugType.rampage}, new int[]{5, 5, 5, 5})]
	stash_boostCrates	= 16, // all use boosters icon (boosterPile)

	/// <summary>
	/// stash_refills takes 17 and stash_upgrades takes 18 implicitly, ending right before
	/// stash_variety's written 19.
	/// </summary>
	[ShopItemAttr( "stash_refills", "Refill Stash!", SKUS.booster_pack_2_low, SKUS.booster_pack_2_regular, true, Icon.boosterPile, new AugType[]{AugType.refill}, new int[]{50})]
	stash_refills,
	
	[ShopItemAttr( "stash_upgrades", "Weapon Upgrades Stash!", SKUS.booster_pack_1_low, SKUS.booster_pack_1_regular, true, Icon.boosterPile, new AugType[]{AugType.upgrade}, new int[]{20})]
	stash_upgrades,

	/// <summary>
	/// The two arrays are kept the same length, so each amount lines up with the kind at the same
	/// position: eagle 5, gojuice 5, rampage 5, upgrade 20, key 20, gold 50.
	/// </summary>
	[ShopItemAttr( "loads_1", "Variety Pack!", SKUS.booster_pack_2_low, SKUS.booster_pack_2_regular, true, Icon.boosterPile, new AugType[]{AugType.eagle, AugType.gojuice, AugType.rampage, AugType.upgrade, AugType.key, AugType.gold}, new int[]{5, 5, 5, 20, 20, 50})]
	stash_variety = 19,

	/// <summary>
	/// The four in-game booster entries, 20 to 23, each give one AugType with an amount of 5 on the
	/// booster_pack_1 products.
	/// </summary>
	[ShopItemAttr( "eagle_eye_ingame", "Eage Eye Boosters!", SKUS.booster_pack_1_low, SKUS.booster_pack_1_regular, true, Icon.boosterPile, new AugType[]{AugType.eagle}, new int[]{5})]
	eagle_ingame = 20,

	[ShopItemAttr( "gojuice_ingame", "Go Juice Boosters!", SKUS.booster_pack_1_low, SKUS.booster_pack_1_regular, true, Icon.boosterPile, new AugType[]{AugType.gojuice}, new int[]{5})]
	gojuice_ingame = 21,

	[ShopItemAttr( "superscope_ingame", "Super Scope Boosters!", SKUS.booster_pack_1_low, SKUS.booster_pack_1_regular, true, Icon.boosterPile, new AugType[]{AugType.superscope}, new int[]{5})]
	superscope_ingame = 22,

	[ShopItemAttr( "rampage_ingame", "RAMPAGE! Boosters!", SKUS.booster_pack_1_low, SKUS.booster_pack_1_regular, true, Icon.boosterPile, new AugType[]{AugType.rampage}, new int[]{5})]
	rampage_ingame = 23,

	/// <summary>
	/// Like the energy upgrades, instant_refill passes empty arrays and the energy icon.
	/// </summary>
	[ShopItemAttr( "instant_refill", "Instant Refill!", SKUS.booster_pack_1_low, SKUS.booster_pack_1_regular, true, Icon.energy, new AugType[]{}, new int[]{})]
	instant_refill = 24,

	/// <summary>
	/// Each silencer has its own low product but shares an item_tier regular product. The M14 line
	/// starts at tier 1 and the others at tier 2, each silencer step moving up one tier.
	/// </summary>
	[ShopItemAttr( "m14_silencer_1", "M14 Silencer #1", SKUS.m14_silencer_1_low, SKUS.item_tier_1_regular, false, Icon.none, new AugType[]{}, new int[]{})]
	m14_silencer_1 = 25,	// weapon silencer

	[ShopItemAttr( "m14_silencer_2", "M14 Silencer #2", SKUS.m14_silencer_2_low, SKUS.item_tier_2_regular, false, Icon.none, new AugType[]{}, new int[]{})]
	m14_silencer_2 = 26,	// m14 silencer

	[ShopItemAttr( "m14_silencer_3", "M14 Silencer #3", SKUS.m14_silencer_3_low, SKUS.item_tier_3_regular, false, Icon.none, new AugType[]{}, new int[]{})]
	m14_silencer_3 = 27,	// m14 silencer

	[ShopItemAttr( "ba50_silencer_1", "Bushmaster Silencer #1", SKUS.ba50_silencer_1_low, SKUS.item_tier_2_regular, false, Icon.none, new AugType[]{}, new int[]{})]
	ba50_silencer_1 = 28,	// ba50 silencer

	[ShopItemAttr( "ba50_silencer_2", "Bushmaster Silencer #2", SKUS.ba50_silencer_2_low, SKUS.item_tier_3_regular, false, Icon.none, new AugType[]{}, new int[]{})]
	ba50_silencer_2 = 29,	// ba50 silencer

	[ShopItemAttr( "ba50_silencer_3", "Bushmaster Silencer #3", SKUS.ba50_silencer_3_low, SKUS.item_tier_4_regular, false, Icon.none, new AugType[]{}, new int[]{})]
	ba50_silencer_3 = 30,	// ba50 silencer

	[ShopItemAttr( "scar_silencer_1", "FN SCAR Silencer #1", SKUS.scar_silencer_1_low, SKUS.item_tier_2_regular, false, Icon.none, new AugType[]{}, new int[]{})]
	scar_silencer_1 = 31,	// scar silencer

	[ShopItemAttr( "scar_silencer_2", "FN SCAR Silencer #2", SKUS.scar_silencer_2_low, SKUS.item_tier_3_regular, false, Icon.none, new AugType[]{}, new int[]{})]
	scar_silencer_2 = 32,	// scar silencer

	[ShopItemAttr( "scar_silencer_3", "FN SCAR Silencer #3", SKUS.scar_silencer_3_low, SKUS.item_tier_4_regular, false, Icon.none, new AugType[]{}, new int[]{})]
	scar_silencer_3 = 33,	// scar silencer

	[ShopItemAttr( "m40_silencer_1", "M40 Silencer #1", SKUS.m40_silencer_1_low, SKUS.item_tier_2_regular, false, Icon.none, new AugType[]{}, new int[]{})]
	m40_silencer_1 = 34,	// m40 silencer

	[ShopItemAttr( "m40_silencer_2", "M40 Silencer #2", SKUS.m40_silencer_2_low, SKUS.item_tier_3_regular, false, Icon.none, new AugType[]{}, new int[]{})]
	m40_silencer_2 = 35,	// m40 silencer

	[ShopItemAttr( "m40_silencer_3", "M40 Silencer #3", SKUS.m40_silencer_3_low, SKUS.item_tier_4_regular, false, Icon.none, new AugType[]{}, new int[]{})]
	m40_silencer_3 = 36,	// m40 silencer

	[ShopItemAttr( "hb_silencer_1", "Honeybadger Silencer #1", SKUS.hb_silencer_1_low, SKUS.item_tier_2_regular, false, Icon.none, new AugType[]{}, new int[]{})]
	hb_silencer_1 = 37,	// honeybadger silencer1

	[ShopItemAttr( "hb_silencer_2", "Honeybadger Silencer #2", SKUS.hb_silencer_2_low, SKUS.item_tier_3_regular, false, Icon.none, new AugType[]{}, new int[]{})]
	hb_silencer_2 = 38,	// honeybadger silencer2

	[ShopItemAttr( "hb_silencer_3", "Honeybadger Silencer #3", SKUS.hb_silencer_3_low, SKUS.item_tier_4_regular, false, Icon.none, new AugType[]{}, new int[]{})]
	hb_silencer_3 = 39,	// honeybadger silencer3

	/// <summary>
	/// COUNT is 40, one past hb_silencer_3.
	/// </summary>
	COUNT
};
