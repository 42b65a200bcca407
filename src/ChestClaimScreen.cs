/*
 * Runs a popup for a single reward chest. ManualStart sets up a shaking chest holding the rewards,
 * with the close button disabled; a click opens the chest, and each revealed reward icon is
 * clicked to fly to the inventory. Once every reward icon has finished its tween, the screen
 * triggers its own close button. The inventory receives the rewards through SubAddItems, which
 * ChestBase runs from AddItems, at the latest on disable.
 */
using UnityEngine;
using System.Collections;

public class ChestClaimScreen : ChestBase
{

    [Header("Public Members")]
    public UILabel titleLabel, bodyLabel;
    public UIWidget clickbutton;
    public RewardChest myChest;
    public UIPanel overlayPanel;

    [Header("Debug (ReadOnly)")]
    public bool gotTheClick = false;

    public Augment[] cachedRewards;
    public Chest cachedChest;
    public Augment cachedAugment;

    /// <summary>
    /// One flag per reward, set when its icon is sent to the inventory.
    /// </summary>
    public bool[] clickedList;

    public void DestroyIcons()
    {
        myChest.DestroyIcons();
    }

    public void ManualStart(Chest inChest, Augment inAugment, Augment[] inRewards)
    {
        cachedChest = inChest;
        cachedAugment = inAugment;
        cachedRewards = inRewards;

        titleLabel.text = inAugment.myName;
        clickbutton.gameObject.SetActive(true);
        gotTheClick = false;

        // The close button stays off; IconTweenFinished triggers closing after every reward is
        // collected.
        EnableCloseButton(false);

        // Sized to the reward count, so every reward must be clicked before the screen closes
        // itself.
        clickedList = new bool[inRewards.Length];

        for (int i = 0; i < clickedList.Length; ++i)
        {
            clickedList[i] = false;
        }

        (GetComponent<PopupWindow>().icon as UISprite).spriteName = AugEnumExtensions.GetSpriteName(inAugment.myType);

        CancelInvoke();
        myChest.ManualSetup(false, false, overlayPanel.cachedTransform , RewardState.collected, NullCallback, System.Linq.Enumerable.ToList(cachedRewards));
        myChest.PuffIntoExistence(false);
        myChest.ShakeUntilClicked();

        SoundManager.Instance.PlaySound(SoundID.item_pickup);
    }

    public void NullChestCallback()
    {

    }

    public void Update()
    {
        if (gotTheClick == false)
        {
            bodyLabel.alpha = 1f;
        }
        else
        {
            // Eases alpha toward 0 by a fraction of 2 * deltaTime per frame; at 60 fps that is
            // about 3.3% per frame, roughly halving every third of a second.
            bodyLabel.alpha += (0f - bodyLabel.alpha) * Time.unscaledDeltaTime * 2f;
        }
    }

    public override void SubDisable()
    {
        DestroyIcons();
    }

    public override void ButtonClicked(ClaimButtonType intype)
    {
        base.ButtonClicked(intype);

        if (intype == ClaimButtonType.chestClicked)
        {
            ChestClicked();
        }
    }

    public void ChestClicked()
    {
        // Only the first click opens the chest and hides the click button.
        if (gotTheClick == false)
        {
            gotTheClick = true;
            myChest.Clicked();
            clickbutton.gameObject.SetActive(false);
            myChest.SetGenericMode();
            myChest.ManualStart();
            myChest.SetNotify(this);
            StartCoroutine(OpenSequence());
        }
    }

    public IEnumerator OpenSequence()
    {
        // Only waits until the chest reports its icon tween finished.
        while (myChest.finishedTweeningIcon == false)
        {
            yield return new WaitForEndOfFrame();
        }
        yield break;
    }

    public override void IconClicked(ItemIcon inIcon)
    {
        base.IconClicked(inIcon);
        Debug.Log(" sub click " + inIcon);
        int foundIndex = myChest.foregroundIcons.IndexOf(inIcon);
        Debug.Log(" index " +foundIndex);

        // Ignores icons already sent or still tweening; foundIndex assumes the clicked icon is one
        // of the chest's foreground icons.
        if ( clickedList[foundIndex] || myChest.foregroundIcons[foundIndex].isTweening )
            return;
            
        myChest.foregroundIcons[foundIndex].TweenToInventory(IconTweenFinished);

        clickedList[foundIndex] = true;
    }

    public void IconTweenFinished()
    {
        int completeCounter = 0;

        for (int i = 0; i < clickedList.Length; ++i)
        {
            // An icon counts as done once it was clicked and is either destroyed or no longer
            // tweening.
            if ( clickedList[i] && ( myChest.foregroundIcons[i] == null || !myChest.foregroundIcons[i].isTweening ) )
            {
                completeCounter++;
            }
        }

       
        Debug.Log("Tween finished # " + completeCounter);

        // Closes through the close button's own click handler once all rewards are done.
        if ( completeCounter == clickedList.Length )
        {
            GetComponent<PopupWindow>().closeButton.GetComponent<Buttons>().OnClick();
        }
    }

    public override void SubAddItems()
    {
        // Adds clones of the first three rewards, so cachedRewards needs at least three entries.
        InventoryManager.Instance.AddItem(cachedRewards[0].CloneMe());
        InventoryManager.Instance.AddItem(cachedRewards[1].CloneMe());
        InventoryManager.Instance.AddItem(cachedRewards[2].CloneMe());
    }




}
