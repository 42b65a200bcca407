/// <summary>
/// Enumerates the in-app purchase products, every value assigned implicitly from NOTHING at 0, so
/// the trailing number comments stay true only while nothing is inserted or reordered above them.
/// Boosters, cash packs and item tiers each get six low members followed by six regular ones,
/// filling 1 to 36; double energy takes 37 and 38. The fifteen silencer products, 39 to 53, exist
/// only as low members, and the shop entries pair each with an item_tier regular product. Infinite
/// energy takes 54 and 55, leaving COUNT at 56.
/// </summary>
public enum SKUS
{
    // special
    NOTHING = 0,
    
    // actual IAP

    // low priority iap's

    // predominately silly boosters
    booster_pack_1_low, // 1
    booster_pack_2_low, // 2
    booster_pack_3_low, // 3
    booster_pack_4_low, // 4
    booster_pack_5_low, // 5
    booster_pack_6_low, // 6

	// regular priority iaps
    booster_pack_1_regular, // 7
    booster_pack_2_regular, // 8
    booster_pack_3_regular, // 9
    booster_pack_4_regular, // 10
    booster_pack_5_regular, // 11
    booster_pack_6_regular, // 12

    // low priority iap's

    // predominately gold purchases, so gold augs
    cash_pack_1_low, // 13
    cash_pack_2_low, // 14 *reccomended!
    cash_pack_3_low, // 15
    cash_pack_4_low, // 16
    cash_pack_5_low, // 17
    cash_pack_6_low, // 18

	// regular priority iaps
    cash_pack_1_regular, // 19
    cash_pack_2_regular, // 20
    cash_pack_3_regular, // 21
    cash_pack_4_regular, // 22
    cash_pack_5_regular, // 23
    cash_pack_6_regular, // 24

    // low priority iap's

    item_tier_1_low, // 25 *reccomended!     // tier 1 is first buyable siliencer....
    item_tier_2_low, // 26
    item_tier_3_low, // 27
    item_tier_4_low, // 28 *reccomended!
    item_tier_5_low, // 29
    item_tier_6_low, // 30

    // regular priority iaps
    item_tier_1_regular, // 31
    item_tier_2_regular, // 32
    item_tier_3_regular, // 33
    item_tier_4_regular, // 34
    item_tier_5_regular, // 35
    item_tier_6_regular, // 36

	// other onesie twosie skus
    double_energy_low,		// 37
    double_energy_regular,

	// HA SILENCER ITEMS!
	m14_silencer_1_low,		// 39
	m14_silencer_2_low,
	m14_silencer_3_low,
	ba50_silencer_1_low,		// 42
	ba50_silencer_2_low,
	ba50_silencer_3_low,
	scar_silencer_1_low,		// 45
	scar_silencer_2_low,
	scar_silencer_3_low,
	m40_silencer_1_low,		// 48
	m40_silencer_2_low,
	m40_silencer_3_low,
	hb_silencer_1_low,		// 51
	hb_silencer_2_low,
	hb_silencer_3_low,

	infinite_energy_low,
	infinite_energy_regular,

    COUNT,
};
