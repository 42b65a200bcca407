/*
 * The out-of-energy popup. Like the unlock popup it offers an advert, an item (a refill charge
 * from the inventory), gold and the shop, with a title set by the caller. Options the player
 * cannot use right now are dimmed. A click closes the popup and runs that option's callback;
 * a refill or gold click with nothing to spend goes to the shop instead.
 */
using UnityEngine;

/// <summary>
/// Offers the ways to get energy back.
/// </summary>
public class EnergyScreen : MonoBehaviour
{
    [Header("Public Members")]
    public UILabel titleLabel;
    public UIWidget advertWidget;
    public UIWidget refillWidget;
    public UIWidget goldWidget;

    [Header("Debug (ReadOnly)")]
    public MenuManager.ButtonCallback advertCallback;
    public MenuManager.ButtonCallback refillCallback;
    public MenuManager.ButtonCallback goldCallback;
    public MenuManager.ButtonCallback shopCallback;

    public MenuManager.ButtonCallback closeCallback;

    /// <summary>
    /// Sets the title, keeps the callbacks and dims the options that cannot be used.
    /// </summary>
    public void ManualStart(string inTitle, MenuManager.ButtonCallback inAdvertCallback, MenuManager.ButtonCallback inRefillCallback, MenuManager.ButtonCallback inGoldCallback, MenuManager.ButtonCallback inShopCallback, MenuManager.ButtonCallback inCloseCallback)
    {
        titleLabel.text = inTitle;

        advertCallback = inAdvertCallback;
        refillCallback = inRefillCallback;
        goldCallback = inGoldCallback;
        shopCallback = inShopCallback;

        closeCallback = inCloseCallback;

        setButtonEnabled(advertWidget, RewardAds.Instance.isAvailable(AdPlacements.rewardedVideo));
        setButtonEnabled(refillWidget, InventoryManager.Instance.CountChargesForType(AugType.refill) > 0);
        setButtonEnabled(goldWidget, Stats.PlayerGold > 0);
    }

    public void setButtonEnabled(UIWidget inWidget, bool instate)
    {
        inWidget.alpha = instate ? 1f : 0.2f;
    }

    public void AdsClicked()
    {
        if (RewardAds.Instance.isAvailable(AdPlacements.rewardedVideo))
        {
            GetComponent<PopupWindow>().closeButton.GetComponent<Buttons>().OnClick();
            advertCallback();
        }
        else PopupManager.ShowGenericPopup("No ads available!", "Check your connection and try again later!", true, ReTrigger, false, ReTrigger, false, ReTrigger,
                                            Icon.none, Icon.monitor, PopupEyeCandy.none);
    }

    public void RefillClicked()
    {
        GetComponent<PopupWindow>().closeButton.GetComponent<Buttons>().OnClick();
        if (InventoryManager.Instance.CountChargesForType(AugType.refill) > 0)
        {
            refillCallback();
        }
        else shopCallback();
    }

    public void GoldClicked()
    {
        GetComponent<PopupWindow>().closeButton.GetComponent<Buttons>().OnClick();
        if (Stats.PlayerGold > 0)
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
    /// Shows this popup again after the "no ads" message.
    /// </summary>
    public void ReTrigger()
    {
        PopupManager.ShowPopup(GetComponent<PopupWindow>(), closeCallback, closeCallback, closeCallback);
    }
}
