/*
 * Holds the shop catalogue: one ShopItem for every DefaultItems member that carries a ShopItemAttr.
 * A manager-object singleton like RewardManager, so Instance stays null until that object has
 * woken, which is why Weapon and WeaponUpgrade test it before use. Ownership is what
 * ShopScreen.ProcessItem recorded in SaveDataManager's payload cache, and only non-consumables
 * can be owned.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The shop catalogue and its ownership lookups.
/// </summary>
public class ShopData : MonoBehaviour
{
    /// <summary>The live catalogue; null until the manager object has woken.</summary>
    public static ShopData Instance;

    [Header("Debug (ReadOnly)")]
    public List<ShopItem> items = new List<ShopItem>();

    public void Awake()
    {
        if (Instance == null)
        {
            Instance = this;
        }
        else
        {
            gameObject.SetActive(false);
            return;
        }

        items = new List<ShopItem>();
        for (int i = 0; i < (int)DefaultItems.COUNT; i++)
        {
            ShopItemAttr attr = ((DefaultItems)i).GetShopItemAttribute();
            if (attr != null)
            {
                items.Add(new ShopItem(attr));
            }
        }
    }

    /// <summary>
    /// The catalogue item with this payload, or null when none has it.
    /// </summary>
    public ShopItem ItemForPayload(string inPayload)
    {
        foreach (ShopItem item in items)
        {
            if (item.payload == inPayload)
            {
                return item;
            }
        }
        return null;
    }

    /// <summary>
    /// True for a non-consumable catalogue item whose purchase was recorded in the payload cache.
    /// Consumables and payloads outside the catalogue (guns, for instance) are never owned here.
    /// </summary>
    public bool PayloadOwned(string inPayload)
    {
        ShopItem item = ItemForPayload(inPayload);
        return item != null && !item.consumable && SaveDataManager.Instance.CacheHasPayload(inPayload);
    }
}
