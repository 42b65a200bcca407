/*
 * Drives a small sell dialog for one Augment. ManualStart must run first: it caches the augment
 * and sets the quantity to the full stack size. The plus and minus handlers then step the quantity
 * between 1 and that size, playing a different sound when a limit is hit, and refresh the labels.
 * PerformSell passes the chosen quantity to the inventory manager, and the most recently started
 * screen is kept in a static field.
 */
using UnityEngine;

public class MiniSellScreen : MonoBehaviour
{
    [Header("Public Members")]

    public UILabel quantityLabel;
    public UILabel valueLabel;
    public UISprite sellIcon;

    [Header("Debug (ReadOnly)")]

    public Augment cachedAugment;
    public int cachedValue;
    public int cachedMax = 1;
    public int cachedMin = 1;
    public int cachedQuantity = 1;
    public static MiniSellScreen lastInstance;

	public void ManualStart(Augment inAugment)
    {
        lastInstance = this;
        cachedAugment = inAugment;
        cachedMax = cachedAugment.actualStackSize;
        cachedQuantity = cachedMax;
        UpdateText();
    }

    public void PerformSell()
    {
        InventoryManager.Instance.SellItem(cachedAugment, cachedQuantity);
    }

    public void UpdateText()
    {
        // The total is the unit value times the quantity, so a value of 5 at quantity 3 shows x15.
        cachedValue = cachedAugment.value * cachedQuantity;
        quantityLabel.text = "[FF6600]" + cachedQuantity.ToString();
        valueLabel.text = "x[FFAA00]" + cachedValue.ToString();
        sellIcon.spriteName = cachedAugment.myType.GetSpriteName();
    }

    public void PlusClicked()
    {
        cachedQuantity++;
        if(cachedQuantity > cachedMax)
        {
            cachedQuantity = cachedMax;
            SoundManager.Instance.PlaySound(SoundID.assrifle_empty);
        }
        else SoundManager.Instance.PlaySound(SoundID.assrifle_zoom);
        UpdateText();
    }

    public void MinusClicked()
    {
        cachedQuantity--;
        if (cachedQuantity < 1)
        {
            cachedQuantity = 1;
            SoundManager.Instance.PlaySound(SoundID.assrifle_empty);
        }
        else SoundManager.Instance.PlaySound(SoundID.assrifle_unzoom);
        UpdateText();
    }
}
