/// <summary>
/// Movement gaits, fixed at walk 0, run 1 and limp 2.
/// </summary>
public enum RunMode
{
	walk = 0,	// Ahhh look at him move...
	run = 1,		// still running, but not so fast
	limp = 2		// oooh, he's hurt
};
