/*
 * Weapon-handling states for the player's gun, from init through aiming, firing, reloading and
 * zooming to gameOver.
 */
using UnityEngine;

public enum ShootyState
{
	init,
	aimingAtThings,
	firing,
	reloading, // animating just after clicking reload but before it fully starts
	breachOrBolt,
	inSequence, // this occurs when we are flying to an item or similar...
	zoomingIn, 
	zoomingOut,
	hidingWeapon, 
	showingWeapon,
	gameOver	// game'sa over
};
