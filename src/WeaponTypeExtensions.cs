/*
 * Reads attributes placed on WeaponType enum members by reflection: the icon comes from
 * WeaponIconAttribute and the text from MutableDescriptionAttribute. Icon.ERROR, or "UNK_" plus
 * the member name, serve as fallbacks. Nothing is cached, so each call reflects again.
 */
using System;

public static class WeaponTypeExtensions
{
  public static Icon GetMyIcon(this WeaponType inType)
  {
    object[] attributes = inType.GetType().GetField(inType.ToString()).GetCustomAttributes(typeof(WeaponIconAttribute), false);
    foreach (var attribute in attributes)
    {
      WeaponIconAttribute iconAttribute = attribute as WeaponIconAttribute;
      if (iconAttribute != null)
      {
        // The first matching attribute on the field wins.
        return iconAttribute.myIcon;
      }
    }

    return Icon.ERROR;
  }

  public static string GetDescription(this WeaponType inType)
  {
    if (inType.GetType().GetField(inType.ToString()).GetCustomAttributes(typeof(MutableDescriptionAttribute), false) == null)
    {
      return "UNK_" + inType.ToString();
    }

    object[] attributes = inType.GetType().GetField(inType.ToString()).GetCustomAttributes(typeof(MutableDescriptionAttribute), false);
    foreach (var attribute in attributes)
    {

      MutableDescriptionAttribute descriptionAttribute = attribute as MutableDescriptionAttribute;
      if (descriptionAttribute != null)
      {

        return descriptionAttribute.DescriptionValue;
      }
    }

    // Reached when the member carries no MutableDescriptionAttribute; for example, a member named
    // sniper gives UNK_sniper.
    return "UNK_" + inType.ToString();
  }
}

public class WeaponIconAttribute : Attribute
{
  public WeaponIconAttribute(Icon inIcon)
  {
    myIcon = inIcon;
  }

  public Icon myIcon { get; set; }
}
