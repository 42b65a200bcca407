// Stand-in for the Google Play in-app billing plugin (IABManager, IABInventory, GoogleIABAgent,
// GoogleIABReceipt): billing is ready with a placeholder price for every product, but it takes no
// payment, so every purchase is answered as failed and none ever completes.
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// One product as the store lists it.
/// </summary>
public class IABInventory
{
    /// <summary>
    /// The product's price, formatted for display.
    /// </summary>
    public string FormattedPrices;

    /// <summary>
    /// Creates a product listed at the given display price.
    /// </summary>
    public IABInventory(string formattedPrice)
    {
        FormattedPrices = formattedPrice;
    }

    /// <summary>
    /// The product's price, formatted for display.
    /// </summary>
    public string GetFormattedPrice()
    {
        return FormattedPrices;
    }
}

/// <summary>
/// The receipt of a completed purchase.
/// </summary>
public class GoogleIABReceipt
{
    /// <summary>
    /// The payload the game passed with the purchase.
    /// </summary>
    public string developerPayload;
}

/// <summary>
/// Reports the outcome of purchases.
/// </summary>
public static class GoogleIABAgent
{
    /// <summary>
    /// Raised when a purchase is paid for.
    /// </summary>
    public static event Action<GoogleIABReceipt> OnPurchaseCompleted;

    /// <summary>
    /// Raised with the product ID and the error when a purchase fails.
    /// </summary>
    public static event Action<string, string> OnPurchaseFailed;

    /// <summary>
    /// Raised with the product ID when the player cancels a purchase.
    /// </summary>
    public static event Action<string> OnPurchaseCancelled;

    /// <summary>
    /// Reports a failed purchase to the listeners.
    /// </summary>
    internal static void RaisePurchaseFailed(string productId, string error)
    {
        OnPurchaseFailed?.Invoke(productId, error);
    }
}

/// <summary>
/// The store: product list, readiness and purchases.
/// </summary>
public class IABManager
{
    /// <summary>
    /// The price shown for every product.
    /// </summary>
    private const string placeholderPrice = "$0.99";

    /// <summary>
    /// The one manager; never null.
    /// </summary>
    public static readonly IABManager Instance = new IABManager();

    /// <summary>
    /// One product per value of the game's SKUS enum, indexed by that value.
    /// </summary>
    public List<IABInventory> inventoryList = new List<IABInventory>();

    /// <summary>
    /// Lists every product of the game's SKUS enum at the placeholder price. The enum lives in
    /// the game assembly, which this one cannot reference, so it is found by name.
    /// </summary>
    private IABManager()
    {
        Type skus = Type.GetType("SKUS, Game");
        if (skus != null)
        {
            int count = Enum.GetValues(skus).Length;
            for (int i = 0; i < count; i++)
            {
                inventoryList.Add(new IABInventory(placeholderPrice));
            }
        }
    }

    /// <summary>
    /// True once the product list is filled.
    /// </summary>
    public bool IsBillingReady()
    {
        return inventoryList.Count > 0;
    }

    /// <summary>
    /// Starts a purchase. No payment can be taken, so it is reported as failed at once.
    /// </summary>
    public void ManualPurchase(string sku, string payload, bool option)
    {
        Debug.Log("IABManager.ManualPurchase(" + sku + ", " + payload + ", " + option + ") -> failed: billing takes no payment");
        GoogleIABAgent.RaisePurchaseFailed(sku, "Billing unavailable");
    }
}
