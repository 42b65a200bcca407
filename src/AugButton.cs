/*
 * Drives one in-game augment button for the type in myType. Each frame Update works out a state
 * from inventory charges, the tutorial stage and AugManager, which reports whether this type is
 * active and whether a global countdown is running. Only when that state changes does Update
 * refresh the icon and the stack label. It also eases alpha toward targetAlpha and fills
 * counterProgress with either the cooldown or the remaining run time. Activate spends one charge
 * and starts the augment, and Update calls Deactivate once runTime reaches maxDuration. Other code
 * can set the static autoStartOnEnable so that the matching button activates itself on its next
 * Update.
 */
using UnityEngine;
using System.Linq;


public class AugButton : MonoBehaviour
{
    [Header("Public Members")]
    public bool autoStart;
    /// <summary>
    /// Pending activation request shared by all buttons. The first button whose myType matches
    /// consumes it in Update, and any button's OnDisable cancels it.
    /// </summary>
    public static AugType autoStartOnEnable = AugType.none;

    public AugType myType;
    public UIWidget parentArea;
    public UIWidget placeholder;
    public UISprite counterProgress;

    /// <summary>
    /// Shop item offered by the purchase popup when the button is empty. AugButtonSetup assigns it
    /// for each type.
    /// </summary>
    public DefaultItems myShopItem = DefaultItems.COUNT;

    [Header("Debug (Readonly)")]
    public ItemIcon myIcon;

    public Augment myAugment;
    public int stackCount;
    public AugButtonState myState;
    public float runTime;
    /// <summary>
    /// Seconds an active augment runs. Update calls Deactivate once runTime reaches this value.
    /// </summary>
    public float maxDuration = 60.0f;
    public float blinkTime = 0;

    /// <summary>
    /// Alpha that Update eases the icon and parentArea toward. Each state in SetState picks its own
    /// value, and Update overrides it with 0.1 while the camera is not aiming or zooming.
    /// </summary>
    public float targetAlpha = 1.0f;

    static public AugButton IABCached;


    void OnEnable()
    {
        // Reset so a re-enabled button starts its run and blink timers from zero.
        runTime = 0;
        blinkTime = 0;


        if (autoStart)
        {
            ManualStart();
        }
    }

    /// <summary>
    /// UpdateIcon runs first so the icon exists and SetState can style it. It runs again afterwards
    /// to push the freshly counted stackCount into the augment and its widgets.
    /// </summary>
    public void ManualStart()
    {
        UpdateIcon();
        UpdateStateChanges();
        UpdateIcon();
    }

    void OnDisable()
    {
        autoStartOnEnable = AugType.none;

        // Set back to unset so that, after re-enabling, the next UpdateStateChanges always counts
        // as a change and restyles the new icon. Unity's null check on destroyed objects lets
        // UpdateIcon recreate both the augment and the icon.
        myState = AugButtonState.unset;
        Destroy(myAugment);
        if (myIcon != null && myIcon.gameObject != null)
        {
            Destroy(myIcon.gameObject);
        }
    }

    /// <summary>
    /// Returns true only when the state changed. The checks run in priority order: no charges gives
    /// empty, then this type running gives active, then a global countdown gives countingDown,
    /// otherwise available.
    /// </summary>
    public bool UpdateStateChanges()
    {
        stackCount = InventoryManager.Instance.CountChargesForType(myType);

        // Tutorial visibility rules. The button is hidden before activateSpotter. During
        // activateSpotter and finishThem only the eagle button shows, and during activateSpotter
        // stackCount is forced to 1 so the eagle reads as available even with no charges.
        if (!TutorialManager.AtLeast(TutState.activateSpotter))
        {
            parentArea.alpha = 0;
        }
        else if (TutorialManager.currentState == TutState.activateSpotter || TutorialManager.currentState == TutState.finishThem)
        {
            if (TutorialManager.currentState == TutState.activateSpotter)
            {
                stackCount = 1;
            }

            parentArea.alpha = myType == AugType.eagle ? 1 : 0;

        }
        else
        {
            parentArea.alpha = 1;
        }

        //adjust accordingly for tutorial!
        if (stackCount <= 0)
        {
            return SetState(AugButtonState.empty);
        }

        if (AugManager.Instance.IsAugmentActive(myType))
        {
            return SetState(AugButtonState.active);
        }

        if (AugManager.Instance.countingDown)
        {
            return SetState(AugButtonState.countingDown);
        }

        return SetState(AugButtonState.available);
    }

    /// <summary>
    /// Returns false and leaves the visuals untouched when the state is unchanged. myState is
    /// updated even when there is no icon, so a state set before the icon exists stays unstyled
    /// until the state changes again.
    /// </summary>
    public bool SetState(AugButtonState inState)
    {
        if (inState == myState) return false;
        AugButtonState lastState = myState;
        myState = inState;
        if (myIcon != null)
        {
            switch (myState)
            {
                case AugButtonState.unset:
                    Debug.LogError("state set to none");
                    break;
                case AugButtonState.hide:
                    targetAlpha = 0.1f;
                    break;
                case AugButtonState.available:
                    if (CameraManager.Instance != null)
                    {
                        CameraManager.Instance.cam_ingame.InvalidateCache();
                    }
                    myIcon.ShowBackground(false);
                    myIcon.mainWidget.color = Color.white;
                    targetAlpha = 0.8f;
                    myIcon.HideOverlay();
                    counterProgress.gameObject.SetActive(false);
                    break;
                case AugButtonState.active:
                    if (CameraManager.Instance != null)
                    {
                        CameraManager.Instance.cam_ingame.InvalidateCache();
                    }
                    myIcon.ShowBackground(true);
                    myIcon.mainWidget.color = Color.green;
                    targetAlpha = 1.0f;
                    myIcon.HideOverlay();
                    counterProgress.gameObject.SetActive(true);
                    break;
                case AugButtonState.empty:
                    myIcon.ShowBackground(false);
                    // The empty state dims both the background and the icon to 20% brightness.
                    myIcon.backgroundSprite.color = Color.white * 0.2f;
                    myIcon.mainWidget.color = Color.white * 0.2f;
                    targetAlpha = 0.8f;
                    myIcon.HideOverlay();
                    counterProgress.gameObject.SetActive(false);
                    break;
                case AugButtonState.countingDown:
                    myIcon.ShowBackground(false);
                    myIcon.mainWidget.color = Color.white * 0.5f;
                    targetAlpha = 0.5f;
                    myIcon.HideOverlay();
                    counterProgress.gameObject.SetActive(false);
                    break;
            }
        }
        return true;
    }

    /// <summary>
    /// Fetches the augment once from AugManager and builds the icon under parentArea with its
    /// collider off, so the icon itself takes no clicks. Later calls only refresh the widgets with
    /// the current stackCount.
    /// </summary>
    public void UpdateIcon()
    {
        if (myAugment == null)
        {
            myAugment = AugManager.Instance.UniqueAugmentForType(myType);
        }

        myAugment.actualStackSize = stackCount;

        if (myIcon == null)
        {
            myAugment.actualStackSize = stackCount;
            myIcon = ItemIcon.CreateForItem(myAugment, parentArea.transform, false, false, true);
            myIcon.Select(false);
            myIcon.ParentTo(parentArea.transform);

            myIcon.myCollider.enabled = false;
            myIcon.gameObject.SetActive(true);
        }
        else
        {
            myIcon.UpdateWidgets();
        }
    }

    void Update()
    {
        // Clears the request before activating so it fires only once.
        if (autoStartOnEnable != AugType.none && autoStartOnEnable == myType)
        {
            autoStartOnEnable = AugType.none;
            Activate();
        }

        if (UpdateStateChanges())
        {
            UpdateIcon();
            // The stack count and its backing are shown only while the button is available.
            myIcon.ShowStack(myState == AugButtonState.available);
            myIcon.stackLabelBG.alpha = myState == AugButtonState.available ? 1 : 0;
            myIcon.stackLabel.effectStyle = UILabel.Effect.Outline8;
        }

        // True in any camera state other than aiming or zooming; in that case the button fades
        // toward 0.1.
        bool aimingHiding = CameraManager.Instance.cam_ingame.myState != ShootyState.aimingAtThings
            && CameraManager.Instance.cam_ingame.myState != ShootyState.zoomingIn
            && CameraManager.Instance.cam_ingame.myState != ShootyState.zoomingOut
           ;

        var lastTarget = targetAlpha;

        if (aimingHiding)
        {
            lastTarget = 0.1f;
        }

        if (myIcon != null)
        {
            // Exponential ease: each frame closes a deltaTime*2 share of the gap. At 60 fps, going
            // from 0.1 toward 0.8 moves about 0.023 on the first frame.
            myIcon.mainWidget.alpha += (lastTarget - myIcon.mainWidget.alpha) * Time.deltaTime * 2;
        }


        parentArea.alpha += (lastTarget - parentArea.alpha) * Time.deltaTime * 2;


        if (myState == AugButtonState.countingDown)
        {
            // The cooldown fill is countdownTimer divided by cooldownTime1, clamped to the range
            // 0..1.
            counterProgress.fillAmount = Mathf.Clamp01(AugManager.Instance.countdownTimer / AugManager.Instance.cooldownTime1);
        }

        // While this type is active, runTime counts up and the fill shows the remaining share.
        // With maxDuration 60 and runTime 15, the fill is 45/60 = 0.75. blinkTime wraps to zero
        // every half second.
        if (AugManager.Instance.IsAugmentActive(myType))
        {
            if (runTime < maxDuration)
            {
                runTime += Time.deltaTime;
                blinkTime += Time.deltaTime;

                if (blinkTime > 0.5f)
                {
                    blinkTime = 0;
                }

                float inverseTimer = maxDuration - runTime;
                counterProgress.fillAmount = Mathf.Clamp01(inverseTimer / maxDuration);
            }
            else
            {
                Deactivate();
            }
        }
    }

    /// <summary>
    /// Stops the augment in AugManager, then re-evaluates the state so the button leaves active.
    /// </summary>
    public void Deactivate()
    {
        AugManager.Instance.DeactivateAugment(myType);
        UpdateStateChanges();
        if (CameraManager.Instance != null)
        {
            CameraManager.Instance.cam_ingame.InvalidateCache();
        }

    }

    /// <summary>
    /// runTime restarts so the duration check in Update counts from this activation. The charge is
    /// removed before UpdateStateChanges so the new stackCount already reflects it. The toast shows
    /// the augment's name with "Powerup" stripped.
    /// </summary>
    public void Activate()
    {
        runTime = 0;

        if (myType == AugType.eagle)
        {
            CameraManager.Instance.cam_ingame.ZoomOutABit();
        }

        SoundManager.Instance.PlaySound(SoundID.fancy);
        AugManager.Instance.ActivateAugment(myType);
        InventoryManager.Instance.RemoveChargeOfType(myType);
        if (CameraManager.Instance != null)
        {
            CameraManager.Instance.cam_ingame.InvalidateCache();
        }
        UpdateStateChanges();
        UpdateIcon();

        if (Toaster.Instance != null)
        {
            Toaster.Instance.MakeToast(AugManager.Instance.DefaultAugForType(myType).myName.Replace("Powerup", string.Empty), "Active", myType.GetSpriteName());
        }
    }

    /// <summary>
    /// Before the first level is done, only the eagle button responds, and only during
    /// activateSpotter, where the charge check is skipped. Otherwise an available button re-checks
    /// charges, an already active augment and the global countdown before calling Activate. An
    /// empty button opens the in-game purchase popup when billing is ready, or else pauses the game
    /// with an OK message whose button unpauses it.
    /// </summary>
    public void OnClick()
    {

        bool tutorial = false;


        //tutorial special
        if (!TutorialManager.AtLeast(TutState.doneFirstLevel))
        {
            if (myType != AugType.eagle) return;

            if (TutorialManager.currentState != TutState.activateSpotter) return;

            tutorial = true;

        }

        if (myState == AugButtonState.available || tutorial)
        {
            if (!tutorial)
            {
                if (InventoryManager.Instance.CountChargesForType(myType) <= 0) return;
            }

            if (AugManager.Instance.IsAugmentActive(myType)) return;

            if (AugManager.Instance.countingDown) return;

            Activate();

        }
        else
        {
            switch (myState)
            {
                case AugButtonState.unset:
                    break;
                case AugButtonState.available:
                    break;
                case AugButtonState.active:
                    break;
                case AugButtonState.empty:


                    if (IABManager.Instance != null && IABManager.Instance.IsBillingReady())
                    {
                        IngameIAB.Popup(myType, myShopItem.GetShopItemAttribute().payload);
                    }
                    else
                    {
                        CameraManager.Instance.Pause(PausePanel.generic, myType.iconName());
                        PauseUI.Instance.ShowOK(myType.iconName(), "None Left!", "Couldn't connect to the Play store!\nCheck your connection and try again!", CameraManager.Instance.UnPause);
                    }

                    break;
                case AugButtonState.countingDown:
                    break;
            }
        }

    }
}
