/*
 * Marks a DefaultItems entry as a shop product: its string id (the payload recorded on purchase),
 * the name shown to the player, the low and regular SKUS products it is sold through, whether it is
 * used up on purchase, its Icon, and the AugType kinds and amounts it grants.
 */
using System;

/// <summary>
/// Shop data for one DefaultItems member, read by DefaultItemsExtensions.GetShopItemAttribute.
/// augTypes and augQuantities line up by position.
/// </summary>
[AttributeUsage(AttributeTargets.Field)]
public class ShopItemAttr : Attribute
{
    /// <summary>The item's string id; recorded in the payload cache once a non-consumable is bought.</summary>
    public string payload;
    /// <summary>The name shown in the shop.</summary>
    public string displayName;
    /// <summary>The discounted product the item is sold through.</summary>
    public SKUS lowSku;
    /// <summary>The regular-price product, shown struck through next to the low one.</summary>
    public SKUS regularSku;
    /// <summary>True when buying only grants the items; false when the purchase is owned for good.</summary>
    public bool consumable;
    /// <summary>The icon shown for the item.</summary>
    public Icon icon;
    /// <summary>The kinds of item granted.</summary>
    public AugType[] augTypes;
    /// <summary>The amount granted of the kind at the same position in augTypes.</summary>
    public int[] augQuantities;

    /// <summary>
    /// Stores every value as given.
    /// </summary>
    public ShopItemAttr(string payload, string displayName, SKUS lowSku, SKUS regularSku, bool consumable, Icon icon, AugType[] augTypes, int[] augQuantities)
    {
        this.payload = payload;
        this.displayName = displayName;
        this.lowSku = lowSku;
        this.regularSku = regularSku;
        this.consumable = consumable;
        this.icon = icon;
        this.augTypes = augTypes;
        this.augQuantities = augQuantities;
    }
}
