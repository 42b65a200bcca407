/*
 * Lists item stats with display text from MutableDescription; the booster stats also name their
 * booster kind through an AugType attribute.
 */
using UnityEngine;
using System;

/// <summary>
/// No values are written, so spotter is 0 and each member is one more than the last; moving a
/// member renumbers everything after it.
/// </summary>
public enum ItemStats
{
    /// <summary>
    /// The first twelve come three per booster kind: eagle, then rampage, gojuice and superscope.
    /// </summary>
    [MutableDescription("Enemy Spotter")]
    [AugType(AugType.eagle)]
    spotter,

    [MutableDescription("Longer Zoom")]
    [AugType(AugType.eagle)]
    zoomMax,

    [MutableDescription("Silent Shot")]
    [AugType(AugType.eagle)]
    silence,

    [MutableDescription("Larger Magazine")]
    [AugType(AugType.rampage)]
    chamberSize,

    [MutableDescription("Less Reloading")]
    [AugType(AugType.rampage)]
    bulletsBeforeReload,

    [MutableDescription("4x Damage")]
    [AugType(AugType.rampage)]
    damage,

    [MutableDescription("+ 10 Seconds")]
    [AugType(AugType.gojuice)]
    extraTime,

    [MutableDescription("Faster Reloads")]
    [AugType(AugType.gojuice)]
    reloadSpeed,

    [MutableDescription("Faster Shots")]
    [AugType(AugType.gojuice)]
    fireSpeed,

    [MutableDescription("More Stability")]
    [AugType(AugType.superscope)]
    stability,

    [MutableDescription("More Accuracy")]
    [AugType(AugType.superscope)]    
    accuracy,

    [MutableDescription("Longer Range")]
    [AugType(AugType.superscope)]   
    range,

    // not actually used!
    [MutableDescription("XRay Mode")]
    [AugType(AugType.none)] 
    xRay,

    // chests and shite
    [MutableDescription("ALL STATS +")]
    [AugType(AugType.rampage)]
    everything,   

    /// <summary>
    /// From here to spendItOnStuff the members carry only a description, with no AugType.
    /// </summary>
    [MutableDescription("Contains 3 items")]
    containsLoot,

    [MutableDescription("High value items")]
    valueHigh ,

    [MutableDescription("Medium value items")]
    valueMedium ,

    [MutableDescription("low value items")]
    valueLow ,

    /// <summary>
    /// The three unlock members share one label, which ends in a colon and a space.
    /// </summary>
    [MutableDescription("Unlock Time: ")]
    unlockLong ,

    [MutableDescription("Unlock Time: ")]
    unlockMedium ,

    [MutableDescription("Unlock Time: ")]
    unlockShort ,

    // inventory items
    [MutableDescription("Instant Energy Refill")]
    refill ,

    [MutableDescription("Free Weapon Upgrade")]
    upgrade ,

    [MutableDescription("Open Any Booster")]
    boosterKeys ,

    [MutableDescription("Spend it on stuff")]
    spendItOnStuff ,

    /// <summary>
    /// COUNT is 25, one past spendItOnStuff, and is the only member with a SpriteName attribute.
    /// </summary>
    [SpriteName("icon_rewards")]
    [AugType(AugType.none)]
    COUNT,
};
