// SoundID lives in it's own file. Reference Notepad++ for how to get soundIDs and such - copypaste is your friend. Smash all the psychontrollers if you accidentally add non alphanumeric values.
public enum SoundID
{
    /// <summary>
    /// NONE is 0, the value an unset SoundID field holds.
    /// </summary>
    NONE = 0,

    // add in new sound effects here
    bullet_npc_quiet = 1,
    npc_die = 2,
    player_fire_default = 3,
    headshot = 4,

    // slow mo sounds
    slowmoShot = 5,
    slowmoWind = 6,
    slowmoHit = 7,
    slowmoCrumple = 8,
    buttonPressed = 9,

    // weapon specific sounds
    player_fire_rifle = 10,

    sniper_single = 11,
    sniper_empty = 12,
    sniper_reload = 13,
    sniper_equip = 14,
    sniper_unequip = 15,
    sniper_zoom = 16,
    sniper_unzoom = 17,

    assrifle_single = 18,
    assrifle_empty = 19,
    assrifle_reload = 20,
    assrifle_equip = 21,
    assrifle_unequip = 22,
    assrifle_zoom = 23,
    assrifle_unzoom = 24,

    window_close = 25,
    window_open = 26,
    item_pickup = 27,
    swoosh = 28,
    paused = 29,
    cashbing = 30,

    asplode = 31,
    hiss = 32,
    fancy = 33,
    sniper_silenced = 34,
    assrifle_silenced = 35,
	
	fancy2 = 36,
	click = 37,

	music_main = 38,
	music_intro = 39,
	music_timer = 40,
	music_bullettime = 41,
	music_sunnyday = 42,

	/// <summary>
	/// slowmoshot_2 takes 43, though it sits apart from the other slow-motion sounds.
	/// </summary>
	slowmoshot_2 = 43,

    /// <summary>
    /// COUNT has no written value, so it becomes 44, one past slowmoshot_2.
    /// </summary>
    COUNT,
};
