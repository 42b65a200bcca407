/*
 * One product of the shop catalogue, built from a DefaultItems member's ShopItemAttr: the low SKU
 * becomes lowPrice and the regular SKU highPrice. The SKUS values double as indexes into
 * IABManager's inventory list.
 */

/// <summary>
/// A shop product as ShopData, ShopScreen and IngameIAB use it.
/// </summary>
public class ShopItem
{
    /// <summary>The item's string id.</summary>
    public string payload;
    /// <summary>The name shown in the shop.</summary>
    public string displayName;
    /// <summary>The discounted product actually bought.</summary>
    public SKUS lowPrice;
    /// <summary>The regular-price product, shown struck through.</summary>
    public SKUS highPrice;
    /// <summary>True when buying only grants the items; false when the purchase is owned for good.</summary>
    public bool consumable;
    /// <summary>The icon shown for the item.</summary>
    public Icon icon;
    /// <summary>The kinds of item granted.</summary>
    public AugType[] augTypes;
    /// <summary>The amount granted of the kind at the same position in augTypes.</summary>
    public int[] augQuantities;

    /// <summary>
    /// Copies the attribute's values.
    /// </summary>
    public ShopItem(ShopItemAttr inAttr)
    {
        payload = inAttr.payload;
        displayName = inAttr.displayName;
        lowPrice = inAttr.lowSku;
        highPrice = inAttr.regularSku;
        consumable = inAttr.consumable;
        icon = inAttr.icon;
        augTypes = inAttr.augTypes;
        augQuantities = inAttr.augQuantities;
    }
}
