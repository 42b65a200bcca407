/*
 * Holds minimum damage, range and speed thresholds for a Weapon. isSatisfied requires every stat,
 * as returned by Weapon.ValueForStat for the given StatType, to reach its minimum. The two-weapon
 * overload passes if either weapon meets all three minimums on its own.
 */
using UnityEngine;


[System.Serializable]
public class MinStats {

	public float minDamage;
	public float minRange;
	public float minSpeed;

	public WeaponType preferredWeaponType;

	/// <summary>
	/// Any other WeaponStat gives a threshold of 0.
	/// </summary>
	public float ValueForStat(WeaponStat inStat)
	{
		if (inStat == WeaponStat.damage)
		{
			return minDamage;
		}
		else if (inStat == WeaponStat.range)
		{
			return minRange;
		}
		else if (inStat == WeaponStat.speed)
		{
			return minSpeed;
		}
		return 0;
	}

	public bool isSatisfied( Weapon inWeapon,  Weapon inWeapon2, StatType inType)
	{
		return isSatisfied(inWeapon, inType) || isSatisfied(inWeapon2, inType);
	}

	public bool isSatisfied(Weapon inWeapon, StatType inType)
	{
		if (!isStatSatisfied(inWeapon, WeaponStat.damage, inType))
		{
			return false;
		}
		if (!isStatSatisfied(inWeapon, WeaponStat.range, inType))
		{
			return false;
		}
		if (!isStatSatisfied(inWeapon, WeaponStat.speed, inType))
		{
			return false;
		}
		return true;
	}

	/// <summary>
	/// Equal values pass, so a damage of 10 meets a minDamage of 10.
	/// </summary>
	public bool isStatSatisfied(Weapon inWeapon, WeaponStat inStat, StatType inType)
	{
		if (inWeapon.ValueForStat(inStat, inType) < ValueForStat(inStat))
		{
			return false;
		}
		return true;
	}


}
