/*
 * Reads attributes on the members of the UpgradeType enum by reflection and caches the results in
 * static lists indexed by each enum value's integer. The string cache is filled first, because the
 * stat lookups find each enum field by its cached name. Each stat list is filled independently on
 * its own first use, with one entry for every value from 0 up to and including COUNT. The
 * description and fully-upgraded messages are not cached and reflect on every call.
 */
using System;
using System.Collections.Generic;
using System.Reflection;

	public static class UpgradeTypeExtensions
	{
  public static List<string> cachedTypeStrings = new List<string>();
  public static List<WeaponStat> cachedPrimaryStats = new List<WeaponStat>();
  public static List<WeaponStat> cachedSecondaryStats = new List<WeaponStat>();

  public static string ToCachedString(this UpgradeType inType)
  {
    // Filled once, on the first call, so index i holds the name of (UpgradeType)i. The stat
    // lookups pass these names to GetField, so every value from 0 to COUNT needs a named member.
    if (cachedTypeStrings.Count == 0)
    {
      
      for(int i = 0; i<= (int)UpgradeType.COUNT; i++)
      {
        cachedTypeStrings.Add(((UpgradeType)i).ToString());
      }
    }
    return cachedTypeStrings[(int)inType];
  }

    public static bool AffectsStat(this UpgradeType inType, WeaponStat inStat)
    {
      // An upgrade type with no UpgradeStatsAttribute reports NOTHING for both stats, so it
      // matches when inStat is NOTHING.
      return inType.GetPrimaryStat() == inStat || inType.GetSecondaryStat() == inStat;
    }

    public static WeaponStat GetPrimaryStat(this UpgradeType inType)
    {
      if (cachedPrimaryStats.Count == 0)
      {
        for(int i = 0; i<= (int)UpgradeType.COUNT; i++)
        {
          object[] attributes = ((UpgradeType)i).GetType().GetField(((UpgradeType)i).ToCachedString()).GetCustomAttributes(typeof(UpgradeStatsAttribute), false);
          // Only the first UpgradeStatsAttribute on the field is read. A field without one is
          // cached as NOTHING, so list indices stay aligned with the enum values.
          UpgradeStatsAttribute IAttrib = attributes.Length > 0 ? attributes[0] as UpgradeStatsAttribute : null;
          if (IAttrib != null)
          {
            cachedPrimaryStats.Add(IAttrib.primaryStat);
          }else{
            cachedPrimaryStats.Add(WeaponStat.NOTHING);
          }
        }
      }
      return cachedPrimaryStats[((int)inType)];
    }
    public static WeaponStat GetSecondaryStat(this UpgradeType inType)
    {
      if (cachedSecondaryStats.Count == 0)
      {
        for(int i = 0; i<= (int)UpgradeType.COUNT; i++)
        {
          object[] attributes = ((UpgradeType)i).GetType().GetField(((UpgradeType)i).ToCachedString()).GetCustomAttributes(typeof(UpgradeStatsAttribute), false);
          UpgradeStatsAttribute IAttrib = attributes.Length > 0 ? attributes[0] as UpgradeStatsAttribute : null;
          if (IAttrib != null)
          {
            
            cachedSecondaryStats.Add(IAttrib.secondaryStat);
          }else{
            cachedSecondaryStats.Add(WeaponStat.NOTHING);
          }
        }
      }

      return cachedSecondaryStats[((int)inType)];
    }

    public static string GetDescription(this UpgradeType inType)
    {
      object[] attributes = inType.GetType().GetField(inType.ToCachedString()).GetCustomAttributes(typeof(MutableDescriptionAttribute), false);
      foreach (var attb in attributes)
      {

        MutableDescriptionAttribute DAttrib = attb as MutableDescriptionAttribute;
        if (DAttrib != null)
        {

          return DAttrib.DescriptionValue;
        }
      }

      return "Stat Type Error";
    }

    public static string GetFullyUpgradedMessage(this UpgradeType inType)
    {
      object[] attributes = inType.GetType().GetField(inType.ToCachedString()).GetCustomAttributes(typeof(StatCompleteAttribute), false);
      foreach (var attb in attributes)
      {

        StatCompleteAttribute DAttrib = attb as StatCompleteAttribute;
        if (DAttrib != null)
        {

          return DAttrib.DescriptionValue;
        }
      }

      return "Fully upgraded description error!";
    }
	}
