/// <summary>
/// Level kinds with fixed values; reserved2 to reserved10 hold 8 to 16, so count is 17.
/// </summary>
public enum LevelType
{
	unknown = 0,
	demo = 1, 
	main = 2,
	sniper = 3,
	rifle = 4,
	boss = 5,
	special = 6,
	tutorial = 7,

	reserved2 = 8,
	reserved3 = 9,
	reserved4 = 10,
	reserved5 = 11,
	reserved6 = 12,
	reserved7 = 13,
	reserved8 = 14,
	reserved9 = 15,
	reserved10 = 16,

	count,
}
