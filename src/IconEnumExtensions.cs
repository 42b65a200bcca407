/*
 * Reads an Icon value's sprite name from the HeaderAttribute on its enum field, or returns empty
 * when there is none.
 */
using UnityEngine;

public static class IconEnumExtensions
{
	public static string spriteName (this Icon val)
	{
		HeaderAttribute[] attributes = (HeaderAttribute[])val.GetType().GetField(val.ToString()).GetCustomAttributes(typeof(HeaderAttribute), false);
		return attributes.Length > 0 ? attributes[0].header : string.Empty;
	}
}
