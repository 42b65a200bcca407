/*
 * Holds the claim bookkeeping shared by chest reward screens, so rewards are granted at most once
 * per expected opening and at the latest when the screen is disabled. A caller sets
 * isExpectingLoad before enabling. OnEnable turns that into currentInstanceWasExpected, which
 * gates AddItems and AddBonusItems. The Sub* virtual methods are the hooks subclasses fill in.
 * After granting, inventory and daily reward caches are invalidated, and a pending inventory-full
 * notice is shown on close.
 */
using UnityEngine;
using System;

/// <summary>
/// A base class for chest reward screens such as the ChestClaimScreen
/// </summary>
public class ChestBase : MonoBehaviour
{
    /// <summary>
    /// The most recently enabled screen; cleared on disable.
    /// </summary>
    public static ChestBase lastInstance;

    [Header("ChestBase (ReadOnly)")]
    public bool addedItems, addedBonusItems;
    public bool isExpectingLoad;
    public bool currentInstanceWasExpected;


    public void OnEnable()
    {
        lastInstance = this;

        // When enabled without isExpectingLoad set, the screen grants nothing.
        if (isExpectingLoad)
        {
            currentInstanceWasExpected = true;
            isExpectingLoad = false;
            addedItems = false;
            addedBonusItems = false;
            SubEnable();
        }
        else
        {
            currentInstanceWasExpected = false;
        }
    }

    public virtual void SubEnable()
    {

    }

    public void OnDisable()
    {
        lastInstance = null;
        CancelInvoke();

        // Grants anything not yet granted when the screen closes; the added flags turn these calls
        // into no-ops if granting already happened.
        AddItems();
        AddBonusItems();
        
        isExpectingLoad = false;
        currentInstanceWasExpected = false;

        SubDisable();
        SendInvalidate();

        // Shown once per pending flag, which is cleared before the popup appears.
        if (PopupChain.pendingLowSpaceMessage)
        {
            PopupChain.pendingLowSpaceMessage = false;

            PopupManager.ShowGenericPopup("Inventory full!", "Some rewards were converted to silver!", true, new MenuManager.ButtonCallback(InventoryFullCallback), false, new MenuManager.ButtonCallback(InventoryFullCallback), false, new MenuManager.ButtonCallback(InventoryFullCallback), InventoryManager.Instance.lastAddedAugType, AugType.silver, PopupEyeCandy.none);

        }
    }

    public void InventoryFullCallback()
    {

    }
    
    public virtual void SubDisable()
    {

    }

    public virtual void IconClicked(ItemIcon inIcon)
    {

    }

    public void DoubleCallbackTest()
    {
        PopupManager.ShowGenericPopup("Double callback", "Some things were converted to silver!", true, new MenuManager.ButtonCallback(DoubleCallbackCallback), false, new MenuManager.ButtonCallback(DoubleCallbackCallback), false, new MenuManager.ButtonCallback(DoubleCallbackCallback), InventoryManager.Instance.lastAddedAugType, AugType.silver, PopupEyeCandy.none);

    }

    public void DoubleCallbackCallback()
    {
        
    }

    public void EnableCloseButton(bool inState)
    {
        GetComponent<PopupWindow>().EnableCloseButton(inState);
    }

    public void AddItems()
    {
        // Both the expected-open gate and the once-only flag must pass before SubAddItems runs.
        if (currentInstanceWasExpected && addedItems == false)
        {
            addedItems = true;
            SubAddItems();

            SendInvalidate();
        }
    }

    public virtual void SubAddItems()
    {

    }

    public void AddBonusItems()
    {
        if (currentInstanceWasExpected && addedBonusItems == false)
        {
            addedBonusItems = true;
            SubAddBonusItems();

            SendInvalidate();
        }
    }

    public virtual void SubAddBonusItems()
    {

    }

    public void NullCallback()
    {

    }


    public void DoEffect(Transform inTransform)
    {
        Vector3 targetLocation = inTransform.position;

        ParticleBase pb = ParticleManager.Instance.SpawnParticle(ExplosionGraphics.MenuSpark_Yellow, Vector3.zero);
        
        // Places the spark 0.25 units from the target toward the UI camera, facing away from it,
        // at 1% scale on the AugGraphics layer.
        Vector3 dir = (targetLocation - LastUICam.Instance.transform.position).normalized;

        pb.transform.position = targetLocation + dir * -0.25f;
        pb.transform.localScale = Vector3.one * 0.01f;
        pb.transform.forward = dir;
        pb.gameObject.layer = (int)Layer.AugGraphics;
        
        pb.destroyOnMainMenu = false;
    }

    public virtual void ButtonClicked(ClaimButtonType intype)
    {

    }

    public void SendInvalidate()
    {
        // Each cache is invalidated only if its screen currently exists.
        if (Inventory.Instance != null)
        {
            Inventory.Instance.InvalidateCache();
        }
        if (DailyRewards.Instance != null)
        {
            DailyRewards.Instance.InvalidateCache();
        }
    }
}
