/// <summary>
/// Actions an inventory button can trigger, including debug and time-skip controls; none is 0.
/// </summary>
public enum InventoryButtonType
{
	none = 0,
	sell,
	equipChest,
	tidy,
	shop,
	toggleComplete,
	gotoInventory,
	timeForward,
	timeForward2,
	dayBack,
	goodybag,
	addRandom,
	debug,
	close,
	addStack,
	subStack,
	claim,
	claimChest
};
