/*
 * Drives an upgrade panel for the weapon and upgrade type currently focused in WeapSelect. It
 * eases two sliders toward the actual and preview tier percentages, refreshes the title and
 * description, and shows one purchase button picked from ownership, IAB, earlier-tier, charge and
 * currency checks. The chosen action is stored as a delegate by Cache, and ButtonClicked runs it
 * and then rebuilds the buttons so the panel follows the new state. Every callback re-reads
 * WeapSelect.Instance instead of holding its own state, so it acts on whatever is focused at click
 * time. Store purchases hand off to the shop panel through static fields on ShopScreen and
 * WeapSelect.
 */
using UnityEngine;

public class UpgradeWidget : BasicSpringWidget {
	[Header("UpgradeWidget (PUBLIC)")]
	public GenericButton incrementButton;
	public GenericButton decrementButton;
	public UILabel titleLabel;
	public UILabel midLabel;
	public UISlider mainSlider;
	public UISlider previewSlider;
	public UIWidget[] mySprites;

	[Space]
	public UIWidget	myOwnedButton;
	
	[Space]
	public UIWidget	myBuyButton;
	public UILabel	myBuyWidgetText;

	[Space]
	public UIWidget	myUpgradeButton;
	
	[Space]
	public UIWidget	myGoldButton;
	public UILabel	myGoldWidgetText;

	[Space]
	public UIWidget	mySilverButton;
	public UILabel	mySilverWidgetText;
	
	[Space]
	public UIWidget myBuyPreviousFirstButton;

	[Space]
	public UIWidget	myPreviewOnlyButton;

	/// <summary>
	/// Action for the one visible button, set through Cache during a dirty UpdateMyButtons and
	/// invoked by ButtonClicked, so ButtonClicked must not run before the first Cache call.
	/// </summary>
	public ButtonFunction cachedFunction;
	public UpState cachedstate;

	/// <summary>
	/// Text form of the cached delegate, kept as a serialized field so it can be seen in the
	/// Inspector.
	/// </summary>
	public string dbg_cachedFunctionString;

    /// <summary>
    /// Early-exit switch for UpdateLabels: 1 stops before either slider moves, 2 stops after the
    /// main slider, 3 stops after the text and before the buttons; -1 or any other value runs
    /// everything.
    /// </summary>
    public int labelReturn = -1;


    /// <summary>
    /// Forces a full text and button refresh once the base spring widget has started for the
    /// weapon.
    /// </summary>
    public override void ManualStart(Weapon inWeapon)
    {
        base.ManualStart(inWeapon);
        UpdateLabels(true);
    }

    public override void Started()
    {
        base.Started();
    }

	public enum UpState{
		Owned,
		BuyPrevious,
		BuySilver,
		NotEnoughsilver,
		BuyGold,
		NotEnoughGold,
		BuyIAB,
		NotEnoughInternets
	}


	public delegate void ButtonFunction();
    public delegate void somefunction(Weapon inWeapon);


    /// <summary>
    /// For the sights focus the panel uses the negated inside position; every other upgrade type
    /// keeps the base position.
    /// </summary>
    public override Vector3 GetInsidePos(){
		//add for possibility that custom sights start with first screen
		if(WeapSelect.Instance.focusType == UpgradeType.sights){
			return -insidePos;
		}
		
		
		return base.GetInsidePos();
	}
	
	/// <summary>
	/// The same empty-rifle click plays when the panel starts popping up or popping down; the
	/// resting states stay silent.
	/// </summary>
	public override void SetState(BasicSpringWidget.PopState inState)
	{
		base.SetState(inState);
		switch(inState){
		case PopState.down:
			break;
		case PopState.poppingUp:
			SoundManager.Instance.PlaySound(SoundID.assrifle_empty);
			break;
		case PopState.up:
			break;
		case PopState.poppingDown:
			SoundManager.Instance.PlaySound(SoundID.assrifle_empty);
			break;
		}
	}
	
	/// <summary>
	/// Each call moves the sliders one step, so it has to be called repeatedly for them to settle;
	/// sprites, text and buttons change only when textIsDirty is true.
	/// </summary>
	public void UpdateLabels(bool textIsDirty = false)
	{
		// Tier arrows are dimmed and lose their collider when WeapSelect reports no tier in that
		// direction.
		SetButtonState(incrementButton, WeapSelect.Instance.TierIncrementAvailable);
		SetButtonState(decrementButton, WeapSelect.Instance.TierDecrementAvailable);
		
		UpgradeType ft 	= WeapSelect.Instance.focusType;
		bool ff 		= WeapSelect.Instance.isFocused;
		
		WeaponUpgrade wu = WeapSelect.Instance.currentWeapon.UpgradeForType(ft);

        if (labelReturn == 1)
        {
            return;
        }
		float mainTargetSlider = wu.GetSliderPercent(StatType.ACTUAL);
		// A NaN slider value would keep the easing below at NaN on every call, so it is reset to
		// zero first.
		if(float.IsNaN(mainSlider.value)){
			mainSlider.value = 0;
		}
		// Exponential ease: each call closes 8 × deltaTime of the gap. At 60 fps that is about
		// 13%, so going from 0.2 toward 0.8 gives 0.2 + 0.6 × 0.133 ≈ 0.28. Unscaled time keeps it
		// moving when Time.timeScale is zero.
		mainSlider.value += ((mainTargetSlider - mainSlider.value) * 8f) * Time.unscaledDeltaTime;

        if (labelReturn == 2)
        {
            return;
        }
		float previewTargetSlider = wu.GetSliderPercent(StatType.PREVIEW);
		if(float.IsNaN(previewSlider.value)){
			previewSlider.value = 0;
		}
		previewSlider.value += ((previewTargetSlider - previewSlider.value) * 8f) * Time.unscaledDeltaTime;

        if (labelReturn == 2)
        {
            return;
        }
		if(textIsDirty)
		{
		for(int i = 0; i < mySprites.Length; i++)
		{
			if(mySprites[i] != null)
			{
				// Only the sprite whose index equals the focused UpgradeType's enum value stays
				// active, so mySprites must be ordered like UpgradeType.
				mySprites[i].gameObject.SetActive(i == (int)WeapSelect.Instance.focusType);
			}
		}
		
		
		int showIndex = wu.GetUpgradeTier(StatType.ACTUAL, false);
		int prevIndex = wu.GetUpgradeTier(StatType.PREVIEW, false);
		
		string showP = prevIndex > showIndex ? "[FF6600]" + showIndex + "[-]" : "" + prevIndex;
		// Tiers are zero-based, so preview tier 2 of 5 upgrades is shown as 3 / 5.
		titleLabel.text = wu.GetShownUpgradeName() + "  " + (wu.GetUpgradeTier(StatType.PREVIEW, false)+1) + " / " + wu.maxUpgrades;	
		midLabel.text = wu.myType.GetDescription();
	}		

        if (labelReturn == 3)
        {
            return;
        }
		UpdateMyButtons(textIsDirty);
	}

	/// <summary>
	/// True while the store can't be used: there is no IABManager, it lists two or fewer inventory
	/// entries, or billing isn't ready.
	/// </summary>
	public bool waitForIABData{
		get{
			if(IABManager.Instance == null){ return true; }
			if(IABManager.Instance.inventoryList.Count <= 2){ return true; }
			if(!IABManager.Instance.IsBillingReady()){ return true; }
			return false;
		}
	}

	/// <summary>
	/// Exact inverse of waitForIABData; UpdateMyButtons checks it before it indexes the IAB
	/// inventory for prices.
	/// </summary>
	public bool isShopReady{
		get{
			if(IABManager.Instance == null){ return false; }
			if(IABManager.Instance.inventoryList.Count <= 2){ return false; }
			if(!IABManager.Instance.IsBillingReady()){ return false; }
			return true;
		}
	}

	public void Cache(ButtonFunction inFunction){
		cachedFunction = inFunction;
		dbg_cachedFunctionString = inFunction.ToString();
	}

	/// <summary>
	/// The rebuild after the action is needed because a purchase or a tier change can alter which
	/// button applies.
	/// </summary>
	public void ButtonClicked(){
		cachedFunction();
		UpdateMyButtons(true);
	}
	
	/// <summary>
	/// Does nothing when textIsDirty is false. Otherwise it hides every button and the first
	/// matching case wins: an unowned weapon shows preview only, an owned preview tier shows owned,
	/// an IAB-only upgrade shows buy or a connection problem, unbought earlier tiers show
	/// buy-previous, and the rest show upgrade charge, gold or silver.
	/// </summary>
	public void UpdateMyButtons(bool textIsDirty){
		UpgradeType ft 	= WeapSelect.Instance.focusType;
		WeaponUpgrade wu 	= WeapSelect.Instance.currentWeapon.UpgradeForType(ft);


		if(textIsDirty){
			myOwnedButton.gameObject.SetActive(false);
			myBuyButton.gameObject.SetActive(false);
			myUpgradeButton.gameObject.SetActive(false);
			myGoldButton.gameObject.SetActive(false);
			mySilverButton.gameObject.SetActive(false);
			myBuyPreviousFirstButton.gameObject.SetActive(false);
			myPreviewOnlyButton.gameObject.SetActive(false);
			
			if(!WeapSelect.Instance.currentWeapon.isOwned)
			{
				myPreviewOnlyButton.gameObject.SetActive(true);
			}
			else if(wu.isThisTierOwned)
			{
				//owned ALL available including previewtier
				Cache(CB_SelectFirstAvailable);
				myOwnedButton.gameObject.SetActive(true);
			}
			else if(wu.IABOnly)
			{
				if(isShopReady)
				{
					// The preview tier's payload picks a ShopItem whose highPrice and lowPrice
					// values index IABManager.inventoryList, giving a struck-through full price
					// above the bold orange offer price.
					string payload = wu.previewSub.shopItem.GetShopItemAttribute().payload;
					ShopItem shopClass = ShopData.Instance.ItemForPayload(payload);

					string highPrice = IABManager.Instance.inventoryList[(int)shopClass.highPrice].GetFormattedPrice();
					string lowPrice = IABManager.Instance.inventoryList[(int)shopClass.lowPrice].GetFormattedPrice();
					
					myBuyWidgetText.text = "[s]" + highPrice + "[/s]"
						+ "\n[b][FF6600]" + lowPrice + "[-]![/b]";
					
					Cache(CB_Buy_IAB);
	
					myBuyButton.gameObject.SetActive(true);
				}
				else
				{
					myBuyWidgetText.text = "[FF6600]Connection\nProblem![-]";
					Cache(CB_ConnectionProblem);
					myBuyButton.gameObject.SetActive(true);
				}
			}
			
			//PREVIEWTIER is not owned, but there are purchasable previous tiers
			else if(wu.previewTier > wu.GetFirstAvailableTier())
			{
				Cache(CB_Previous_First);
				myBuyPreviousFirstButton.gameObject.SetActive(true);
			}
			else{
				// A held upgrade charge takes priority over currency, so it is offered even when
				// gold or silver would cover the tier.
				int upgradeCharges = InventoryManager.Instance.CountChargesForType(AugType.upgrade);
				if(upgradeCharges > 0)
				{
					Cache(CB_Buy_WithUpgrade);
					myUpgradeButton.gameObject.SetActive(true);
				}
				else if(wu.goldOnly)
				{
					int goldValue = wu.GetGoldPrice(true);
					int availableGold = Stats.PlayerGold;
					
					//cash available
					if(availableGold >= goldValue)
					{
						// A balance equal to the price counts as affordable.
						myGoldWidgetText.text = "" + goldValue;
						Cache(CB_Buy_WithGold);
					}
					//not enough cash
					else
					{
						//fake button
						myGoldWidgetText.text = "[ff6600]" + goldValue;
						// When gold is short, the same button opens the shop on the upgrade stash
						// instead of buying.
						Cache(CB_Not_Enough_Gold);
					}
					myGoldButton.gameObject.SetActive(true);
				}
				else
				{
					int silverValue = wu.GetSilverPrice(true);
					int availableSilver = Stats.PlayerSilver;
					
					//cash available
					if(availableSilver >= silverValue)
					{
						mySilverWidgetText.text = "" + silverValue;
						Cache(CB_Buy_WithSilver);
					}
					//not enough cash
					else
					{
						//fake button
						mySilverWidgetText.text = "[ff6600]" + silverValue;
						// A silver shortfall uses the same shop-redirect action as the gold case.
						Cache(CB_Not_Enough_Gold);
					}
					mySilverButton.gameObject.SetActive(true);
				}
			}
		}
	}

	/// <summary>
	/// Moves the preview back to the first tier still available for purchase, so tiers are bought
	/// in order.
	/// </summary>
	public void CB_Previous_First(){
		Weapon ww = WeapSelect.Instance.currentWeapon;
		UpgradeType ft 	= WeapSelect.Instance.focusType;
		WeaponUpgrade wu 	= WeapSelect.Instance.currentWeapon.UpgradeForType(ft);

		wu.ShowPreviewTier(wu.GetFirstAvailableTier());	

	}
	
	/// <summary>
	/// Opens the shop on the upgrade stash item and logs the save string of the preview tier that
	/// couldn't be afforded.
	/// </summary>
	public void CB_Not_Enough_Gold(){
		Weapon ww = WeapSelect.Instance.currentWeapon;
		UpgradeType ft 	= WeapSelect.Instance.focusType;
		WeaponUpgrade wu 	= WeapSelect.Instance.currentWeapon.UpgradeForType(ft);

		BuyIAB(DefaultItems.stash_upgrades);

		GoogleAnalytics.Instance.IASLogEvent("Upgrades", "NotEnoughCash", wu.GetSaveString(wu.previewTier));
	}

	/// <summary>
	/// Charges the silver price, marks the preview tier owned, notifies WeapSelect, then logs the
	/// purchase and plays the cash sound. It checks no balance itself; UpdateMyButtons caches it
	/// only when the balance covers the price.
	/// </summary>
	public void CB_Buy_WithSilver(){
		Weapon ww = WeapSelect.Instance.currentWeapon;
		UpgradeType ft 	= WeapSelect.Instance.focusType;
		WeaponUpgrade wu 	= WeapSelect.Instance.currentWeapon.UpgradeForType(ft);

		Stats.AddSilver(-wu.GetSilverPrice(true), true);
		wu.SetTierOwned(wu.previewTier);
		WeapSelect.Instance.UserAppliedUpgrade();

		GoogleAnalytics.Instance.IASLogEvent("Upgrades", "Bought With Silver", wu.GetSaveString(wu.previewTier));	
		
		SoundManager.Instance.PlaySound(SoundID.cashbing);
	}
	
	/// <summary>
	/// Same sequence as the silver purchase, using the gold price and gold balance.
	/// </summary>
	public void CB_Buy_WithGold(){
		Weapon ww = WeapSelect.Instance.currentWeapon;
		UpgradeType ft 	= WeapSelect.Instance.focusType;
		WeaponUpgrade wu 	= WeapSelect.Instance.currentWeapon.UpgradeForType(ft);

		Stats.AddGold(-wu.GetGoldPrice(true), true);
		wu.SetTierOwned(wu.previewTier);
		WeapSelect.Instance.UserAppliedUpgrade();

		GoogleAnalytics.Instance.IASLogEvent("Upgrades", "Bought With Gold", wu.GetSaveString(wu.previewTier));	

		SoundManager.Instance.PlaySound(SoundID.cashbing);
	}
	
	/// <summary>
	/// Spends one upgrade charge in place of currency, removing it before the tier is marked owned.
	/// </summary>
	public void CB_Buy_WithUpgrade(){
		InventoryManager.Instance.RemoveChargeOfType(AugType.upgrade);
		UpgradeType ft 	= WeapSelect.Instance.focusType;
		WeaponUpgrade wu 	= WeapSelect.Instance.currentWeapon.UpgradeForType(ft);
		wu.SetTierOwned(wu.previewTier);
		WeapSelect.Instance.UserAppliedUpgrade();
		GoogleAnalytics.Instance.IASLogEvent("Upgrades", "Bought With Upgrade", wu.GetSaveString(wu.previewTier));	
		
		SoundManager.Instance.PlaySound(SoundID.cashbing);
	}
	
	/// <summary>
	/// A first-available tier below zero means nothing is left to buy, which shows the all-done
	/// popup; otherwise WeapSelect previews that tier.
	/// </summary>
	public void CB_SelectFirstAvailable(){
		UpgradeType ft 	= WeapSelect.Instance.focusType;
		WeaponUpgrade wu 	= WeapSelect.Instance.currentWeapon.UpgradeForType(ft);

		int firstAvail = wu.GetFirstAvailableTier();
		bool inBounds =  firstAvail > -1;

		if(!inBounds){
			string allDoneMessage = WeapSelect.Instance.focusType.GetFullyUpgradedMessage();
			PopupManager.ShowGenericPopup("All done!", allDoneMessage, true, CB_Null, false, CB_Null, false, CB_Null , AugType.none, AugType.upgrade, PopupEyeCandy.none);
			
			return;
		}
		
		WeapSelect.Instance.SetPreviewValue(firstAvail);
	}



	/// <summary>
	/// Reached when the store wasn't ready while the buttons were built; it only logs and shows an
	/// error popup.
	/// </summary>
	public void CB_ConnectionProblem(){
		UpgradeType ft 	= WeapSelect.Instance.focusType;
		WeaponUpgrade wu 	= WeapSelect.Instance.currentWeapon.UpgradeForType(ft);
		GoogleAnalytics.Instance.IASLogEvent("Upgrades", "Bought With Silver", wu.GetSaveString(wu.previewTier));	
		PopupManager.ShowGenericPopup("Error!", "Couldn't connect to google play; please check your data and wifi!", true, CB_Null, false, CB_Null, true, CB_Null , Icon.none, Icon.ERROR, PopupEyeCandy.none);
	}
	
	/// <summary>
	/// Passes the preview tier's shop item to BuyIAB, which switches to the shop panel.
	/// </summary>
	public void CB_Buy_IAB(){
		Weapon ww = WeapSelect.Instance.currentWeapon;
		UpgradeType ft 	= WeapSelect.Instance.focusType;
		WeaponUpgrade wu 	= WeapSelect.Instance.currentWeapon.UpgradeForType(ft);

		BuyIAB(wu.previewSub.shopItem);
		
		GoogleAnalytics.Instance.IASLogEvent("Upgrades", "Bought via IAB", wu.GetSaveString(wu.previewTier));
	}
	
	
	/// <summary>
	/// Writes the item to auto-buy, plus the current weapon payload, focus type and preview tier,
	/// into static fields before switching panels. This lets the shop buy the item on arrival and
	/// return to the armory on this weapon and tier.
	/// </summary>
	public void BuyIAB(DefaultItems inBuyItem){
		Weapon ww = WeapSelect.Instance.currentWeapon;
		UpgradeType ft 	= WeapSelect.Instance.focusType;
		WeaponUpgrade wu 	= WeapSelect.Instance.currentWeapon.UpgradeForType(ft);

        ShopScreen.returnToArmoryOnCompleteion = true;
		ShopScreen.autoBuyItem = inBuyItem;

		WeapSelect.autoFocusType = ft;
		WeapSelect.autoFocusWeapon = ww.myPayload;
		WeapSelect.autoFocusTier = wu.previewTier;

		MenuManager.Instance.SetPanel(MenuPanel.PANEL_SHOP);
	}
	
	
	//null call back does nothing
	public void CB_Null(){
		
	}
	
	/// <summary>
	/// A disabled button stays visible at quarter alpha and loses its 2D collider so it can't be
	/// clicked; the button needs both a UIWidget and a BoxCollider2D.
	/// </summary>
	public void SetButtonState(GenericButton whichButton, bool inEnabled){
		whichButton.GetComponent<UIWidget>().alpha = inEnabled ? 1f : 0.25f;
		whichButton.GetComponent<BoxCollider2D>().enabled = inEnabled;
	}
	
	public void ChestClicked(){
		PopupManager.ShowGenericPopup("a", "b", true, Callback_Null, true, Callback_Null, true, Callback_Null);
	}
	
	public void Callback_Null(){
		
	}

}
