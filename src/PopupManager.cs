/*
 * Keeps one registry of popup windows and a stack of the windows now showing, and offers a show
 * method for each kind of popup. Awake stores the instance and registers every popup field.
 * PopupWindow.SetState then calls AddToStack and RemoveFromStack as windows open and close, and
 * the shared background stays on only while the stack holds a window. Show methods fill a window's
 * content and hand its three button callbacks to PopupWindow.Popup. Some of them also start a
 * screen component on the window, either before or after that call. The state queries scan the
 * registry, and they first drop entries that have become null.
 */
using UnityEngine;
using System.Collections.Generic;


public class PopupManager : MonoBehaviour 
{
	/// <summary>
	/// Set in Awake. Static callers, PopupWindow included, reach the manager only through this
	/// field, so Awake must run before any popup is shown or queried.
	/// </summary>
	public static PopupManager Instance;
	
	[Header ("Public Members")]
	public GameObject commonBackground;
	public GameObject inventoryButton;
	public AnimationCurve popupScaleCurve;
	public AnimationCurve popupAlphaCurve;
	
	[Header ("Debug (Readonly)")]
	public PopupWindow popup_generic;
	public PopupWindow popup_dailyreward;
	public PopupWindow popup_chestcomplete;
	public PopupWindow popup_genericclaim;
	public PopupWindow popup_unlockScreen;
	public PopupWindow popup_refillScreen;
	public PopupWindow popup_levelUp;
	public PopupWindow popup_login;
	public PopupWindow popup_bonusMission;
	public PopupWindow popup_genericNag;
	public PopupWindow popup_minisell;
	/// <summary>
	/// Every window the manager knows of, filled once in Awake. CheckConsistency removes entries
	/// that become null or destroyed.
	/// </summary>
	public List<PopupWindow> registeredPopups = new List<PopupWindow>();
	/// <summary>
	/// Windows in the order they opened, with the last one topmost. A window appears at most once,
	/// because AddToStack removes it before adding it.
	/// </summary>
	public List<PopupWindow> windowStack = new List<PopupWindow>();
	
	public void Awake()
	{
		Instance = this;
		
		// Registers the fields in this order. If two fields hold the same window, the second
		// registration is refused with an error.
		RegisterPopup(popup_generic);
		RegisterPopup(popup_dailyreward);
		RegisterPopup(popup_chestcomplete);
		RegisterPopup(popup_genericclaim);
		RegisterPopup(popup_unlockScreen);
		RegisterPopup(popup_refillScreen);
		RegisterPopup(popup_levelUp);
		RegisterPopup(popup_login);
		RegisterPopup(popup_bonusMission);
		RegisterPopup(popup_genericNag);
		RegisterPopup(popup_minisell);
	}
	
	/// <summary>
	/// True only in the menu, with nothing on the stack, once the popup chain has finished nagging.
	/// It reads Instance, so Awake must have run.
	/// </summary>
	public static bool safeToInterject
	{
		get 
		{
			if(!GameState.isMenu) return false;
			if(Instance.topmostWindow != null) return false;
			if(!PopupChain.lastInstance.doneNagging) return false;
			return true;
		}
	}
	
	public void RegisterPopup(PopupWindow inPopup)
	{
		// A duplicate is logged and ignored, so the registry holds each window once.
		if(registeredPopups.Contains(inPopup))
		{
			Debug.LogError("Attempt to double-register popup " + inPopup.gameObject);
			return;
		}
		
		registeredPopups.Add(inPopup);
	}
	
	/// <summary>
	/// The last stack entry, or null when the stack is empty.
	/// </summary>
	public PopupWindow topmostWindow
	{
		get
		{
			if(windowStack.Count > 0) return windowStack[windowStack.Count-1];
			return null;
		}
	}
	
	public void AddToStack(PopupWindow inWindow)
	{
		// Removing first moves a window that is already stacked to the top instead of listing it
		// twice.
		RemoveFromStack(inWindow);//make sure no duplicates here
		windowStack.Add(inWindow);
		
		CheckConsistency();
		
		commonBackground.gameObject.SetActive(true);
	}
	
	public void RemoveFromStack(PopupWindow inWindow)
	{
		if(windowStack.Contains(inWindow))
		{
			windowStack.Remove(inWindow);
		}
		
		CheckConsistency();
		
		//turn off the background if there's nothing in the stack
		commonBackground.gameObject.SetActive(topmostWindow != null);
	}
	
	/// <summary>
	/// Blocks clicks only while a window other than unlock, refill or login is popping up or
	/// active, and only until the tutorial reaches the end of the first level. It returns false
	/// before Awake sets Instance.
	/// </summary>
	public static bool cancelClicks
	{
		get
		{
			return (Instance != null && Instance.isAnyWindowActiveOrActivating && !TutorialManager.AtLeast(TutState.doneFirstLevel));
		}
	}
	
	public void CheckConsistency()
	{
		// Walks backwards so that RemoveAt does not shift entries still to be checked. The loop
		// starts at Count, which the guard skips, so with three entries it checks indices 2, 1 and
		// then 0.
		for(int ii = registeredPopups.Count; ii >= 0; --ii)
		{
			if(ii < registeredPopups.Count)
			{
				PopupWindow window = registeredPopups[ii];
				// The == test also catches windows whose object was destroyed, since Unity objects
				// compare equal to null once destroyed.
				if(window == null)
				{
					Debug.LogError(" Removing popup at index " + ii);
					registeredPopups.RemoveAt(ii);
				}
			}
		}
	}
	
	/// <summary>
	/// True if any window is popping up, shown or popping down; only inactive windows are ignored.
	/// </summary>
	public bool isAnyWindowActiveOrAnimating
	{
		get
		{
			CheckConsistency();
			bool isActive = false;
			for(int ii = 0; ii < registeredPopups.Count; ++ii)
			{
				PopupWindow window = registeredPopups[ii];
				if(window.myState == WindowState.poppingup || window.myState == WindowState.active || window.myState == WindowState.poppingdown)
				{
					return true;
				}
			}
			
			return isActive;
		}
	}
	
	/// <summary>
	/// True only while a window is partway through popping up or popping down.
	/// </summary>
	public bool isAnyWindowAnimating
	{
		get
		{
			CheckConsistency();
			bool isActive = false;
			for(int ii = 0; ii < registeredPopups.Count; ++ii)
			{
				PopupWindow window = registeredPopups[ii];
				if(window.myState == WindowState.poppingup || window.myState == WindowState.poppingdown)
				{
					return true;
				}
			}
			
			return isActive;
		}
	}
	
	
	/// <summary>
	/// Counts windows that are popping up or shown, but never the unlock, refill or login windows.
	/// PopupWindow.Popup therefore does not refuse while only those three are up, and it closes
	/// them instead. cancelClicks ignores them too.
	/// </summary>
	public bool isAnyWindowActiveOrActivating
	{
		get
		{
			CheckConsistency();
			bool isActive = false;
			for(int ii = 0; ii < registeredPopups.Count; ++ii)
			{
				PopupWindow window = registeredPopups[ii];
				if(window.myState == WindowState.poppingup || window.myState == WindowState.active)
				{
					if(window != popup_unlockScreen && window != popup_refillScreen && window != popup_login)
					{
						return true;//this is hacky
					}
				}
			}
			
			return isActive;
		}
	}
	
	/// <summary>
	/// The overloads differ only in how the two icon sprite names are found, from an AugType or
	/// from an Icon. All of them forward to ShowGenericPopupSV.
	/// </summary>
	public static PopupWindow ShowGenericPopup(string titleString, string bodyString, bool hasOkButton, MenuManager.ButtonCallback okFunction, bool hasCancelButton, MenuManager.ButtonCallback cancelFunction, bool hasCloseButton, MenuManager.ButtonCallback closeFunction, AugType inType = AugType.none, Icon icon2 = Icon.ERROR, PopupEyeCandy inEyeCandy = PopupEyeCandy.none)
	{
		string spriteName2 = icon2.spriteName();
		return PopupManager.ShowGenericPopupSV(titleString, bodyString, hasOkButton, okFunction, hasCancelButton, cancelFunction, hasCloseButton, closeFunction, inType.GetSpriteName(), spriteName2, inEyeCandy);
	}
	
	public static PopupWindow ShowGenericPopup(string titleString, string bodyString, bool hasOkButton, MenuManager.ButtonCallback okFunction, bool hasCancelButton, MenuManager.ButtonCallback cancelFunction, bool hasCloseButton, MenuManager.ButtonCallback closeFunction, Icon inIcon, Icon icon2 = Icon.ERROR, PopupEyeCandy inEyeCandy = PopupEyeCandy.none)
	{
		string spriteName = inIcon.spriteName();
		string spriteName2 = icon2.spriteName();
		return PopupManager.ShowGenericPopupSV(titleString, bodyString, hasOkButton, okFunction, hasCancelButton, cancelFunction, hasCloseButton, closeFunction, spriteName, spriteName2, inEyeCandy);
	}
	
	public static PopupWindow ShowGenericPopup(string titleString, string bodyString, bool hasOkButton, MenuManager.ButtonCallback okFunction, bool hasCancelButton, MenuManager.ButtonCallback cancelFunction, bool hasCloseButton, MenuManager.ButtonCallback closeFunction, AugType inType, AugType aug2 = AugType.none, PopupEyeCandy inEyeCandy = PopupEyeCandy.none)
	{
		string spriteName = inType.GetSpriteName();
		string spriteName2 = aug2.GetSpriteName();
		return PopupManager.ShowGenericPopupSV(titleString, bodyString, hasOkButton, okFunction, hasCancelButton, cancelFunction, hasCloseButton, closeFunction, spriteName, spriteName2, inEyeCandy);
	}
	
    
    private static PopupWindow ShowGenericPopupSV(string titleString, string bodyString, bool hasOkButton, MenuManager.ButtonCallback okFunction, bool hasCancelButton, MenuManager.ButtonCallback cancelFunction, bool hasCloseButton, MenuManager.ButtonCallback closeFunction, string iconName, string iconName2 = "", PopupEyeCandy inEyeCandy = PopupEyeCandy.none)
    {
        // Any eye candy other than none switches to the nag window, where ShowUniqueItem later
        // shows the matching item.
        PopupWindow popup = (inEyeCandy == PopupEyeCandy.none) ? Instance.popup_generic : Instance.popup_genericNag;

        popup.titleLabel.text = titleString;
        popup.bodyLabel.text = bodyString;
        
        // Every button is set on each call, because every generic popup reuses the same window.
        popup.okButton.gameObject.SetActive (hasOkButton);
		popup.cancelButton.gameObject.SetActive (hasCancelButton);
        popup.closeButton.gameObject.SetActive (hasCloseButton);
        
		popup.icon.GetComponent<UISprite>().spriteName = iconName;
        // An empty second name hides the second icon. A non-empty name is applied only if the icon
        // has a UISprite; otherwise the icon is left as it was.
        if(popup.secondIcon != null)
        {
            if(iconName2 != string.Empty)
            {
                var secondSprite = popup.secondIcon.GetComponent<UISprite>();
                if(secondSprite != null)
                {
                    secondSprite.spriteName = iconName2;
                    secondSprite.gameObject.SetActive(true);
                }
            }
            else
            {
                popup.secondIcon.gameObject.SetActive(false);
            }
        }
        
        // Popup refuses while another counted window is up. In that case the content above has
        // still been written, and the window is returned without being shown.
        popup.Popup ( okFunction, cancelFunction, closeFunction );
		
        //eye candy for special occasions
        if(inEyeCandy != PopupEyeCandy.none)
        {
            popup.ShowUniqueItem(inEyeCandy);
        }
        
        return popup;
    }
    
    public static void SpecialFunction_Clock()
    {
        // Needs a window on the stack with a ClockTweener below it; the topmost window's tweener
        // is the one started.
        PopupManager.Instance.topmostWindow.GetComponentInChildren<ClockTweener>().ManualStart();
    }
    
    public static void SpecialFunction_Refill()
    {
        // Needs a window on the stack with a RefillTweener below it; the topmost window's tweener
        // is the one started.
        PopupManager.Instance.topmostWindow.GetComponentInChildren<RefillTweener>().ManualStart();
    }
	
	/// <summary>
	/// The single callback serves OK, cancel and close alike.
	/// </summary>
	public static PopupWindow ShowPopup(PopupWindow inPopup, MenuManager.ButtonCallback allCallbacks)
	{
        inPopup.Popup(allCallbacks, allCallbacks, allCallbacks);
		return inPopup;
	}
    
    public static PopupWindow ShowPopup(PopupWindow inPopup, MenuManager.ButtonCallback okFunction, MenuManager.ButtonCallback cancelFunction, MenuManager.ButtonCallback closeFunction)
    {
        inPopup.Popup(okFunction, cancelFunction, closeFunction);
        return inPopup;
    }
	
	/// <summary>
	/// Pops every registered window down instantly, whatever its state, except the one passed. Each
	/// window then goes inactive, is deactivated and leaves the stack. Passing null closes them
	/// all.
	/// </summary>
	public void CloseAllPopups(PopupWindow excludeThisWindow = null)
	{
		Instance.CheckConsistency();
		for(int ii = registeredPopups.Count-1; ii >= 0; --ii)
		{
			if(excludeThisWindow == null || excludeThisWindow != null && registeredPopups[ii] != excludeThisWindow)
			{
				registeredPopups[ii].PopDown(true);
			}
		}
	}
	
	public void Cleanup()
	{
		CloseAllPopups();
	}
	
	//GENERIC POPUP CALLS
	public void Showpopup_DailyReward(int inDayOfCalendar, int bonusIDForThisStreak, int firstCalendarIndexOfStreak, int whichDayOfStreak, bool alsoClaimBonus)
	{
		// Uses the empty DailyReward_Callback for all three buttons.
		Showpopup_DailyReward(new MenuManager.ButtonCallback(DailyReward_Callback), inDayOfCalendar, bonusIDForThisStreak, firstCalendarIndexOfStreak, whichDayOfStreak, alsoClaimBonus);
	}
	
	public void Showpopup_DailyReward(MenuManager.ButtonCallback inCallback, int inDayOfCalendar, int bonusIDForThisStreak, int firstCalendarIndexOfStreak, int whichDayOfStreak, bool alsoClaimBonus)
	{
		PopupWindow popup = popup_dailyreward;
		// The screen is flagged before ShowPopup and started after it. ManualStart therefore runs
		// once Popup has activated the window's object, provided Popup accepted the window.
		popup.GetComponent<DailyRewardsClaimScreen>().isExpectingLoad = true;
		ShowPopup (popup, inCallback);
		popup.GetComponent<DailyRewardsClaimScreen>().ManualStart(inDayOfCalendar, bonusIDForThisStreak, firstCalendarIndexOfStreak, whichDayOfStreak, alsoClaimBonus);
	}
	
	/// <summary>
	/// Empty. It serves as the callback when no daily-reward callback is given.
	/// </summary>
	public void DailyReward_Callback()
	{
		
	}
	
	public void ShowPopup_ClaimChest(Chest inChest, Augment inAugment, Augment[] inRewards)
	{
		PopupWindow popup = popup_chestcomplete;
		popup.GetComponent<ChestClaimScreen>().isExpectingLoad = true;
		// Follows the same order as the daily reward: flag the screen, show the window, then start
		// the screen.
		ShowPopup (popup, new MenuManager.ButtonCallback(ClaimChest_Callback), new MenuManager.ButtonCallback(ClaimChest_Callback), new MenuManager.ButtonCallback(ClaimChest_Callback));
		popup.GetComponent<ChestClaimScreen>().ManualStart(inChest, inAugment, inRewards);
	}
	
	
	/// <summary>
	/// Empty. It serves as the callback for all three chest-claim buttons.
	/// </summary>
	public void ClaimChest_Callback()
	{
		
	}
	
	/// <summary>
	/// Wraps the one augment in a list and forwards it. Without a callback, the call ends with the
	/// empty GenericClaimCallback.
	/// </summary>
	public void ShowPopup_GenericClaim(Augment inAugment, string inTitle, string inTopLine, string inBody)
	{
		List<Augment> augments = new List<Augment>();
		augments.Add(inAugment);
		ShowPopup_GenericClaim(augments, inTitle, inTopLine, inBody);
	}
	
	public void ShowPopup_GenericClaim(Augment inAugment, string inTitle, string inTopLine, string inBody, MenuManager.ButtonCallback inCallback)
	{
		List<Augment> augments = new List<Augment>();
		augments.Add(inAugment);
		ShowPopup_GenericClaim(augments, inTitle, inTopLine, inBody, inCallback);
	}
	
	public void ShowPopup_GenericClaim(List<Augment> inAugments, string inTitle, string inTopLine, string inBody)
	{
		ShowPopup_GenericClaim(inAugments, inTitle, inTopLine, inBody, new MenuManager.ButtonCallback(GenericClaimCallback));
	}
	
	/// <summary>
	/// Empty. It serves as the default callback for generic claims.
	/// </summary>
	public void GenericClaimCallback()
	{
		
	}
	
	/// <summary>
	/// Shows the window before ManualSetup fills it with the augments and texts.
	/// </summary>
	public void ShowPopup_GenericClaim(List<Augment> inAugments, string inTitle, string inTopLine, string inBody, MenuManager.ButtonCallback inCallback)
	{
		PopupWindow popup = popup_genericclaim;
		popup.GetComponent<GenericClaimScreen>().isExpectingLoad = true;
		ShowPopup (popup, inCallback, inCallback, inCallback);
		popup.GetComponent<GenericClaimScreen>().ManualSetup(inAugments, inTitle, inTopLine, inBody);
	}
	
	public void ShowPopup_Unlock(MenuManager.ButtonCallback advertCallback, MenuManager.ButtonCallback keyCallback, MenuManager.ButtonCallback goldCallback, MenuManager.ButtonCallback shopCallback, MenuManager.ButtonCallback closeCallback)
	{
		PopupWindow popup = popup_unlockScreen;
		// The window's own buttons all run closeCallback. The advert, key, gold and shop choices
		// go to UnlockScreen instead.
		ShowPopup(popup, closeCallback, closeCallback, closeCallback);
		popup.GetComponent<UnlockScreen>().ManualStart(advertCallback, keyCallback, goldCallback, shopCallback, closeCallback);
	}
	
	public void ShowPopup_Refill(string intitle, MenuManager.ButtonCallback advertCallback, MenuManager.ButtonCallback refillCallback, MenuManager.ButtonCallback goldCallback, MenuManager.ButtonCallback shopCallback, MenuManager.ButtonCallback closeCallback)
	{
		PopupWindow popup = popup_refillScreen;
		// The window's own buttons all run closeCallback. The title and the other choices go to
		// EnergyScreen.
		ShowPopup(popup, closeCallback, closeCallback, closeCallback);
		popup.GetComponent<EnergyScreen>().ManualStart(intitle, advertCallback, refillCallback, goldCallback, shopCallback, closeCallback);
	}
	
	public void ShowPopup_LevelUp(MenuManager.ButtonCallback inCallback)
	{
		//level up should now also just reset that variable it means, so that we only get 1 levelup popup.
        Stats.Instance.levelUpPending = false;   
        
		PopupWindow popup = popup_levelUp;
		ShowPopup (popup, inCallback, inCallback, inCallback);
        SoundManager.Instance.PlaySound(SoundID.fancy);
	}
	
	public void ShowPopup_MiniSell(MenuManager.ButtonCallback sellCallback, MenuManager.ButtonCallback cancelCallback, Augment inAugment)
	{
        // Unlike the claim screens, MiniSellScreen is set up before the window is shown. Sell maps
        // to OK, and cancel covers both cancel and close.
        popup_minisell.GetComponent<MiniSellScreen>().ManualStart(inAugment);
		PopupWindow popup = popup_minisell;
		ShowPopup (popup, sellCallback, cancelCallback, cancelCallback);
	}
	
	public void ShowPopup_BonusMission(MenuManager.ButtonCallback inCallback, MenuManager.ButtonCallback cancelCallback)
	{
		PopupWindow popup = popup_bonusMission;
		// Cancel and close both run cancelCallback.
		ShowPopup (popup, inCallback, cancelCallback, cancelCallback);
	}
	
	public void ShowPopup_Login(MenuManager.ButtonCallback inCallback)
	{
		PopupWindow popup = popup_login;
		ShowPopup (popup, inCallback, inCallback, inCallback);
	}
	
	
}
