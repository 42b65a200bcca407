/// <summary>
/// Which stat values to read: actual, preview or maxed, 0 to 2.
/// </summary>
public enum StatType
{
	ACTUAL = 0,
	PREVIEW = 1,
	MAXED = 2
};
