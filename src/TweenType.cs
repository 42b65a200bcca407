/*
 * Named tween presets for inventory, chest, and pop in or out.
 */
using UnityEngine;

public enum TweenType
{ 
	None,
	Inventory, 
	Chest,
	PopIn,
	PopOut
};
