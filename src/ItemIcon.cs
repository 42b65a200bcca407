/*
 * Builds and drives one item icon. The static factories get an icon from
 * AugManager.GetDefaultIcon, bind an Augment to it and draw it through UpdateWidgets, which shows
 * nothing, a cash amount, or a count with a fill bar. Later calls add day labels, overlays,
 * challenge or reward colouring and flashing. Each tween method first calls initTween to store
 * start and target values, then starts the TweenUpdate coroutine, which moves, scales and fades
 * the icon along inspector curves and runs the callback at the end. NGUI input is forwarded to
 * whichever click action, IconContainer or ChestBase has been registered.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using evmeTor.Match6Core;

public class ItemIcon : MonoBehaviour
{
    /// <summary>
    /// Names the modifyCenterComponent argument of Select so calls read clearly: true adds or
    /// removes the centering components, false leaves them alone.
    /// </summary>
    public const bool MODIFY_CENTER_COMPONENT = true;
    public const bool DONT_MODIFY_CENTER_COMPONENT = false;

    [Header ("Public Members")]
    public UIWidget mainWidget;
    public UISprite itemSprite;
    public UISprite highlightSprite;
    public UILabel stackLabel;
    public UIWidget stackLabelBG;
    public UISlider stackSlider;
    public UISprite backgroundSprite;
    public UILabel wideLabel;
    public UIWidget overlayWidget;
    public UISprite overlaySprite;
    public UISprite overlayBackground;
    public UIWidget wideBackground;

    public Collider2D myCollider;

    public UILabel dayLabel;
    public UIWidget dayWidget;
    public UISprite dayBackground;
    public UISprite daySelection;

    public bool isSelectable = true;

    public delegate void TweenCallback();

    /// <summary>
    /// Seconds for a full tween. TweenUpdate divides unscaled elapsed time by this value, so 0.7 s
    /// of a 1.4 s duration gives t = 0.5. PopIn counts time twice, so it finishes in 0.7 s.
    /// </summary>
    public float tweenDuration = 1.4f;
    /// <summary>
    /// These four values are overwritten by initTween at the start of every tween.
    /// </summary>
    public float startScale = 1f;
    public float targScale = 1f;
    public float startAlpha = 1f;
    public float targAlpha = 1f;
    public Chest optionalChest = Chest.COUNT;

    [Header ("Debug (ReadOnly)")]
    public bool isDefaultIcon = false;

    /// <summary>
    /// Builds an icon for an augment type rather than a held item, using AugManager's unique
    /// augment for that type. Debug.Break pauses the editor so the early call shows up. Type NONE
    /// is drawn at 10% alpha, so an empty slot still shows faintly.
    /// </summary>
    public static ItemIcon CreateForType (AugType inType, Transform inParent, bool inHideStack = false)
    {
        if (AugManager.Instance == null)
        {
            Debug.LogError ("ItemIcon.CreateForType before AugManager is ready!");
            Debug.Break ();
        }

        Augment augment = AugManager.Instance.UniqueAugmentForType (inType);
        ItemIcon icon = CreateForItem (augment, inParent, true, inHideStack);
        icon.gameObject.name = "Icon Def" + augment.ToString ();
        // Type icons cannot be dragged. GetComponent assumes the prefab carries a UIDragDropItem.
        icon.gameObject.GetComponent<UIDragDropItem> ().enabled = false;
        
        if ( inType == AugType.none )
        {
            icon.mainWidget.alpha = 0.1f;
        }

        return icon;
    }

    /// <summary>
    /// The fields must be set before UpdateWidgets, because it reads readOnlyAugment,
    /// cachedHideStack and useIconVariant. The collider is switched off, so the icon ignores input
    /// until SetNotifyIconContainer or SetNotifyChestBase turns it back on.
    /// </summary>
    public static ItemIcon CreateForItem (Augment inAugment, Transform inParent, bool isDefault = false, bool inHideStack = false, bool showTotalOnly = false, bool inUseIconVariant = false)
    {
        ItemIcon icon = AugManager.Instance.GetDefaultIcon ();

        icon.isDefaultIcon = isDefault;
        icon.readOnlyAugment = inAugment;
        icon.cachedHideStack = inHideStack;
        icon.initialised = true;
        icon.useIconVariant = inUseIconVariant;

        icon.UpdateWidgets (showTotalOnly);
        icon.Select (false);

        if (icon.myCollider != null)
        {
            icon.myCollider.gameObject.SetActive (false);
        }

        // The local transform is reset after reparenting, so the icon sits at the parent's origin
        // with unit scale whatever its earlier world transform was.
        icon.transform.parent = inParent;
        icon.transform.localPosition = Vector3.zero;
        icon.transform.localEulerAngles = Vector3.zero;
        icon.transform.localScale = Vector3.one;
        icon.name = "Icon Inst " + inAugment.ToString ();

        return icon;
    }

    /// <summary>
    /// Picks one of three display modes in priority order: no count when the stack is hidden, the
    /// max stack is 1 or the type is NONE; a wide label for cash; otherwise a count label with a
    /// fill bar. Call it again after actualStackSize changes to refresh the icon.
    /// </summary>
    public void UpdateWidgets (bool inTotalOnly = false)
    {
        ItemIcon i = this;

        if (cachedHideStack || readOnlyAugment.maxStackSize == 1 || readOnlyAugment.myType == AugType.none)
        {
            i.stackLabel.gameObject.SetActive (false);
            i.stackSlider.gameObject.SetActive (false);
            i.wideLabel.gameObject.SetActive (false);
            i.wideBackground.gameObject.SetActive (false);
        }
        else if (readOnlyAugment.isCash)
        {
            i.stackLabel.gameObject.SetActive (false);
            i.stackSlider.gameObject.SetActive (false);
            i.wideLabel.gameObject.SetActive (true);
            i.wideBackground.gameObject.SetActive (true);

            // Uses "n" format with zero decimals and the culture's group separators, so 12500
            // shows as "12,500" in en-US.
            i.wideLabel.text = string.Format ("{0:n00}", readOnlyAugment.actualStackSize);
            i.wideBackground.gameObject.SetActive (true);
        }
        else
        {
            i.stackLabel.text = readOnlyAugment.actualStackSize + string.Empty;
            // The float casts avoid integer division, which would give 0 for any partial stack.
            // Examples: 3 of 200 is 0.015, raised to 0.025 so a sliver of bar still shows; 250 of
            // 200 is capped at 1.
            i.stackSlider.value = Mathf.Clamp ((float) readOnlyAugment.actualStackSize / (float) readOnlyAugment.maxStackSize, 0.025f, 1f);
            i.stackLabel.gameObject.SetActive (true);
            i.stackSlider.gameObject.SetActive (true);
            i.wideLabel.gameObject.SetActive (false);
            i.wideBackground.gameObject.SetActive (false);
        }

        // Chooses between the type's two sprite-name mappings.
        if ( useIconVariant )
        {
            itemSprite.spriteName = readOnlyAugment.myType.iconName();
        }
        else
        {
            itemSprite.spriteName = readOnlyAugment.myType.GetSpriteName ();
        }
    }

    /// <summary>
    /// Always activates the day widget. The text can hold NGUI colour and bold markup. When
    /// showFillLabel is set, the fill sprite is shown at once, but its fill tween is started later
    /// by the coroutine.
    /// </summary>
    public void ShowDayLabel (string inString, bool showBackground = true, bool showFillLabel = false)
    {
        dayWidget.gameObject.SetActive (true);
        dayBackground.gameObject.SetActive (showBackground);
        daySelection.gameObject.SetActive (showFillLabel);
        dayLabel.text = inString;

        if (showFillLabel)
        {
            StartCoroutine(CoShowDaySelection());
                
        }
    }

    /// <summary>
    /// WaitForSeconds uses scaled time. If the icon is deactivated before the delay ends, the
    /// coroutine stops and the fill tween never plays.
    /// </summary>
    public IEnumerator CoShowDaySelection()
    {
        yield return new WaitForSeconds(1.86f);
        daySelection.GetComponent<TweenFill>().PlayForward();
    }

    public void HideOverlay ()
    {
        overlayWidget.gameObject.SetActive (false);
    }

    /// <summary>
    /// Activates both the overlay widget and its sprite, because HideOverlay deactivates only the
    /// widget.
    /// </summary>
    public void SetOverlay (Icon inIcon, bool inShowBackground = true)
    {
        overlayWidget.gameObject.SetActive (true);
        overlaySprite.gameObject.SetActive (true);

        overlaySprite.spriteName = inIcon.spriteName ();
        overlayBackground.gameObject.SetActive (inShowBackground);
    }

    /// <summary>
    /// A claimed challenge tints the background orange at 70% alpha. A complete but unclaimed
    /// challenge starts the flash. Any other state changes nothing, so colours from earlier calls
    /// remain.
    /// </summary>
    public void ColorBasedOnChallenge (Challenge inChallenge, bool isDaily)
    {
        ChallengeState state = inChallenge.GetChallengeState (isDaily);

        if (state == ChallengeState.claimed)
        {
            Color c = new Color (1, 0.25f, 0);
            c.a = 0.7f;

            backgroundSprite.color = c;
        }
        else if (state == ChallengeState.complete_unclaimed)
        {
            FlashBackground (true);
        }
    }

    /// <summary>
    /// Mirrors the value passed in the last FlashBackground call; the property exposes it
    /// read-only.
    /// </summary>
    public bool flashingBackground = false;
    public bool isFlashingBackground
    {
        get
        {
            return flashingBackground;
        }
    }

    /// <summary>
    /// Turning the flash on enables the background's TweenColor and plays it forward. Turning it
    /// off rewinds the tween to its start colour before disabling it, so the sprite does not stay
    /// frozen on a mid-flash colour.
    /// </summary>
    public void FlashBackground (bool inVal)
    {
        flashingBackground = inVal;

        if (inVal)
        {
            backgroundSprite.GetComponent<TweenColor>().enabled = true;
            backgroundSprite.GetComponent<TweenColor>().PlayForward();
        }
        else
        {
            backgroundSprite.GetComponent<TweenColor>().ResetToBeginning();
            backgroundSprite.GetComponent<TweenColor>().enabled = false;
        }
    }

    /// <summary>
    /// Reads the reward state for the given index from RewardManager. Today's entry shows a bold
    /// orange day number with a background and an animated fill. Other days show a plain number,
    /// then missed, skipped or collected entries are greyed to half alpha and their label is
    /// replaced by a cross or a tick. Day numbers are augIndex + 1, so index 0 reads "1".
    /// </summary>
    public void ColorForReward (int augIndex, bool isBonus, bool isToday)
    {
        RewardState state = isBonus ? RewardManager.Instance.GetBonusRewardState (augIndex) : RewardManager.Instance.GetDailyRewardState (augIndex); 

        if ( isBonus )
        {
            Debug.DebugBreak ();
        }

        if ( isToday )
        {            
            if (!isBonus)
            {
                ShowDayLabel ("[b][FF6600]" + (augIndex + 1), true, true);
            }
        }
        else
        {
            if (!isBonus)
            {
                ShowDayLabel ("[b]" + (augIndex + 1), false, false);
            }

            // A bonus entry counts as skipped when it is before the current calendar day and can
            // no longer be completed. For example, with the current day 5, index 2 and state
            // notCompletable, skipped is true.
            bool skipped = augIndex < SaveDataManager.Instance.playerAnalytics.currentDayOfCalendar && isBonus && state == RewardState.notCompletable;
            if ( state == RewardState.missed || skipped )
            {
                itemSprite.color = new Color (0.5f, 0.5f, 0.5f, 0.5f);

                if ( skipped )
                {
                    ShowDayLabel ("[FF2200]:cross:", false, false);
                }
                else
                {
                    ShowDayLabel ("[FF2200]:cross:", false, false);
                }
            }
            
            if ( state == RewardState.collected )
            {
                itemSprite.color = new Color (0.5f, 0.5f, 0.5f, 0.5f);

                ShowDayLabel ("[FF2200]:tick:", false, false);
            }
        }
    }

    #region CrapIDontWannaDeal.
    /// <summary>
    /// Removes the main widget's anchors, so NGUI no longer repositions it while a tween writes
    /// transform.position; initTween calls this for that reason.
    /// </summary>
    public void ClearAnchors ()
    {
        mainWidget.SetAnchor (null);
    }
    #endregion

    #region TWEENS

    /// <summary>
    /// The icon grows from scale 0 to 1 and fades in from alpha 0 to 1 while moving from the start
    /// to the finish position along the chest curves. LerpUnclamped lets curve values above 1
    /// overshoot the target.
    /// </summary>
    public void TweenFromChest (Vector3 inStartPos, Vector3 inFinishPos, TweenCallback inCallback)
    {
        if ( !initTween (inStartPos, inFinishPos, 0, 1f, 0f, 1f, inCallback) )
        {
            return;
        }

        myTweenType = TweenType.Chest;

        StartCoroutine (TweenUpdate ());

        SoundManager.Instance.PlaySound (SoundID.swoosh);
    }

    public void TweenToInventory ( TweenCallback inCallback)
    {
        // The fallback target, 20 units right and 800 up, is used when there is no PopupManager.
        Vector3 invButtonPos = transform.position + (Vector3.right * 20f) + (Vector3.up * 800f);

        if ( PopupManager.Instance != null )
        {
            invButtonPos = PopupManager.Instance.inventoryButton.transform.position;
        }

        // The icon shrinks from 1 to 0 and fades out on its way to the button. TweenUpdate
        // destroys the icon when this tween ends, so callers must not keep the reference.
        if ( !initTween (transform.position, invButtonPos, 1f, 0f, 1f, 0f, inCallback) )
        {
            return;
        }

        myTweenType = TweenType.Inventory;
        StartCoroutine (TweenUpdate ());

        SoundManager.Instance.PlaySound (SoundID.swoosh);
    }

    /// <summary>
    /// Start and target positions are equal, so only scale and alpha change. The scale and alpha
    /// arguments match the pop-in, but PopOut reads the pop-in curves at 1 - t, so the pop-in plays
    /// backwards.
    /// </summary>
    public void TweenScaleOut (TweenCallback inCallback)
    {
        if ( !initTween (transform.position, transform.position, 0, 1f, 0f, 1f, inCallback) )
        {
            return;
        }

        myTweenType = TweenType.PopOut;

        StartCoroutine (TweenUpdate ());
    }

    public void TweenScaleIn (TweenCallback inCallback)
    {
        if ( !initTween (transform.position, transform.position, 0, 1f, 0f, 1f, inCallback) )
        {
            return;
        }

        myTweenType = TweenType.PopIn;

        StartCoroutine (TweenUpdate ());

        SoundManager.Instance.PlaySound (SoundID.fancy2);
    }

    /// <summary>
    /// Tween state written by initTween and advanced by TweenUpdate.
    /// </summary>
    public float timePassed = 0f;
    public float clampedTweenTime = 0f;
    public TweenCallback myTweenCallback = null;
    public float startX = 0f;
    public float startY = 0f;
    public float startZ = 0f;
    public float targX = 0f;
    public float targY = 0f;
    public float targZ = 0f;

    #region LotsOfCurves.
    /// <summary>
    /// Each curve maps normalized time to an interpolation factor for one channel. The curves are
    /// set in the inspector.
    /// </summary>
    public AnimationCurve chestTweenXCurve;
    public AnimationCurve chestTweenYCurve;
    public AnimationCurve chestTweenZCurve;
    public AnimationCurve chestTweenAlphaCurve;
    public AnimationCurve chestTweenScaleCurve;

    public AnimationCurve inventoryTweenXCurve;
    public AnimationCurve inventoryTweenYCurve;
    public AnimationCurve inventoryTweenZCurve;
    public AnimationCurve inventoryTweenAlphaCurve;
    public AnimationCurve inventoryTweenScaleCurve;

    /// <summary>
    /// Used by both PopIn and PopOut.
    /// </summary>
    public AnimationCurve popinTweenXCurve;
    public AnimationCurve popinTweenYCurve;
    public AnimationCurve popinTweenZCurve;
    public AnimationCurve popinTweenAlphaCurve;
    public AnimationCurve popinTweenScaleCurve;
    #endregion

    /// <summary>
    /// Returns false without changing anything when isTweening is set. Callers set myTweenType and
    /// start TweenUpdate only after this returns true.
    /// </summary>
    public bool initTween (Vector3 inStart, Vector3 inTarg, float inStartScale, float inTargScale, float inStartAlpha, float inTargAlpha, TweenCallback inCallback)
    {
        if ( isTweening )
        {
            Debug.LogError ("Already tweening!");
            return false;
        }

        this.startX = inStart.x;
        this.startY = inStart.y;
        this.startZ = inStart.z;

        this.targX = inTarg.x;
        this.targY = inTarg.y;
        this.targZ = inTarg.z;

        startScale = inStartScale;
        targScale = inTargScale;
        startAlpha = inStartAlpha;
        targAlpha = inTargAlpha;

        ClearAnchors ();

        timePassed = 0f;
        clampedTweenTime = 0f;
        myTweenCallback = inCallback;
        isTweening = true;

        return true;
    }

    /// <summary>
    /// Spawns a yellow spark 0.5 units from the point toward the UI camera, facing along the
    /// camera-to-point line. For example, with the camera at z = -10 and the point at the origin,
    /// dir is (0,0,1) and the spark sits at z = -0.5. It is kept when returning to the main menu.
    /// </summary>
    public void DoEffect ( Vector3 inPosition )
    {
        ParticleBase p = ParticleManager.Instance.SpawnParticle (ExplosionGraphics.MenuSpark_Yellow, Vector3.zero);
        Vector3 camPos = LastUICam.Instance.transform.position;

        Vector3 dir = (inPosition - camPos).normalized;

        p.transform.position = inPosition + (dir * -0.5f);
        p.transform.localScale = Vector3.one * 0.05f;
        p.transform.forward = dir;
        p.gameObject.layer = (int) Layer.AugGraphics;
        p.destroyOnMainMenu = false;
    }

    /// <summary>
    /// Waits for the end of a frame before each step. It uses unscaled time, so tweens still run
    /// when Time.timeScale is 0. The step that brings clampedTweenTime to 1 still applies the final
    /// values before the loop exits.
    /// </summary>
    public IEnumerator TweenUpdate ()
    {
        yield return new WaitForEndOfFrame ();

        while (clampedTweenTime < 1)
        {
            yield return new WaitForEndOfFrame ();

            timePassed += Time.unscaledDeltaTime;

            if ( myTweenType == TweenType.PopIn ) // Hack to make the PopIn move faster.
            {
                timePassed += Time.unscaledDeltaTime;
            }

            clampedTweenTime = Mathf.Clamp01 (timePassed / tweenDuration);

            // Placeholders; the branch that matches myTweenType overwrites them.
            float xVal = 0.5f;
            float yVal = 0.5f;
            float zVal = 0.5f;
            float sVal = 0.5f;
            float aVal = 0.5f;



            if ( myTweenType == TweenType.Inventory )
            {
                xVal = Mathf.Lerp (startX, targX, inventoryTweenXCurve.Evaluate (clampedTweenTime));
                yVal = Mathf.Lerp (startY, targY, inventoryTweenYCurve.Evaluate (clampedTweenTime));
                zVal = Mathf.Lerp (startZ, targZ, inventoryTweenZCurve.Evaluate (clampedTweenTime));

                // Inventory uses clamped Lerp, so the curves cannot overshoot. The depth is held
                // at startZ.
                zVal = startZ;
                sVal = Mathf.Lerp (startScale, targScale, inventoryTweenScaleCurve.Evaluate (clampedTweenTime));
                aVal = Mathf.Lerp (startAlpha, targAlpha, inventoryTweenAlphaCurve.Evaluate (clampedTweenTime));
            }

            if ( myTweenType == TweenType.Chest )
            {
                xVal = Mathf.LerpUnclamped (startX, targX, chestTweenXCurve.Evaluate (clampedTweenTime));
                yVal = Mathf.LerpUnclamped (startY, targY, chestTweenYCurve.Evaluate (clampedTweenTime));
                zVal = Mathf.LerpUnclamped (startZ, targZ, chestTweenZCurve.Evaluate (clampedTweenTime));
                sVal = Mathf.LerpUnclamped (startScale, targScale, chestTweenScaleCurve.Evaluate (clampedTweenTime));
                aVal = Mathf.LerpUnclamped (startAlpha, targAlpha, chestTweenAlphaCurve.Evaluate (clampedTweenTime));
            }

            if ( myTweenType == TweenType.PopIn )
            {
                xVal = Mathf.LerpUnclamped (startX, targX, popinTweenXCurve.Evaluate (clampedTweenTime));
                yVal = Mathf.LerpUnclamped (startY, targY, popinTweenYCurve.Evaluate (clampedTweenTime));
                zVal = Mathf.LerpUnclamped (startZ, targZ, popinTweenZCurve.Evaluate (clampedTweenTime));
                sVal = Mathf.LerpUnclamped (startScale, targScale, popinTweenScaleCurve.Evaluate (clampedTweenTime));
                aVal = Mathf.LerpUnclamped (startAlpha, targAlpha, popinTweenAlphaCurve.Evaluate (clampedTweenTime));
            }

            if ( myTweenType == TweenType.PopOut )
            {
                xVal = Mathf.LerpUnclamped (startX, targX, popinTweenXCurve.Evaluate (1f - clampedTweenTime));
                yVal = Mathf.LerpUnclamped (startY, targY, popinTweenYCurve.Evaluate (1f - clampedTweenTime));
                zVal = Mathf.LerpUnclamped (startZ, targZ, popinTweenZCurve.Evaluate (1f - clampedTweenTime));
                sVal = Mathf.LerpUnclamped (startScale, targScale, popinTweenScaleCurve.Evaluate (1f - clampedTweenTime));
                aVal = Mathf.LerpUnclamped (startAlpha, targAlpha, popinTweenAlphaCurve.Evaluate (1f - clampedTweenTime));
            }

            transform.position = new Vector3 (xVal, yVal, zVal);
            transform.localScale = Vector3.one * sVal;
            mainWidget.alpha = aVal;
        }

        isTweening = false;

        if ( clampedTweenTime >= 1f )
        {
            // The callback runs before the inventory cleanup, while the icon still exists.
            if ( myTweenCallback != null )
            {
                myTweenCallback ();
            }

            if ( myTweenType == TweenType.Inventory )
            {
                if ( InventoryButtonSurrogate.Instance != null )
                {
                    InventoryButtonSurrogate.Instance.Pulse ();
                    SoundManager.Instance.PlaySound (SoundID.fancy2);
                }
                DoEffect (new Vector3 (targX, targY, targZ));

                // Unity's overloaded equality treats a destroyed object as null, so this check
                // copes with a callback that already destroyed the icon. DestroyImmediate removes
                // the icon in the same frame.
                if ( this != null && this.gameObject != null )
                {
                    DestroyImmediate (this.gameObject);
                }
            }
        }
    }
    #endregion

    /// <summary>
    /// initialised is set by CreateForItem. isSelected follows the last Select call.
    /// </summary>
    public bool initialised = false;
    public bool isSelected = false;
    public bool cachedHideStack = false;
    public bool useIconVariant = false;
    public bool isTweening = false;
    public TweenType myTweenType = TweenType.None;

    
    #region SELECT.
    /// <summary>
    /// Shows or hides the highlight. Depending on the flag, it also adds or removes the centering
    /// components. Deselecting clears any linked header.
    /// </summary>
    public void Select (bool inSelect, bool modifyCenterComponent = MODIFY_CENTER_COMPONENT)
    {
        isSelected = inSelect;

        if ( highlightSprite != null )
        {
            highlightSprite.gameObject.SetActive (inSelect);
        }
        else
        {
            Debug.LogError ("Why is my highlight sprite dead?");
        }

        if (modifyCenterComponent)
        {
            if ( inSelect )
            {
                AddCenterComponent ();
            }
            else
            {
                RemoveCenterComponent ();
            }
        }

        if (!inSelect && linkedheader != null)
        {
            linkedheader.Clear ();
        }
    }

    public void AddCenterComponent ()
    {
    }

    /// <summary>
    /// Destroys UICenterOnChild and UICenterOnClick at once, so they stop acting in the current
    /// frame rather than at the end of it.
    /// </summary>
    public void RemoveCenterComponent ()
    {
        UICenterOnChild cc = gameObject.GetComponent<UICenterOnChild> ();

        if ( cc != null )
        {
            DestroyImmediate (cc);
        }

        UICenterOnClick dc = GetComponent<UICenterOnClick> ();

        if ( dc != null )
        {
            DestroyImmediate (dc);
        }
    }
    #endregion

    #region NOTIFY.
    public HeaderTemplate linkedheader = null;

    public Challenge linkedChallenge;

    public Augment readOnlyAugment;

    /// <summary>
    /// Any of the three receivers can be set at the same time. OnClick notifies each one in turn
    /// and plays the click sound once per receiver, so two receivers play it twice.
    /// </summary>
    public System.Action<ItemIcon> clickAction = null;
    public IconContainer notifyIconContainer = null;
    public ChestBase notifyChest = null;

    /// <summary>
    /// Re-enables the collider that CreateForItem disabled, so NGUI delivers click, press and drag
    /// events to this icon.
    /// </summary>
    public void SetNotifyIconContainer (IconContainer inNotifyGameObject)
    {
        notifyIconContainer = inNotifyGameObject;

        if ( myCollider != null )
        {
            myCollider.gameObject.SetActive (true);
        }
    }

    public void SetNotifyChestBase (ChestBase inRewardChest)
    {
        notifyChest = inRewardChest;

        if ( myCollider != null )
        {
            myCollider.gameObject.SetActive (true);
        }
    }

    public void OnClick ()
    {
        if ( clickAction != null )
        {
            clickAction (this);
             SoundManager.Instance.PlaySound (SoundID.assrifle_empty);
        }

        if ( notifyIconContainer != null )
        {
            notifyIconContainer.IconClicked (this);
            SoundManager.Instance.PlaySound (SoundID.assrifle_empty);
        }

        if ( notifyChest != null )
        {
            notifyChest.IconClicked (this);
            SoundManager.Instance.PlaySound (SoundID.assrifle_empty);
        }
    }

    /// <summary>
    /// pressValue is true on press down and false on release.
    /// </summary>
    public void OnPress (bool pressValue)
    {
        if ( notifyIconContainer != null )
        {
            notifyIconContainer.IconPressed (this, pressValue);
        }
    }

    /// <summary>
    /// The drag handlers call the container directly, so they assume SetNotifyIconContainer has
    /// been called.
    /// </summary>
    public void OnDragStart ()
    {
        notifyIconContainer.IconDragStart (this);
    }

    public void OnDragOver (GameObject targetObject)
    {
        notifyIconContainer.IconDragOver (this, targetObject);
    }

    public void OnDragOut (GameObject targetObject)
    {
        notifyIconContainer.IconDragOut (this, targetObject);
    }

    public void OnDragEnd ()
    {
        notifyIconContainer.IconDragEnd (this);
    }

    public void OnDrop ()
    {
        notifyIconContainer.IconDrop (this);
    }
    #endregion

    #region BACKGROUND_FUNCS.
    /// <summary>
    /// Toggles the count label and the fill bar together.
    /// </summary>
    public void ShowStack (bool inVal)
    {
        stackLabel.gameObject.SetActive (inVal);
        stackSlider.gameObject.SetActive (inVal);
    }

    /// <summary>
    /// Toggles the count label and the wide background.
    /// </summary>
    public void ShowWideStack (bool inVal)
    {
        stackLabel.gameObject.SetActive (inVal);
        wideBackground.gameObject.SetActive (inVal);
    }

    public void ShowBackground (bool inVal)
    {
        backgroundSprite.gameObject.SetActive (inVal);
    }

    public void ShowForeground (bool inVal)
    {
        itemSprite.gameObject.SetActive (inVal);
    }
    #endregion

    #region LAYOUTSHIT.

    /// <summary>
    /// Makes the width follow the height to keep the aspect ratio; Squash lets both change freely.
    /// </summary>
    public void SetBasedOnHeight ()
    {
        mainWidget.keepAspectRatio = UIWidget.AspectRatioSource.BasedOnHeight;
    }

    public void Squash ()
    {
        mainWidget.keepAspectRatio = UIWidget.AspectRatioSource.Free;
    }

    /// <summary>
    /// Stretches the widget between the edges of two transforms: top and bottom from vertTransform,
    /// left and right from horzTransform, each inset by the padding. For example, with padding 4
    /// the top edge sits 4 units below vertTransform's top.
    /// </summary>
    public void ExpandToGrid (Transform horzTransform, Transform vertTransform, float inPadding = 0f)
    {
        mainWidget.topAnchor.Set (vertTransform, 1f, -inPadding);
        mainWidget.bottomAnchor.Set (vertTransform, 0f, inPadding);

        mainWidget.leftAnchor.Set (horzTransform, 0f, inPadding);
        mainWidget.rightAnchor.Set (horzTransform, 1f, -inPadding);

        mainWidget.SwitchToPercentBased ((int) inPadding);
        mainWidget.UpdateAnchors ();
        mainWidget.ResetAndUpdateAnchors ();
    }

    /// <summary>
    /// Reparents the icon and anchors it to 1% to 99% of the parent on each axis, which fills the
    /// parent with a small margin. Position comes from the anchors, and the method returns the icon
    /// so calls can be chained.
    /// </summary>
    public ItemIcon ParentTo (Transform inParent)
    {
        transform.parent = inParent.transform;
        transform.localEulerAngles = Vector3.zero;
        transform.localScale = Vector3.one;

        mainWidget.SetAnchor (inParent);
        mainWidget.topAnchor.Set (0.99f, 0f);
        mainWidget.bottomAnchor.Set (0.01f, 0f);

        mainWidget.leftAnchor.Set (0.01f, 0f);
        mainWidget.rightAnchor.Set (0.99f, 0f);
        mainWidget.UpdateAnchors ();

        return this;
    }
    #endregion
}
