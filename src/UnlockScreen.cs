/*
 * Drives an unlock popup offering a rewarded ad, a key, gold or the shop, each handled by a
 * callback the caller passes to ManualStart along with a close callback. Unavailability only dims
 * a button; clicking still runs its handler. Each handler closes the popup through its close
 * button and then either uses the chosen route or falls back to the shop. When no ad is available,
 * an error popup appears and every one of its buttons reopens this popup.
 */
using UnityEngine;
using UnityEngine.UI;

public class UnlockScreen : MonoBehaviour 
{
    [Header("Public Members")]
    public UIWidget advertWidget;
    public UIWidget keyWidget;
    public UIWidget goldWidget;

    [Header("Debug (ReadOnly)")]
    public MenuManager.ButtonCallback advertCallback;
    public MenuManager.ButtonCallback keyCallback;
    public MenuManager.ButtonCallback goldCallback;
    public MenuManager.ButtonCallback shopCallback;

    public MenuManager.ButtonCallback closeCallback;

    public void ManualStart( MenuManager.ButtonCallback inAdvertCallback, MenuManager.ButtonCallback inKeyCallback, MenuManager.ButtonCallback inGoldCallback, MenuManager.ButtonCallback inShopCallback, MenuManager.ButtonCallback inCloseCallback )
    {
        advertCallback = inAdvertCallback;
        keyCallback = inKeyCallback;
        goldCallback = inGoldCallback;
        shopCallback = inShopCallback;

        closeCallback = inCloseCallback;
        //buttons init
        setButtonEnabled(advertWidget, RewardAds.Instance.isAvailable(AdPlacements.rewardedVideo));
        setButtonEnabled(keyWidget, InventoryManager.Instance.CountChargesForType(AugType.key) > 0 );
        setButtonEnabled(goldWidget, Stats.PlayerGold > 0 );
    }

    public void setButtonEnabled(UIWidget inWidget, bool instate )
    {
        inWidget.alpha = instate ? 1f : 0.2f;
    }

    public void AdsClicked()
    {
        // Ad availability is read again at click time rather than taken from the dimmed state.
        if( RewardAds.Instance.isAvailable(AdPlacements.rewardedVideo) )
        {
            // The popup is closed through its close button's click handler before the callback
            // runs.
            GetComponent<PopupWindow>().closeButton.GetComponent<Buttons>().OnClick();
            advertCallback();
        }
        else PopupManager.ShowGenericPopup("No ads available!", "Check your connection and try again later!", true, ReTrigger, false, ReTrigger, false, ReTrigger, 
                                            Icon.none, Icon.monitor, PopupEyeCandy.none );
    }

    public void KeysClicked()
    {   
        GetComponent<PopupWindow>().closeButton.GetComponent<Buttons>().OnClick();
        // With no keys, the click routes to the shop instead; GoldClicked does the same when gold
        // is zero.
        int keyCount = InventoryManager.Instance.CountChargesForType( AugType.key );
        if( keyCount > 0 )
        {
            keyCallback();
        }
        else shopCallback();
    }

    public void GoldClicked()
    {
        GetComponent<PopupWindow>().closeButton.GetComponent<Buttons>().OnClick();
        int gold = Stats.PlayerGold;
        if( gold > 0 )
        {
            goldCallback();
        }
        else shopCallback();
    }

    public void ShopClicked()
    {
        GetComponent<PopupWindow>().closeButton.GetComponent<Buttons>().OnClick();
        shopCallback();
    }

    /// <summary>
    /// Reopens this same popup, passing closeCallback for all three of its callbacks.
    /// </summary>
    public void ReTrigger()
    {
        PopupManager.ShowPopup(GetComponent<PopupWindow>(), closeCallback, closeCallback, closeCallback );
    }
}
