/*
 * Shows an in-game discounted purchase offer and reports its outcome. Popup stores the augment
 * type and payload on the pause UI's window, builds a unique payload and pauses on the IngameIAB
 * panel. OnEnable reads those stored fields, so they must be set before the window becomes active.
 * It then looks up the shop item, fills the offer text and subscribes to the purchase events.
 * YesClicked starts the purchase with the unique payload. Each receipt is checked against that
 * payload before the item is granted.
 */
using UnityEngine;

public class IngameIAB : MonoBehaviour
{
	/// <summary>
	/// Reassigned on every enable, so it refers to the most recently shown window.
	/// </summary>
	public static IngameIAB lastInstance;
	[Header("Public Members")]
	public UILabel bodyLabel;
	public UISprite mainIcon;
	public UISprite secondaryIcon;

	[Header("Debug (ReadOnly)")]
	public AugType cachedType;
	public string cachedPayload;
	public string cachedUniquePayload;
	public ShopItem cachedItem;
	/// <summary>
	/// Holds the payload of the last completed purchase, so a repeated completion event for it is
	/// ignored rather than reported as a mismatch.
	/// </summary>
	public string ignorePreviousUniquePayload = string.Empty;
		
	public static void Popup(AugType inType, string inPayload)
	{
		CameraManager.Instance.panel_paused.gameObject.SetActive(true);
		IngameIAB window = PauseUI.Instance.IABWindow;
		window.cachedType = inType;
		window.cachedPayload = inPayload;
		// A generated ID is appended so a receipt can be matched to this particular popup, not
		// merely to the item.
		window.cachedUniquePayload = inPayload + ShopScreen.GenerateID();
		CameraManager.Instance.Pause (PausePanel.IngameIAB, inType.iconName ());
	}

	public void OnEnable()
	{
		lastInstance = this;
		cachedItem = ShopData.Instance.ItemForPayload (cachedPayload);
		mainIcon.spriteName = cachedType.GetSpriteName ();
		secondaryIcon.spriteName = cachedType.GetSpriteName ();
		string typeName = AugManager.Instance.DefaultAugForType (cachedType).myName;
		// Both price fields are cast to int to index the inventory list. The high price is shown
		// struck through as the regular price, and the low price is shown as the offer.
		IABInventory fromItem = IABManager.Instance.inventoryList [(int)cachedItem.highPrice];
		IABInventory toItem = IABManager.Instance.inventoryList [(int)cachedItem.lowPrice];
		bodyLabel.text = "Buy [FF6600]" + cachedItem.augQuantities [0] + "x[-] "+typeName+" for [s]" + fromItem.FormattedPrices + "[/s]\n[b]Special Offer! - [/b] Now only [FFFF30]" + toItem.FormattedPrices + "[-]!";

        // Each handler added here is removed in OnDisable. The pairs must stay matched, or
        // handlers pile up across repeated popups.
        GoogleIABAgent.OnPurchaseCompleted += OnPurchaseCompleted;
        GoogleIABAgent.OnPurchaseFailed += OnPurchaseFailed;
        GoogleIABAgent.OnPurchaseCancelled += OnPurchaseCancelled;
	}

	public void OnDisable()
	{
        GoogleIABAgent.OnPurchaseCompleted -=OnPurchaseCompleted;
        GoogleIABAgent.OnPurchaseFailed -=OnPurchaseFailed;
        GoogleIABAgent.OnPurchaseCancelled -= OnPurchaseCancelled;
	}

	public void YesClicked()
	{
		// The charge uses the low-price SKU, matching the offer text.
		IABManager.Instance.ManualPurchase(cachedItem.lowPrice.GetSKUString(), cachedUniquePayload, true);
	}

	public void NoClicked()
	{
		PauseUI.Instance.UnPause ();
	}

	private void OnPurchaseCompleted(GoogleIABReceipt Receipt)
	{
		// The duplicate check runs first. A matching receipt clears cachedUniquePayload, so a
		// second event for the same purchase hits this branch, and any other payload is treated as
		// a failure.
		if (Receipt.developerPayload == ignorePreviousUniquePayload) {
			Debug.LogError ("Ignoring duplicate payload: "+ignorePreviousUniquePayload);
			return;
		}
		if (Receipt.developerPayload == cachedUniquePayload) {
			ignorePreviousUniquePayload = cachedUniquePayload;
			cachedUniquePayload = string.Empty;
			OnCompleteInternal ();
		} else {
			OnPurchaseFailed(string.Empty, "Payload Missmatch");
		}
	}

	/// <summary>
	/// Runs only after a matching receipt and relies on cachedItem still holding the item found in
	/// OnEnable.
	/// </summary>
	public void OnCompleteInternal()
	{
		ShopScreen.ProcessItem(cachedItem);
		PauseUI.Instance.ShowOK(Icon.info.spriteName (), "[ff6600]Done!",
			"Hit OK to continue!" +
			"\n\nAds are disabled!",
			CallbackUnpause);
        
		//also force auto start in equip screen
		AugType type = cachedItem.augTypes[0];
		AugButton.autoStartOnEnable = type;//start new aug intro
	}

	/// <summary>
	/// Also reached on a payload mismatch, with an empty product ID.
	/// </summary>
	private void OnPurchaseFailed(string ProductID, string Error)
	{
		PauseUI.Instance.ShowOK(Icon.info.spriteName (), "[ff6600]Error!",
			"You have [ff6600]not[-] been charged!",
            CallbackUnpause);
	}

	private void OnPurchaseCancelled(string ProductID)
	{
		PauseUI.Instance.ShowOK(Icon.info.spriteName (), "[ff6600]Cancelled!",
			"You have [ff6600]not[-] been charged!",
			CallbackUnpause);
	}

	public void CallbackUnpause()
	{
        
	}
}
