using System;

public static class WeaponTypeExtensions
{
  public static Icon GetMyIcon(this WeaponType inType)
  {
    object[] attributes = inType.GetType().GetField(inType.ToString()).GetCustomAttributes(typeof(WeaponIconAttribute), false);
    foreach (var attb in attributes)
    {
      WeaponIconAttribute IAttrib = attb as WeaponIconAttribute;
      if (IAttrib != null)
      {
        return IAttrib.myIcon;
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
    foreach (var attb in attributes)
    {

      MutableDescriptionAttribute DAttrib = attb as MutableDescriptionAttribute;
      if (DAttrib != null)
      {

        return DAttrib.DescriptionValue;
      }
    }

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
