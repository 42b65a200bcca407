/// <summary>
/// Weapons NPCs may hold; none is 0 and COUNT is 3.
/// </summary>
public enum NPCWeaponTypes
{
	none = 0,
	weap_Ak47,
	weap_MP5,
	COUNT
};
