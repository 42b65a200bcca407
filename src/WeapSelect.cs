/*
 * Runs the armory screen: it spawns one gun on the menu, orbits a camera around it, and lets the
 * player focus one upgrade part at a time to preview higher tiers. OnEnable picks which gun to
 * show from the static hand-off fields, SetGun spawns it, and SetFocus switches between the
 * whole-gun view (focusType COUNT) and a single part, starting and stopping the surrounding
 * widgets. Most state changes only set everythingIsDirty; Update then refreshes labels, buttons
 * and widgets with that flag and clears it at the end of the frame. UpdateAnimations moves the
 * camera every frame from orbitRadians, panAngle and the focused part.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

using System;
using Uniject;
public class WeapSelect : MonoBehaviour
{
	// static persistent information brought in from previous scenes
    public static MinStats pendingMinStats;
    /// <summary>
    /// One-shot flag read in OnEnable: when set, it is cleared and the screen opens straight into
    /// weapon selection for slot 0.
    /// </summary>
    public static bool pendingUpgradeMessage = false;

    /// <summary>
    /// COUNT, an empty string and -1 mean no auto focus. The shop hand-off in BuyWeaponClicked
    /// fills these, OnEnable and SetGun use them once, and SetFocus clears them at its end.
    /// </summary>
    public static UpgradeType autoFocusType = UpgradeType.COUNT;
    public static string autoFocusWeapon = string.Empty;
    public static int autoFocusTier = -1;

    public static void ClearAutoFocusParams()
    {
        autoFocusType = UpgradeType.COUNT;
        autoFocusWeapon = string.Empty;
        autoFocusTier = -1;
    }

    public static WeapSelect Instance;

    // set in editor
    public UpgradeWidget upgradeWidget;
    public WeaponTypeWidget weaponTypeWidget;
    public BasicSpringWidget playButton;
    public BasicSpringWidget buyButton;
    public BasicSpringWidget bottomWidget;
    public InfoWidget infoWidget;
    public MinStatsWidget minStatsWidget;

    [HeaderAttribute("Public Members")]
    public UILabel buyButtonLabel;
    public UITexture previewTextWidget;
    public UITexture ownedTextWidget;
    public UIWidget leftbutton;
    public UIWidget rightButton;
    public UIWidget unFocusLeft;
    public UIWidget unFocusRight;
    public UILabel mainTitleLabel;
    public Transform foregroundPanel;
    public Transform backgroundPanel;
    /// <summary>
    /// Cloned once per UpgradeType in SpawnLabels, so spawnedLabels and spawnedPanels are indexed
    /// by the UpgradeType value.
    /// </summary>
    public UpgradeLabel prototypeLabel;             // this label gets cloned, upgraded to an upgrade and added to the spawnedLabels array
    public UIWidget slideyWidget;
    public WeaponUpgradeButton prototypeButton;
    /// <summary>
    /// Radians of orbit per pixel of horizontal drag, after the drag is clamped to 50 pixels.
    /// </summary>
    public float dragSpeedX4 = 0.0034f;
    public float dragSpeedY4 = 0.024f;
    public float defaultCamPosX2 = 1.04f;
    public float defaultCamPosY2 = 0.49f;
    public Camera myCamera;
    public Transform previewSpawnPoint;             // not even sure we use this anymore. Weapons might just be within acollider bounds.
    public Transform[] weaponSpawnPoints = new Transform[2];
    /// <summary>
    /// Radians around the weapon's rotational centre. At 0 the camera sits on the centre's +X side,
    /// because UpdateAnimations places it at (cos, 0, sin) times the orbit distance.
    /// </summary>
    public float orbitRadians = 0;  // pass into cos/sin to get ROTATION around current target     (Vertical, around Y)
    /// <summary>
    /// Raw height offset in world units added to the camera's orbit position, kept within
    /// panMin..panMax by OnDragFromChain.
    /// </summary>
    public float panAngle = 0;   // angle to turn UP and DOWN                                      (horizontal, around X-Z plane
    public float panMax = 1;
    public float panMin = -1;
    public float autoRotateTimer1 = 1.6f;
    public float cameraLerpSpeed = 2;
    public float cameraRotationSpeed = 4;
    public float labelScaleFactor1 = 0.2f;

    [HeaderAttribute("Debug (ReadOnly)")]
    public List<UpgradeLabel> spawnedLabels = new List<UpgradeLabel>();
    public List<UIPanel> spawnedPanels = new List<UIPanel>();
    public List<WeaponUpgradeButton> spawnedButtons = new List<WeaponUpgradeButton>();
    public Weapon spawnedWeapon;
    /// <summary>
    /// Signed horizontal drag from the last swipe, clamped to ±50. It scales auto rotation, so the
    /// gun keeps drifting in the direction and at the pace of the last swipe.
    /// </summary>
    public float 		lastDragSpeed = 1;
    public bool 		aWeaponIsCurrentlySpawned = false;
    public State 		currentState;
    public enum State
    {
        not_initialised,
        ownedOrPreview,
        selectingWeapons,
    }

    /// <summary>
    /// COUNT stands for the whole-gun view; any other value is the one part the camera and upgrade
    /// buttons are focused on.
    /// </summary>
    public UpgradeType _focusType = UpgradeType.COUNT;
    public UpgradeType focusType
    {
        get { return _focusType; }
        set 
        {
            _focusType = value;
        }
    }

    public bool hasSlidTheSlideyBit = false;
    /// <summary>
    /// Runs the shrinking animation only once per component lifetime, the first time a part is
    /// focused.
    /// </summary>
    public void SlideTheUpgradeSelector()
    {
        if (hasSlidTheSlideyBit)
            return;
        hasSlidTheSlideyBit = true;
        StartCoroutine(Co_SlideTheSlideyBit());
    }
    /// <summary>
    /// Shrinks the widget by twice its own width per second, so it slows as it narrows. For
    /// example, 400 wide at 0.016 s per frame loses 12.8 in the first frame. Once it is 32 or less,
    /// it snaps to 0 and is deactivated.
    /// </summary>
    public IEnumerator Co_SlideTheSlideyBit()
    {
        float wWidth = slideyWidget.width;

        while (slideyWidget.width > 32)
        {
            wWidth -= slideyWidget.width * Time.deltaTime * 2;
            slideyWidget.width = (int)wWidth;
            yield return new WaitForEndOfFrame();
        }
        slideyWidget.width = 0;
		slideyWidget.gameObject.SetActive(false);
    }

    public bool hasSpawnedLabels = false;
    /// <summary>
    /// Guarded so the labels are cloned only once per component lifetime, even though SetGun and
    /// UpdateLabels both call it.
    /// </summary>
    public void SpawnLabels()
    {
        if (hasSpawnedLabels)
            return;
        hasSpawnedLabels = true;
        for (int i = 0; i < (int)UpgradeType.COUNT; i++)
        {
            UpgradeType thisType = (UpgradeType)i;

            GameObject newObject = GameObject.Instantiate(prototypeLabel.gameObject) as GameObject;
            newObject.transform.parent = prototypeLabel.transform.parent;
            // Each clone is offset one local unit to the right of the prototype per index.
            newObject.transform.localPosition = prototypeLabel.transform.localPosition + (Vector3.right * i);
            newObject.transform.localScale = prototypeLabel.transform.localScale;
            newObject.transform.localEulerAngles = prototypeLabel.transform.localEulerAngles;
            UpgradeLabel label = newObject.GetComponent<UpgradeLabel>();
            spawnedPanels.Add(newObject.GetComponent<UIPanel>());
            spawnedLabels.Add(label);
            // The button inside each label remembers its type, so a click on it can report which
            // part was picked.
            label.mainWidget.GetComponent<WeaponUpgradeButton>().myType = thisType;
            label.name = "Upgrade [" + i + "] " + thisType;
            label.SetType(thisType);
            label.gameObject.SetActive(true);
        }
        // The prototype is hidden only after cloning, because clones of an inactive object start
        // inactive; each clone is reactivated above.
        prototypeLabel.gameObject.SetActive(false);

    }

    public bool everythingIsDirty = false;
    /// <summary>
    /// Does nothing unless a state change marked the screen dirty. It lays the buttons out in a row
    /// and, when a part is focused, opens a gap around the focused button and places the arrow
    /// buttons.
    /// </summary>
    public void Updatebuttons()
    {
        if (!everythingIsDirty)
            return;

        int focusIndex = (int)focusType;

        for (int i = 0; i < (int)UpgradeType.COUNT; i++)
        {
            UpgradeType thisType = (UpgradeType)i;
            // ACTUAL is the owned tier and PREVIEW the tier being shown. The last Refresh argument
            // marks the focused button when its preview is above its owned tier.
            int thisTier = currentWeapon.UpgradeForType(thisType).GetUpgradeTier(StatType.ACTUAL);
            int thisPreviewTier = currentWeapon.UpgradeForType(thisType).GetUpgradeTier(StatType.PREVIEW);

            int max = currentWeapon.UpgradeForType(thisType).maxUpgrades;

            spawnedButtons[i].Refresh(
                thisType,
                focusType,
                thisTier,
                thisPreviewTier,
                max,
                thisPreviewTier > thisTier && thisType == focusType);

            // Every button is first reset to its base slot, one button width plus buttonSpacing
            // apart, so the focus offsets below never build up over repeated refreshes.
            spawnedButtons[i].transform.localPosition = prototypeButton.transform.localPosition +
                ((prototypeButton.mainWidget.width + buttonSpacing) * i * Vector3.right);
            
            // Buttons move away from the focused one by half a width per index of distance. With
            // width 100, spacing 10 and focus on 2: button 0 goes from 0 to -100, button 1 from
            // 110 to 60, button 2 stays at 220, and button 3 goes from 330 to 380.
            if (isFocused)
            {
                if (i < focusIndex)
                {
                    float takeaway = (focusIndex - i);
                    spawnedButtons[i].transform.localPosition -= (Vector3.right * prototypeButton.mainWidget.width * 0.5f * takeaway);
                }
                if (i > focusIndex)
                {
                    float delta = (i - focusIndex);
                    spawnedButtons[i].transform.localPosition += (Vector3.right * prototypeButton.mainWidget.width * 0.5f * delta);
                }
            }
        }

        if (isFocused)
        {
			// turn arrows on/off
			bool shouldShowLeftButton = (focusIndex > 0);
			leftbutton.gameObject.SetActive(shouldShowLeftButton);
			unFocusLeft.gameObject.SetActive(false);

			// Puts the left arrow 16 units plus half its width to the left of the focused button's
			// origin.
			leftbutton.transform.localPosition = spawnedButtons[focusIndex].transform.localPosition - Vector3.right * (leftbutton.width/2 + 16);

			bool shouldShowRightButton = (focusIndex < (int)UpgradeType.COUNT - 1);
			rightButton.gameObject.SetActive(shouldShowRightButton);
			unFocusRight.gameObject.SetActive(false);


            // Puts the right arrow past the focused button's full width, using the left arrow's
            // width for the half-width term. The unfocus arrow is placed on top of it but kept
            // hidden.
            rightButton.transform.localPosition = spawnedButtons[focusIndex].transform.localPosition + Vector3.right * (leftbutton.width / 2 + 16 + spawnedButtons[focusIndex].mainWidget.width);
            unFocusRight.transform.localPosition = rightButton.transform.localPosition;
        }
		else
		{
			leftbutton.gameObject.SetActive(false);
			unFocusLeft.gameObject.SetActive(false);
			rightButton.gameObject.SetActive(false);
			unFocusRight.gameObject.SetActive(false);
		}

    }
    public float buttonSpacing = 10f;
    public bool hasSpawnedButtons = false;
    /// <summary>
    /// Guarded so the buttons are cloned only once. Until this has run, spawnedButtons is empty, so
    /// the button loops in SetFocus do nothing on the first SetGun.
    /// </summary>
    public void SpawnButtons()
    {
        if (hasSpawnedButtons)
            return;
        hasSpawnedButtons = true;
        for (int i = 0; i < (int)UpgradeType.COUNT; i++)
        {
            GameObject newButton = GameObject.Instantiate(prototypeButton.gameObject) as GameObject;
            newButton.transform.parent = prototypeButton.transform.parent;
            newButton.transform.localPosition = prototypeButton.transform.localPosition + ((prototypeButton.mainWidget.width + buttonSpacing) * i * Vector3.right);
            newButton.transform.localScale = prototypeLabel.transform.localScale;
            newButton.transform.localEulerAngles = prototypeLabel.transform.localEulerAngles;
            WeaponUpgradeButton button = newButton.GetComponent<WeaponUpgradeButton>();
            spawnedButtons.Add(button);
            button.name = "Button [" + i + "] " + (UpgradeType)i;
        }
        prototypeButton.gameObject.SetActive(false);
    }

    /// <summary>
    /// Drag only orbits the camera in the whole-gun view. The x drag is clamped and negated, so a
    /// drag of x = 80 gives -50 and turns orbitRadians by -50 × 0.0034 = -0.17. Vertical drag
    /// raises or lowers panAngle within panMin..panMax.
    /// </summary>
    public void OnDragFromChain(Vector2 inDrag)
    {
        float xDrag = -Mathf.Clamp(inDrag.x, -50, 50);
        if (focusType == UpgradeType.COUNT)
        {
            orbitRadians += (xDrag * dragSpeedX4);
            panAngle = Mathf.Clamp(panAngle-(inDrag.y * dragSpeedY4), panMin, panMax); 

            lastDragSpeed = xDrag;
            lastDraggedTime = Time.unscaledTime;
        }
    }
    public bool isFocused
    {
        get { return focusType != UpgradeType.COUNT; }
    }
    /// <summary>
    /// Measured in unscaled time, so the auto-rotate delay and the camera snapping in
    /// UpdateAnimations are not affected by time scale.
    /// </summary>
    public float timeSinceDrag
    {
        get
        {
            return Time.unscaledTime - lastDraggedTime;
        }
    }
    public bool shouldAutoRotate
    {
        get
        {
            return timeSinceDrag > autoRotateTimer1;
        }
    }
    public float lastDraggedTime = -1;
    /// <summary>
    /// Reads and writes the slot stored on WeaponDetails, so the chosen slot outlives this screen.
    /// </summary>
    public int activeSlot
    {
        get { return WeaponDetails.Instance.activeWeaponSlot;  } 
        set { WeaponDetails.Instance.activeWeaponSlot = value; }
    }
    /// <summary>
    /// Logs an error when no gun is spawned but still returns whatever spawnedWeapon holds.
    /// </summary>
    public Weapon currentWeapon
    {
        get
        {
            if (!aWeaponIsCurrentlySpawned)
                Debug.LogError("Attempt to load current weapon before weapons are spawned!");
            return spawnedWeapon;
        }
    }
    public Transform rotationalCentre
    {
        get { return currentWeapon.rotationalCentre; }
    }
    public Transform rotationalExtent
    {
        get
        {
            if (focusType == UpgradeType.COUNT)
                return currentWeapon.UpgradeForType(focusType).rotationalExtent;
            else
                return currentWeapon.UpgradeForType(focusType).rotationalExtent;
        }
             
    }

    /// <summary>
    /// Reloads the screen from the current WeaponDetails state by running the same path as being
    /// enabled.
    /// </summary>
    public void CB_NeedNewWeapon()
    {
        OnEnable();
    }

	public void OnEnable()
	{
		Instance = this;
		// Cleanup comes first, so the previously shown gun is destroyed before a new one is picked
		// and spawned.
		Cleanup();

        // A gun name left by the shop hand-off takes priority over the active weapon.
        string weaponRecord = string.IsNullOrEmpty(autoFocusWeapon) ? WeaponDetails.Instance.GetActiveWeaponString() : autoFocusWeapon;

		// With mission stats pending, a slot that already holds the preferred weapon type is
		// chosen. Otherwise the highest gun of that type is put in slot 0 and saved as the active
		// weapon.
		if (pendingMinStats != null)
		{
			// First check to see if we have the chosen weapon already owned in one of our slots.
			// That would save us a lot of work...
			if (WeaponDetails.Instance.activeWeaponPrefab(0).myWeaponType == pendingMinStats.preferredWeaponType)
			{
                weaponRecord = WeaponDetails.Instance.activeWeaponPrefab(0).myPayload;
				activeSlot = 0;
				WeaponDetails.Instance.activeWeaponSlot = 0;
			}
            else if (WeaponDetails.Instance.activeWeaponPrefab(1).myWeaponType == pendingMinStats.preferredWeaponType)
			{
                weaponRecord = WeaponDetails.Instance.activeWeaponPrefab(1).myPayload;
				activeSlot = 1;
				WeaponDetails.Instance.activeWeaponSlot = 1;
			}
			else
			{
				weaponRecord = WeaponDetails.Instance.HighestWeaponForType(pendingMinStats.preferredWeaponType);
				activeSlot = 0;
				WeaponDetails.Instance.activeWeaponSlot = 0;
				WeaponDetails.Instance.SetActiveWeaponString(weaponRecord);
			}
		}

        SetGun(weaponRecord);

        if (pendingUpgradeMessage)
        {
            pendingUpgradeMessage = false;
            // Runs after SetGun, because SetState in weapon selection stops the widgets that
            // SetGun has just started.
            SelectWeapon0();
        }
	}
    public void OnDisable()
    {
        pendingMinStats = null;
        Cleanup();
    }
    public bool shouldShowMinStats
    {
        // The requirement counts as met when the two slotted guns together satisfy it, which is
        // not the same as the check on the shown gun alone.
        get { return pendingMinStats != null && !pendingMinStats.isSatisfied(WeaponDetails.Instance.activeWeaponPrefab(0), WeaponDetails.Instance.activeWeaponPrefab(1), StatType.ACTUAL); }
    }

    /// <summary>
    /// Entering weapon selection stops every side widget. Entering ownedOrPreview restarts only the
    /// info and bottom widgets; the rest are started by SetFocus.
    /// </summary>
    private void SetState(State inState)
    {
        currentState = inState;
        if (currentState == State.ownedOrPreview)
        {
            infoWidget.ManualStart(currentWeapon);
            bottomWidget.ManualStart(currentWeapon);
        }
        if (currentState == State.selectingWeapons)
        {
            upgradeWidget.ManualStop();
            playButton.ManualStop();
            buyButton.ManualStop();
            infoWidget.ManualStop();
            bottomWidget.ManualStop();
            minStatsWidget.ManualStop();
        }
    }
    /// <summary>
    /// Returns true and focuses the next part the pending stats still need while any remain.
    /// Otherwise it marks the screen dirty and returns false, so the caller can go on with its
    /// normal flow. First it counts the bought tier for the upgrade challenges, as a kill counts.
    /// </summary>
    public bool UserAppliedUpgrade()
    {
        Stats.Bump(ChallengeType.upgrade_weapons);
        Stats.Instance.CheckCompletion();
        UpgradeType interestType = GetFirstRequiredUpgradeType();
        if (interestType != UpgradeType.COUNT)
        {
            // pretty hacky, but let's just trigger the same flow of events that hapens when we click the upgrade button
            // the goal here being that we trigger this code before the button is actually clicked,
            // so we can scurry round to someone more important than the user to mess around with.
            Debug.Log(" there's still some upgradin' to be doing ");
            SetFocus(interestType);
            return true;
        }
        else
        {
            everythingIsDirty = true;
            return false;
        }
    }


    /// <summary>
    /// Needs pendingMinStats to be non-null. It returns COUNT when the stat is already met or no
    /// affecting upgrade is below 99 percent. Example: damage is unmet and its first upgrade is at
    /// 100 percent while the second is at 40 percent, so the second is returned.
    /// </summary>
    public UpgradeType GetFirstUpgradeTypeForStat(WeaponStat inStat)
    {
        // Some stats are a combination of two upgrades, which perfectly suggest the idea of 'pre-packaged' upgrade trees,
        // where maybe stbilizer-only barrel is an actual upgrade choice that bisects rather than dilutes, but i digress
        bool hasInterest = false;
        UpgradeType interestType = UpgradeType.COUNT;
        if (pendingMinStats.isStatSatisfied(currentWeapon, inStat, StatType.ACTUAL) == false)
        {
            UpgradeType type1 = inStat.GetFirstUpgradeThatAffectsMe();
            if (type1 != UpgradeType.COUNT)
            {
                if (currentWeapon.UpgradeForType(type1).GetUpgradepercent(StatType.ACTUAL) < 0.99f)
                {
                    interestType = type1;
                    hasInterest = true;
                }
            }
            if (!hasInterest)
            {
                UpgradeType type2 = inStat.GetSecondUpgradeThatAffectsMe();
                if (type2 != UpgradeType.COUNT)
                {
                    if (currentWeapon.UpgradeForType(type2).GetUpgradepercent(StatType.ACTUAL) < 0.99f)
                    {
                        interestType = type2;
                        hasInterest = true;
                    }
                }
            }
        }
        return interestType;
    }
    /// <summary>
    /// Checks damage first, then range, then speed, and returns the first upgrade that can still
    /// raise an unmet stat, or COUNT when nothing is pending or nothing can be raised.
    /// </summary>
    public UpgradeType GetFirstRequiredUpgradeType()
    {
        if (pendingMinStats == null)
            return UpgradeType.COUNT;
        {
            UpgradeType interestType = UpgradeType.COUNT;

            // first off, determine if the actual stat ont he firearm is lagging behind in the damage calculation. If so, do this shit immedia
            if (interestType == UpgradeType.COUNT)
                interestType = GetFirstUpgradeTypeForStat(WeaponStat.damage);

            if (interestType == UpgradeType.COUNT)
                interestType = GetFirstUpgradeTypeForStat(WeaponStat.range);
            if (interestType == UpgradeType.COUNT)
                interestType = GetFirstUpgradeTypeForStat(WeaponStat.speed);

            return interestType;
        }
    }

    /// <summary>
    /// SpawnWeapon must run first, because everything after it reads currentWeapon. The camera is
    /// reset to its default orbit and pan for each new gun.
    /// </summary>
    public void SetGun(string inWeaponString, bool setMode=true)
    {
        SpawnWeapon(inWeaponString);        
        previewTextWidget.gameObject.SetActive(!currentWeapon.isOwned);
        ownedTextWidget.gameObject.SetActive(currentWeapon.isOwned);

        everythingIsDirty = true;
        if (setMode)
		    SetState(State.ownedOrPreview);
        orbitRadians = defaultCamPosX2;
        panAngle = defaultCamPosY2;

		// A pending auto focus wins. Otherwise, when setMode is true, an unmet mission stat picks
		// the focus, or the whole-gun view is shown. With setMode false and no auto focus, the
		// previous focusType stays.
		if (autoFocusType != UpgradeType.COUNT)
		{
			SetFocus(autoFocusType);
		}
		else if (setMode)
		{
			if (pendingMinStats != null)
			{
				minStatsWidget.ManualStart(currentWeapon);
                SetFocus(GetFirstRequiredUpgradeType());
			}
			else
			{
				minStatsWidget.ManualStop(false);
				SetFocus(UpgradeType.COUNT);
			}
		}
        // Must come after the new gun is spawned, because it measures that gun's part extents.
        CalculateMaxExtents();

        SpawnLabels();
        SpawnButtons();

        everythingIsDirty = true;
    }
    public float cachedHighestOrbitDistance = 1;
    public float cachedMuzzleDistance = 0;
    /// <summary>
    /// Sets the orbit radius from the part farthest from the rotational centre, using squared
    /// distances that start at 1, so the radius is never below 1. A part 1.5 units away gives
    /// sqrt(2.25) = 1.5; the two additions then make it 2.3. A part with no extent counts as
    /// distance 0.
    /// </summary>
    public void CalculateMaxExtents()
    {
        float largestExtent = 1;
        for (int i = 0; i <= (int)UpgradeType.COUNT; i++)
        {
            WeaponUpgrade upgrade = currentWeapon.UpgradeForType((UpgradeType)i);
            Vector3 center = upgrade.rotationalExtent != null ? upgrade.rotationalExtent.position : currentWeapon.rotationalCentre.position;
            Vector3 rotationalCenter = currentWeapon.rotationalCentre.position;
            float thisSqMagnitude = Vector3.SqrMagnitude(center - rotationalCenter);
            if (thisSqMagnitude > largestExtent)
                largestExtent = thisSqMagnitude;
        }
        cachedHighestOrbitDistance = Mathf.Sqrt(largestExtent);
        cachedHighestOrbitDistance += 0.4f;
        cachedHighestOrbitDistance += 0.4f;
    }


    /// <summary>
    /// Picks the part that faces the camera from orbitRadians and refreshes every label with it. In
    /// weapon selection all labels are hidden instead.
    /// </summary>
    public void UpdateLabels()
    {
        if (currentState == State.selectingWeapons)
        {
            for (int i = 0; i < (int)UpgradeType.COUNT; i++)
            {
                spawnedLabels[i].Hide();
            }
            return;
        }

        SpawnLabels();

        UpgradeType currentlyProminent = UpgradeType.COUNT;

		// Until the base camera works differently, we check to see in which x proportion we're in
        var orbitProportion = Mathf.Sin(orbitRadians) * 0.5f + 0.5f;
		var propPart = (1f/7f);
		float prop = Mathf.Floor(orbitProportion/propPart);
		switch ((int)prop)
		{
		default:
			currentlyProminent = UpgradeType.receiver;
			break;
		case 1:
            currentlyProminent = UpgradeType.sights;
			break;
		case 2:
            currentlyProminent = UpgradeType.sights;
			break;
		case 3:
			currentlyProminent = UpgradeType.magazine;
			break;
		case 4:
			currentlyProminent = UpgradeType.grip;
			break;
		case 5:
			currentlyProminent = UpgradeType.barrel;
			break;
		case 6:
			currentlyProminent = UpgradeType.muzzle;
			break;

		}
        for (int i = 0; i < (int)UpgradeType.COUNT; i++)
        {

            spawnedLabels[i].Refresh(everythingIsDirty, currentlyProminent);
        }
	}
    public void ProcessDebug()
    {

    }
    public int debugReturn1 = -1;
	/// <summary>
	/// Runs the per-frame refresh in a fixed order and clears everythingIsDirty only at the very
	/// end, so every widget sees the same dirty flag this frame.
	/// </summary>
	public void Update()
	{
        if (!aWeaponIsCurrentlySpawned)
        {
            Debug.LogError("WeapSelectScreen waiting on weapon spawn...Did Init fail?");
            return;
        }

        if (everythingIsDirty)
        {
			if (!isFocused)
			{
				mainTitleLabel.text = currentWeapon.myName;
			}

			if (pendingMinStats != null)
			{
				if (currentWeapon != null)
				{
					// Once the shown gun meets the pending stats, the requirement widget is
					// stopped. The argument is whether that widget is currently inactive.
					if (pendingMinStats.isSatisfied(currentWeapon, StatType.ACTUAL))
					{
						minStatsWidget.ManualStop(!minStatsWidget.gameObject.activeSelf);
					}
				}
			}
        }

        // Any debugReturn1 value from 1 to 9 ends the frame early at the matching point.
        // everythingIsDirty then stays set and carries into the next frame.
        if (debugReturn1 == 1)
            return;

        if (currentWeapon != null)
        {
            // Scrolls the preview and owned banner textures diagonally at 0.2 UV units per second,
            // and both share one offset.
            Rect newRect = new Rect(previewTextWidget.uvRect);
            newRect.position -= (new Vector2(Time.deltaTime, Time.deltaTime)) * 0.2f;
            previewTextWidget.uvRect = newRect;
            ownedTextWidget.uvRect = newRect;
        }

        if (debugReturn1 == 2)
            return;

        UpdateLabels();

        if (debugReturn1 == 3)
            return;

        Updatebuttons();

        if (debugReturn1 == 4)
            return;
        
        upgradeWidget.UpdateLabels(everythingIsDirty);

        if (debugReturn1 == 5)
            return;

        weaponTypeWidget.UpdateLabels(everythingIsDirty);
        if (debugReturn1 == 6)
            return;

        minStatsWidget.UpdateLabels(everythingIsDirty);

        if (debugReturn1 == 7)
            return;

        if (everythingIsDirty)
		    infoWidget.UpdateLabels();

        if (debugReturn1 == 8)
            return;


        UpdateAnimations();

        if (debugReturn1 == 9)
            return;


        everythingIsDirty = false;
	}

    /// <summary>
    /// In the whole-gun view the camera orbits the centre. When a part is focused, it eases toward
    /// that part's extent marker. Each part is then told whether to slide out.
    /// </summary>
    public void UpdateAnimations()
    {
        if (focusType == UpgradeType.COUNT)
        {
            // Orbit around to the next point only if we're not being interated with
            if (shouldAutoRotate)
                orbitRadians += (cameraRotationSpeed * Time.deltaTime * 0.01f * lastDragSpeed);

            Vector3 orbitOffset = new Vector3(Mathf.Cos(orbitRadians), 0, Mathf.Sin(orbitRadians)); // put angle into cos and sin.. 

            float rotOrbitCentreDist = cachedHighestOrbitDistance;

            if (currentState == State.selectingWeapons)
            {
                // Weapon selection pulls the camera 40 percent further out.
                rotOrbitCentreDist *= 1.4f;
            }

            // Shrinks the radius where cos is large. Example: with radius 1.8 at orbitRadians 0,
            // radiusScale is 0.5, so the camera sits 0.9 away; at orbitRadians π/2 it sits the full 1.8
            // away.
            float radiusScale = 1 - Mathf.Abs(Mathf.Cos(orbitRadians)) * 0.5f;

            orbitOffset *= rotOrbitCentreDist * radiusScale;
            orbitOffset += (Vector3.up * panAngle);

            Vector3 rotationalCentrePoint = rotationalCentre.position + orbitOffset;

            Vector3 thisPosition = myCamera.transform.position;

            // Within a second of a drag the camera jumps straight to its target. After that it
            // eases toward it at cameraLerpSpeed × 5 per unscaled second.
            if (timeSinceDrag < 1)
            {
                myCamera.transform.position = rotationalCentrePoint;
            }
            else
            {
                myCamera.transform.position += (rotationalCentrePoint - thisPosition) * Time.unscaledDeltaTime * cameraLerpSpeed * 5;
            }

            // the lerp is to ease towards the position, confirming the orbit radians again if we're being overly lazy.
            if (timeSinceDrag < 1)
            {
                // During a drag the camera is then put back at exactly rotOrbitCentreDist from the
                // centre along its current direction, which leaves out the radiusScale scaling.
                float thisDistance = Vector3.Distance(myCamera.transform.position, rotationalCentre.position);
                Vector3 thisDirection = myCamera.transform.position - rotationalCentre.position;
                thisDirection.Normalize();
                thisDirection *= rotOrbitCentreDist;
                myCamera.transform.position = rotationalCentre.position + thisDirection;
            }
            myCamera.transform.LookAt(rotationalCentre);


        }

        // This is kind of confusing when you come back to it.
        // IT's to keep the camera on the correct side of the weapons.
        if (focusType != UpgradeType.COUNT)
        {

            // When the camera is on the +X side and the focus is not the receiver or sights, the
            // extent marker's local z is mirrored and its forward vector is reflected, so the
            // camera stays on the side it is already viewing from.
            bool applyUpgradeFocusFixRight = (Mathf.Cos(orbitRadians) > 0 && focusType != UpgradeType.receiver && focusType != UpgradeType.sights);

            Vector3 copyLocalPos = rotationalExtent.transform.localPosition;
            if (applyUpgradeFocusFixRight)
                copyLocalPos.z *= -1;

            Vector3 rotationalExtentWorld = rotationalExtent.transform.parent.TransformPoint(copyLocalPos);

            Vector3 thisPosition = myCamera.transform.position;
            Vector3 destinationPosition = rotationalExtentWorld;

            myCamera.transform.position += (destinationPosition - thisPosition) * Time.unscaledDeltaTime * cameraLerpSpeed;

            Quaternion startRot = myCamera.transform.rotation;

            Vector3 fwd = rotationalExtent.transform.forward;
            if (applyUpgradeFocusFixRight)
                fwd = Vector3.Reflect(fwd, Vector3.right); 
            // Forward is set only to compute the target rotation. The rotation then goes back to a
            // blend from the previous rotation at twice the frame time, which turns the camera
            // gradually.
            myCamera.transform.forward = fwd;
            
            Quaternion endRot = myCamera.transform.rotation;

            myCamera.transform.rotation = Quaternion.Lerp(startRot, endRot, Time.deltaTime * 2);

        }

        for (int i = 0; i < (int)UpgradeType.COUNT; i++)
        {
            UpgradeType upgradeType = (UpgradeType)i;
            // Only the focused part slides, except that focusing the barrel also slides the
            // muzzle.
            currentWeapon.UpgradeForType(upgradeType).Slide((upgradeType == focusType) || (this.focusType == UpgradeType.barrel && upgradeType == UpgradeType.muzzle));
        }
    }

    public void Cleanup()
    {

        DespawnWeapons();
        upgradeWidget.ManualStop(true);
        weaponTypeWidget.ManualStop(true);
        infoWidget.ManualStop(true);
    }
    /// <summary>
    /// The flag is cleared first. DestroyImmediate removes the old gun at once, so a new one can be
    /// spawned in the same frame without both existing.
    /// </summary>
    public void DespawnWeapons()
    {
        aWeaponIsCurrentlySpawned = false;
        if (spawnedWeapon != null && spawnedWeapon.gameObject != null)
            DestroyImmediate(spawnedWeapon.gameObject);
    }
    public void SpawnWeapon(string inWeaponString)
    {
        DespawnWeapons();

        Weapon newGun = WeaponDetails.Instance.InstantiateWeaponOntoMenu(weaponSpawnPoints[0], inWeaponString);

        spawnedWeapon = newGun;

        // The gun is parented to the first spawn point and its local transform is reset, so every
        // gun sits at the same origin and rotation.
        newGun.transform.parent = weaponSpawnPoints[0];
        newGun.transform.localPosition = Vector3.zero;
        newGun.transform.localEulerAngles = Vector3.zero;
        newGun.transform.localScale = Vector3.one;
		aWeaponIsCurrentlySpawned = true;
	}
	public void RefreshFocus()
	{
		SetFocus(focusType);
	}
    /// <summary>
    /// Focuses one part, or the whole gun with COUNT. It resets preview tiers, swaps the side
    /// widgets and button alphas, and clears the auto focus parameters at the end, so they act only
    /// once.
    /// </summary>
    public void SetFocus(UpgradeType inType, bool focusMenuButton = true)
    {
        focusType = inType;
        everythingIsDirty = true;

        // Brings preview values back to the owned tiers before a new preview tier is chosen.
        currentWeapon.FocusUpgrade(inType); // refresh all the values back to CURRENTTIER

        if (autoFocusTier > 0)
		{
			currentWeapon.FocusUpgrade(inType, autoFocusTier);
		}
		else if (TierIncrementAvailable && currentWeapon.isOwned) 
        {
            currentWeapon.FocusUpgrade(inType, currentWeapon.UpgradeForType(inType).previewTier + 1);
        }

		// Going back to the whole-gun view takes the camera's current angle around the centre,
		// using the same (cos, sin) layout as UpdateAnimations, so the orbit continues from where
		// the focused camera ended up.
		if (inType == UpgradeType.COUNT)
		{	
			Vector3 src = rotationalCentre.position;
			Vector3 dest = myCamera.transform.position;
			float azimuthAngle = Mathf.Atan2(dest.z - src.z, dest.x - src.x);
			// Calculate where we're focusing from
			this.orbitRadians = azimuthAngle;
        }
		else
		{
            SlideTheUpgradeSelector();
			// The gun's Animator is switched off while a part is focused.
			currentWeapon.GetComponent<Animator>().enabled = false;
        }

        if (focusMenuButton)
        {
            for (int i = 0; i < spawnedButtons.Count; i++)
            {
                if (spawnedButtons[i].myType == inType)
                {
                    // Sends the button its OnClick message, so it behaves as if the player had
                    // clicked it.
                    spawnedButtons[i].gameObject.SendMessage("OnClick");
                }
            }
        }

        // ideally this would listen for when the focus changed, but I'm outta time
        // so in the case of neither focus type being the COUNT (ie, neither of the focus types are the 'weapon' focus types,
        // show just one weaponupgradewidget and the weapon type widget.
        // Both of these widgets will know whether or not their needed before stopping (ie the weapontype widget will turn itself off if there are no upgrades left for you to do, and the upgrade widget will turn itself off if there aren't any dollahs for you to collect )
		if (inType == UpgradeType.COUNT)
		{
		    upgradeWidget.ManualStop();
			weaponTypeWidget.ManualStart(currentWeapon);

			// An owned gun shows the play button. An unowned gun shows the buy button, labelled
			// with its gold cost.
			if(currentWeapon.isOwned)
			{
				playButton.ManualStart(currentWeapon);
				buyButton.ManualStop();
			}
			else
			{
				buyButton.ManualStart(currentWeapon);
				playButton.ManualStop();
                buyButtonLabel.text = "x"+currentWeapon.goldCost;

			}
            everythingIsDirty = true; // refresh all the buttons

            foreach (WeaponUpgradeButton button in spawnedButtons)
                button.mainWidget.alpha = 1;

			if (pendingMinStats != null)
                minStatsWidget.ManualStart(currentWeapon);

		}
		else
		{
			playButton.ManualStop();
			buyButton.ManualStop();

			upgradeWidget.ManualStart(currentWeapon);
			if (pendingMinStats != null && !pendingMinStats.isSatisfied(currentWeapon, StatType.ACTUAL))
				minStatsWidget.ManualStart(currentWeapon);

            weaponTypeWidget.ManualStop(true);
            everythingIsDirty = true;


            for (int i =0; i< spawnedButtons.Count;i++)
            {
                // The focused button keeps full alpha and the others are dimmed to 0.9.
                if (i==(int)focusType)
                    spawnedButtons[i].mainWidget.alpha = 1;
                else
                    spawnedButtons[i].mainWidget.alpha = 0.9f;
            }
		}
        ClearAutoFocusParams();
    }
    public void BuyWeaponClicked()
    {

        // Only unowned guns can be bought. With enough gold, the cost is deducted, the payload is
        // recorded and marked owned, it becomes the active weapon, and the screen reloads it
        // through SetGun.
        if (currentWeapon.isOwned)
        {
            Debug.LogError("Already owned...Stop screwing around. IP+Account logged.");
            return;
        }
        else
        {
            if (Stats.PlayerGold >= currentWeapon.goldCost)
            {
                Stats.AddGold(-currentWeapon.goldCost);
                // Log this purchase
                SaveDataManager.Instance.CacheAddPayload(currentWeapon.myPayload);

                SimpleSerial.SetBool( currentWeapon.myPayload, true,false); // saves locally and marks it for save to server next time we do one.
                WeaponDetails.Instance.SetActiveWeaponString(currentWeapon.myPayload);
                SetGun(WeaponDetails.Instance.GetActiveWeaponString());

            }
            else
            {
                // Without enough gold, the player is sent to the shop with a gold pile queued.
                // autoFocusWeapon makes OnEnable reopen this gun on return, and autoFocusTier 0
                // keeps SetFocus from forcing a preview tier.
                ShopScreen.returnToArmoryOnCompleteion = true; // this is "return to armoury on completion"
                ShopScreen.autoBuyItem = DefaultItems.gold_pile_2;
				autoFocusType = UpgradeType.COUNT;
				autoFocusWeapon = currentWeapon.myPayload;
				autoFocusTier = 0;

                MenuManager.Instance.SetPanel(MenuPanel.PANEL_SHOP);
            }
        }
        
    }
    /// <summary>
    /// Relies on the arrow buttons being hidden at the ends of the row, so focusType + 1 and
    /// focusType - 1 stay in range.
    /// </summary>
    public void NextUpgradeClicked()
    {
        SetFocus(focusType + 1);
    }
    public void PreviousUpgradeClicked()
    {
        SetFocus(focusType - 1);
    }
    public bool TierDecrementAvailable
    {
        get
        {
            if (!isFocused)
                return false;
            WeaponUpgrade targetUpgrade = currentWeapon.UpgradeForType(focusType);
            if (targetUpgrade.previewTier > 0)
                return true;
            return false;
        }
    }
    /// <summary>
    /// Tiers run from 0 to maxUpgrades - 1. With max 5, a preview tier of 3 can still rise, since 4
    /// &lt; 5, but a preview tier of 4 cannot.
    /// </summary>
    public bool TierIncrementAvailable
    {
        get
        {
            if (!isFocused)
                return false;
            WeaponUpgrade targetUpgrade = currentWeapon.UpgradeForType(focusType);
            if (targetUpgrade.previewTier + 1 < targetUpgrade.maxUpgrades)
                return true;
            return false;
        }
    }
    [ContextMenu("Editor Decrement Preview")]
    public void DecrementPreviewValue()
    {
        WeaponUpgrade targetUpgrade = currentWeapon.UpgradeForType(focusType);
        if (TierDecrementAvailable)
            SetPreviewValue(targetUpgrade.previewTier - 1);
    }
    [ContextMenu("Editor Increment Preview")]
    public void IncrementPreviewValue()
    {
        WeaponUpgrade targetUpgrade = currentWeapon.UpgradeForType(focusType);
        if (TierIncrementAvailable)
            SetPreviewValue(targetUpgrade.previewTier + 1);
    }

	/// <summary>
	/// Chooses which of a stat's two upgrades to focus. If the first is maxed, the second is used
	/// when it exists; if only the second is maxed, the first is used; otherwise the second is
	/// preferred when it exists.
	/// </summary>
	public void SetFocusByStat(WeaponStat inStat)
	{
		UpgradeType priType = inStat.GetFirstUpgradeThatAffectsMe();
        UpgradeType secType = inStat.GetSecondUpgradeThatAffectsMe();

		Weapon weapon = Instance.currentWeapon;
		WeaponUpgrade upgrade1 = weapon.UpgradeForType(priType);
		int max1 = upgrade1.maxUpgrades; int current1 = upgrade1.actualTier;
		WeaponUpgrade upgrade2 = weapon.UpgradeForType(secType);
		int max2 = upgrade2.maxUpgrades; int current2 = upgrade2.actualTier;

        // Ideally, we force the player to do the suggested upgrade
        // BUT, we fail which useful flexibihihbilty, which won't get them the best pew in the end, whereas
        // just forcing the player to select the Damage/Range/Velocity crap is functional AND simple to the braincell economy.

        if (current1 >= max1)
        {
            if (secType != UpgradeType.COUNT)
                FixSelection(secType);
            else
                FixSelection(priType);
        }
        else if (current2 >= max2)
        {
            FixSelection(priType);
        }
        else
        {
            if (secType == UpgradeType.COUNT)
                FixSelection(priType);
            else
                FixSelection(secType);
        }
	}

    public void FixSelection(UpgradeType inType)
    {
        StartCoroutine(Co_FixSelection(inType));
    }
    /// <summary>
    /// Applies the focus after the end of the current frame and then again one frame later, through
    /// the static Instance.
    /// </summary>
    public IEnumerator Co_FixSelection(UpgradeType inType)
    {
        yield return new WaitForEndOfFrame();
        Instance.SetFocus(inType);
        yield return new WaitForEndOfFrame();
        Instance.SetFocus(inType);
    }


    /// <summary>
    /// Changes only the shown tier of the focused part; the owned tier stays the same.
    /// </summary>
    public void SetPreviewValue(int inTier)
    {
		// Here to fill our preview/current tiers 
        currentWeapon.UpgradeForType(focusType).ShowPreviewTier(inTier);
        everythingIsDirty = true;
    }
    public void PlayClicked()
    {
        MenuManager.Instance.SetPanel(MenuPanel.PANEL_LEVELSELECT);
    }
    public void SelectNone()
    {
        SetFocus(UpgradeType.COUNT);
        SoundManager.Instance.PlaySound(SoundID.paused);
	}
	/// <summary>
	/// Stores the slot, stops the side widgets by entering weapon selection, and tells the weapon
	/// type widget which slot is being chosen.
	/// </summary>
	public void SelectWeapon0()
	{
        activeSlot = 0;
        SetState(State.selectingWeapons);
        weaponTypeWidget.SelectedWeapon(0);
		SoundManager.Instance.PlaySound(SoundID.paused);
    }
    public void SelectWeapon1()
	{
        activeSlot = 1;
        SetState(State.selectingWeapons);
        weaponTypeWidget.SelectedWeapon(1);
		SoundManager.Instance.PlaySound(SoundID.paused);
    }
}
