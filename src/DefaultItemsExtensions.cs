/*
 * Reads the ShopItemAttr off a DefaultItems member by reflection. NOTHING, the dud entries and
 * COUNT carry none and give null.
 */
using System.Reflection;

/// <summary>
/// Extension methods on DefaultItems.
/// </summary>
public static class DefaultItemsExtensions
{
    /// <summary>
    /// Returns the member's ShopItemAttr, or null when it has none.
    /// </summary>
    public static ShopItemAttr GetShopItemAttribute(this DefaultItems inItem)
    {
        FieldInfo field = typeof(DefaultItems).GetField(inItem.ToString());
        if (field == null)
        {
            return null;
        }
        object[] attributes = field.GetCustomAttributes(typeof(ShopItemAttr), false);
        return attributes.Length > 0 ? (ShopItemAttr)attributes[0] : null;
    }
}
