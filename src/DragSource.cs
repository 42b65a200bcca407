/// <summary>
/// Input sources a drag can come from, numbered 0 to 4.
/// </summary>
public enum DragSource
{
	MOUSE = 0,
	TOUCH = 1,
	GAMEPAD = 2,	// Heres hoping!
	BRAININTERFACE = 3,	// thinking crom?
	PINCH = 4
};
