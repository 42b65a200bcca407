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
		PopupAttribute[] array = inVal.GetType().GetField(inVal.ToString()).GetCustomAttributes(typeof(PopupAttribute), false) as PopupAttribute[];
		return array.Length != 0 && array[0].allowOnPopupWindow;
	}
}
