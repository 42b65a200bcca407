/*
 * Tutorial steps listed from level load through the drag, zoom and fire lessons, each followed by
 * a done state, to the first level's end.
 */
using UnityEngine;

public enum TutState
{
    nothing,			// basically does NOTHING!

    loadingDemoLevel,		// waiting for level to load
    
	howTodrag,				// how to whole screen drag
	doneDragging,

	/// <summary>
	/// goingBackABit sits between the drag and zoom lessons and has no done state of its own.
	/// </summary>
	goingBackABit,			// camera slides back a bit, showing the world!

	howToZoom,				// how to zoom
	doneZooming,

    howToFire,				// how to alt screen fire
	doneFiring,

	howToSwitchWeapons,		// how to switch weapon once found

	activateSpotter,		// press a button to swoosh over and show the spotter arrow!

	// FINISH THEM

	finishThem,				// show the text, then start the level!

	watchingSequence,		// we want to be watching a non-interactive sequence of the player getting all their weapons :)
	doneFirstLevel			// level won. roll end credits
};
