/*
 * Pause-time popup kinds, plus the PopupEyeCandy side decorations a popup can show.
 */
using UnityEngine;

public enum PausePanel
{
    none,
    reallyexit,
	IngameIAB,
	generic,
	debug,
	StarRating,
};

public enum PopupEyeCandy
{
    none, side_energy, side_chest, side_icons, side_goldpile
};
