/*
 * The shop panel (MenuManager.shopWindow, shown as PANEL_SHOP). It pages through the menu stash
 * products, gold_pile to stash_variety, putting autoBuyItem first when another screen queued one.
 * A purchase goes through the billing service the way IngameIAB's does: the low SKU is bought
 * with the item's payload plus a fresh id, and only a receipt carrying that same payload grants
 * the item. After a completed purchase the armoury comes back when returnToArmoryOnCompleteion
 * was set; failures and cancels only say that nothing was charged.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The shop screen, plus the static grant every purchase path (this screen, IngameIAB) uses.
/// </summary>
public class ShopScreen : MonoBehaviour
{
    /// <summary>
    /// Set by the armoury before it opens the shop; after the next completed purchase the shop
    /// returns to PANEL_WEAPON. Cleared when the shop closes.
    /// </summary>
    public static bool returnToArmoryOnCompleteion = false;

    /// <summary>
    /// The item to offer first on the next opening of the shop; NOTHING offers the stash in order.
    /// </summary>
    public static DefaultItems autoBuyItem = DefaultItems.NOTHING;

    [Header("Public Members")]
    public UILabel titleLabel;
    public UILabel priceLabel;
    public UISprite itemIcon;

    [Header("Debug (ReadOnly)")]
    public List<DefaultItems> offers = new List<DefaultItems>();
    public int currentOffer;
    public ShopItem cachedItem;
    public string cachedUniquePayload;
    public string ignorePreviousUniquePayload = string.Empty;

    /// <summary>
    /// A new unique id; appended to a payload it tells this purchase's receipt from any other.
    /// </summary>
    public static string GenerateID()
    {
        return "_" + Guid.NewGuid().ToString("N");
    }

    /// <summary>
    /// Grants a bought item: gold and silver go to Stats, every other kind into the inventory in
    /// the listed amount. A non-consumable's payload is recorded so it counts as owned from now
    /// on, and any purchase turns the ads off.
    /// </summary>
    public static void ProcessItem(ShopItem inItem)
    {
        for (int i = 0; i < inItem.augTypes.Length; i++)
        {
            AugType type = inItem.augTypes[i];
            int quantity = inItem.augQuantities[i];
            if (type == AugType.gold)
            {
                Stats.AddGold(quantity, true);
            }
            else if (type == AugType.silver)
            {
                Stats.AddSilver(quantity, true);
            }
            else
            {
                Augment item = AugManager.Instance.UniqueAugmentForType(type);
                item.actualStackSize = quantity;
                InventoryManager.Instance.AddItem(item);
            }
        }

        if (!inItem.consumable)
        {
            SaveDataManager.Instance.CacheAddPayload(inItem.payload);
        }
        SaveDataManager.Instance.canShowAds = false;
    }

    /// <summary>
    /// Billing is usable once it reports ready with more than two products (as UpgradeWidget checks).
    /// </summary>
    public bool isShopReady
    {
        get
        {
            if (IABManager.Instance == null) { return false; }
            if (IABManager.Instance.inventoryList.Count <= 2) { return false; }
            if (!IABManager.Instance.IsBillingReady()) { return false; }
            return true;
        }
    }

    public void OnEnable()
    {
        offers = new List<DefaultItems>();
        if (autoBuyItem != DefaultItems.NOTHING)
        {
            offers.Add(autoBuyItem);
        }
        for (int i = (int)DefaultItems.gold_pile; i <= (int)DefaultItems.stash_variety; i++)
        {
            DefaultItems item = (DefaultItems)i;
            if (item.GetShopItemAttribute() != null && !offers.Contains(item))
            {
                offers.Add(item);
            }
        }
        autoBuyItem = DefaultItems.NOTHING;
        currentOffer = 0;
        ShowOffer();

        GoogleIABAgent.OnPurchaseCompleted += OnPurchaseCompleted;
        GoogleIABAgent.OnPurchaseFailed += OnPurchaseFailed;
        GoogleIABAgent.OnPurchaseCancelled += OnPurchaseCancelled;
    }

    public void OnDisable()
    {
        GoogleIABAgent.OnPurchaseCompleted -= OnPurchaseCompleted;
        GoogleIABAgent.OnPurchaseFailed -= OnPurchaseFailed;
        GoogleIABAgent.OnPurchaseCancelled -= OnPurchaseCancelled;
        returnToArmoryOnCompleteion = false;
    }

    /// <summary>
    /// Shows the current offer's name, icon and struck-through regular price next to the low one.
    /// </summary>
    public void ShowOffer()
    {
        cachedItem = ShopData.Instance.ItemForPayload(offers[currentOffer].GetShopItemAttribute().payload);
        titleLabel.text = cachedItem.displayName;
        itemIcon.spriteName = cachedItem.icon.spriteName();
        if (isShopReady)
        {
            string highPrice = IABManager.Instance.inventoryList[(int)cachedItem.highPrice].GetFormattedPrice();
            string lowPrice = IABManager.Instance.inventoryList[(int)cachedItem.lowPrice].GetFormattedPrice();
            priceLabel.text = "[s]" + highPrice + "[/s]\n[b][FF6600]" + lowPrice + "[-]![/b]";
        }
        else
        {
            priceLabel.text = "[FF6600]Connection\nProblem![-]";
        }
    }

    /// <summary>Scene button: the next offer, wrapping round.</summary>
    public void NextClicked()
    {
        currentOffer = (currentOffer + 1) % offers.Count;
        ShowOffer();
    }

    /// <summary>Scene button: the previous offer, wrapping round.</summary>
    public void PreviousClicked()
    {
        currentOffer = (currentOffer + offers.Count - 1) % offers.Count;
        ShowOffer();
    }

    /// <summary>
    /// Scene button: buys the current offer's low SKU under a fresh unique payload.
    /// </summary>
    public void BuyClicked()
    {
        if (!isShopReady)
        {
            PopupManager.ShowGenericPopup("Error!", "Couldn't connect to google play; please check your data and wifi!", true, CallbackNull, false, CallbackNull, true, CallbackNull, Icon.none, Icon.ERROR, PopupEyeCandy.none);
            return;
        }
        cachedUniquePayload = cachedItem.payload + GenerateID();
        IABManager.Instance.ManualPurchase(cachedItem.lowPrice.GetSKUString(), cachedUniquePayload, true);
    }

    private void OnPurchaseCompleted(GoogleIABReceipt Receipt)
    {
        if (Receipt.developerPayload == ignorePreviousUniquePayload)
        {
            Debug.LogError("Ignoring duplicate payload: " + ignorePreviousUniquePayload);
            return;
        }
        if (Receipt.developerPayload == cachedUniquePayload)
        {
            ignorePreviousUniquePayload = cachedUniquePayload;
            cachedUniquePayload = string.Empty;
            ProcessItem(cachedItem);
            PopupManager.ShowGenericPopup("Done!", "Hit OK to continue!\n\nAds are disabled!", true, CallbackDone, false, CallbackNull, true, CallbackDone, Icon.info, Icon.ERROR, PopupEyeCandy.none);
        }
        else
        {
            OnPurchaseFailed(string.Empty, "Payload Missmatch");
        }
    }

    private void OnPurchaseFailed(string ProductID, string Error)
    {
        PopupManager.ShowGenericPopup("Error!", "You have [ff6600]not[-] been charged!", true, CallbackNull, false, CallbackNull, true, CallbackNull, Icon.info, Icon.ERROR, PopupEyeCandy.none);
    }

    private void OnPurchaseCancelled(string ProductID)
    {
        PopupManager.ShowGenericPopup("Cancelled!", "You have [ff6600]not[-] been charged!", true, CallbackNull, false, CallbackNull, true, CallbackNull, Icon.info, Icon.ERROR, PopupEyeCandy.none);
    }

    /// <summary>
    /// Closing the "Done!" popup returns to the armoury when it sent the player here.
    /// </summary>
    public void CallbackDone()
    {
        if (returnToArmoryOnCompleteion)
        {
            returnToArmoryOnCompleteion = false;
            MenuManager.Instance.SetPanel(MenuPanel.PANEL_WEAPON);
        }
    }

    public void CallbackNull()
    {
    }
}
