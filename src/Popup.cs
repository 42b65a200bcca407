/*
 * Lets enum fields carry a PopupAttribute; AllowedOnPopupWindow reads it from a ButtonType value
 * by reflection and returns false when the attribute is absent.
 */
using System;

public class PopupAttribute : Attribute
{
	public PopupAttribute(bool inAllowOnPopupWindow)
	{
		allowOnPopupWindow = inAllowOnPopupWindow;
	}

	public bool allowOnPopupWindow { get; set; }
}

public static class ButtonTypeExtensions
{
	public static bool AllowedOnPopupWindow(this ButtonType inVal)
	{
		PopupAttribute[] attributes = inVal.GetType().GetField(inVal.ToString()).GetCustomAttributes(typeof(PopupAttribute), false) as PopupAttribute[];
		return attributes.Length != 0 && attributes[0].allowOnPopupWindow;
	}
}
