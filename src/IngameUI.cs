/*
 * Runs the in-game HUD as a singleton that is set in Awake. At wake-up it hides its prototype
 * label and indicator, clones five hit indicators from the indicator prototype, and sets which
 * handedness, tutorial and weapon-switch widgets are visible. Each frame, Update reads the ingame
 * camera's weapon and zoom through CameraManager. It rewrites the bullet and zoom texts only when
 * those values change, and starts a bullet flash that BulletTweenFinished repeats while reloading.
 * Flinch points a pooled hit indicator toward a biped. Health labels are cloned into a list,
 * hidden by OnDisable and destroyed by Cleanup.
 */
using System.Collections.Generic;
using UnityEngine;

public class IngameUI : MonoBehaviour
{
    /// <summary>
    /// Assigned in Awake, so it stays null until an IngameUI has woken.
    /// </summary>
    public static IngameUI Instance;

    [Header("Public Members")]
    public GameObject tutorialDragObject;

    public UILabel bulletLabel;
    public UITweener bulletTweener;
    public UILabel[] zoomLabels;

    public WarpedProgressBar leftProgressBar;
    public WarpedProgressBar rightProgressBar;

    public UIWidget[] leftHandedButtons;
    public UIWidget[] rightHandedButtons;

    public HealthLabel prototypeLabel;
    public HitIndicator prototypeIndicator;
    public List<GameObject> tutorialPanels;

    public GameObject weaponSwitchButton;

    [Header("Debug OnscreenComponents")]
    [Header("Debug (Readonly)")]
    public bool isFlashing;

    public List<HealthLabel> healthLabels = new List<HealthLabel>();

    public List<HitIndicator> hitIndicators = new List<HitIndicator>();

    public int numHitIndicators = 5;

    /// <summary>
    /// Starts true, so the first Update with a CameraManager runs UpdateProgressBars; setting it
    /// true asks for one more refresh on the next Update.
    /// </summary>
    public static bool _mustUpdateLeftHandedness = true;

    public static bool mustUpdateLeftHandedness { get { return _mustUpdateLeftHandedness; } set { _mustUpdateLeftHandedness = value; } }

    /// <summary>
    /// Toggles button and panel visibility rather than bar values. Later steps override earlier
    /// ones, so the order below decides the final state, and both button arrays need at least five
    /// entries.
    /// </summary>
    public void UpdateProgressBars()
    {
        // Handedness buttons appear only from the finishThem tutorial state on, and only for the
        // hand chosen in settings.
        foreach (UIWidget t in leftHandedButtons)
        {
            t.gameObject.SetActive(SettingsManager.leftHanded && TutorialManager.AtLeast(TutState.finishThem));
        }
        foreach (UIWidget t in rightHandedButtons)
        {
            t.gameObject.SetActive(!SettingsManager.leftHanded && TutorialManager.AtLeast(TutState.finishThem));
        }

        // Mouse tutorial messages:
        if (TutorialManager.BetweenInclusive(TutState.howToZoom, TutState.doneZooming))
        {
            // During the zoom and fire tutorial steps these right-hand entries are forced on,
            // whatever the handedness setting.
            rightHandedButtons[0].gameObject.SetActive(true);
        }
        if (TutorialManager.BetweenInclusive(TutState.howToFire, TutState.doneFiring))
        {
            rightHandedButtons[2].gameObject.SetActive(true);
        }

        // Panels are matched to the tutorial enum's integer value, so panel i shows only in state
        // i, and a state past the list's end shows none.
        int tIndex = (int)TutorialManager.currentState;
        for (int i = 0; i < tutorialPanels.Count; i++)
        {
            tutorialPanels[i].gameObject.SetActive(i == tIndex);
        }

        // Shown after the first level is done, or during the tutorial step that teaches switching.
        weaponSwitchButton.gameObject.SetActive
        (TutorialManager.AtLeast(TutState.doneFirstLevel) || TutorialManager.currentState == TutState.howToSwitchWeapons);

        // Entries 3 and 4 also require IngameCamera.allowMovement, which overrides what the
        // tutorial loops above set for them.
        leftHandedButtons[3].gameObject.SetActive(IngameCamera.allowMovement && SettingsManager.leftHanded);
        leftHandedButtons[4].gameObject.SetActive(IngameCamera.allowMovement && SettingsManager.leftHanded);
        rightHandedButtons[3].gameObject.SetActive(IngameCamera.allowMovement && !SettingsManager.leftHanded);
        rightHandedButtons[4].gameObject.SetActive(IngameCamera.allowMovement && !SettingsManager.leftHanded);

        // Cleared so Update stops calling this every frame.
        mustUpdateLeftHandedness = false;
    }

    /// <summary>
    /// Puts a hit indicator on a ring around its parent's origin, rotated to point toward where the
    /// biped's camera target appears on screen.
    /// </summary>
    public void Flinch(BipedBase inBase)
    {
        Vector3 adjustedBasePos = inBase.cameraTargetPos;
        Camera cam = CameraManager.Instance.activeCamera;
        Vector3 screenPos = cam.WorldToScreenPoint(adjustedBasePos);

        // Offset of the target from the screen centre, in pixels.
        float dx = screenPos.x - Screen.width / 2;
        float dy = screenPos.y - Screen.height / 2;

        // Holds radians until the next line. Atan2(-dx, dy) measures from screen up. For example,
        // a target straight to the right (dx>0, dy=0) gives -90 degrees, which turns the
        // indicator's up axis to the right.
        float angleInDegrees = Mathf.Atan2(dx * -1.00f, dy * 1.00f);
        angleInDegrees *= 180 / Mathf.PI;

        // Defaults to the first indicator, so the list must not be empty.
        HitIndicator target = hitIndicators[0];

        bool foundOpenIndicator = false;
        for (int i = 0; i < hitIndicators.Count; i++)
        {
            if (!hitIndicators[i].isBusy)
            {
                foundOpenIndicator = true;
                target = hitIndicators[i];
                break;
            }
        }

        // When every indicator is busy, the one with the highest timePercent is reused.
        // measuredFirst makes sure one is picked even if all values are 0, and ties go to the
        // earliest one.
        if (!foundOpenIndicator)
        {
            bool measuredFirst = false;
            float highestPercent = 0f;
            for (int i = 0; i < hitIndicators.Count; i++)
            {
                float tp = hitIndicators[i].timePercent;
                if (tp > highestPercent || !measuredFirst)
                {
                    measuredFirst = true;
                    highestPercent = tp;
                    target = hitIndicators[i];
                }
            }
        }

        target.Go(1.20f, inBase);
        target.transform.localEulerAngles = new Vector3(0, 0, angleInDegrees);

        float radius = 280f;

        // Moves it 280 units along its rotated up axis, so the indicator sits on the ring in the
        // direction of the target.
        target.transform.localPosition = target.transform.up * radius;
    }

    /// <summary>
    /// Clones the inactive prototype, so the copy stays hidden until Init and PreFade have run.
    /// Setting the parent keeps the world pose, so the local transform is copied after reparenting.
    /// No duplicate check is made.
    /// </summary>
    public void AddLabelToBiped(BipedBase inBiped)
    {
        HealthLabel tLabel = GameObject.Instantiate(prototypeLabel.gameObject).GetComponent<HealthLabel>();
        tLabel.Init(inBiped);
        tLabel.transform.parent = prototypeLabel.transform.parent;
        tLabel.transform.localPosition = prototypeLabel.transform.localPosition;
        tLabel.transform.localEulerAngles = prototypeLabel.transform.localEulerAngles;
        tLabel.transform.localScale = prototypeLabel.transform.localScale;
        tLabel.PreFade();
        tLabel.gameObject.SetActive(true);
        healthLabels.Add(tLabel);
    }

    public void AddHealthLabel(HealthLabel inLabel)
    {
        if (!healthLabels.Contains(inLabel))
        {
            healthLabels.Add(inLabel);
        }
    }

    /// <summary>
    /// Only drops the label from the list and does not destroy it.
    /// </summary>
    public void RemoveHealthLabel(HealthLabel inLabel)
    {
        if (healthLabels.Contains(inLabel))
        {
            healthLabels.Remove(inLabel);
        }
    }

    /// <summary>
    /// Destroys the GameObject of each live label at once; entries already destroyed compare equal
    /// to null and are skipped. The list is then replaced with an empty one.
    /// </summary>
    public void RemoveHealthLabels()
    {
        for (int i = healthLabels.Count - 1; i >= 0; i--)
        {
            if (healthLabels[i] != null)
            {
                GameObject.DestroyImmediate(healthLabels[i].gameObject);
            }
        }
        healthLabels = new List<HealthLabel>();
    }

    public void OnEnable()
    {
        for (int i = healthLabels.Count - 1; i >= 0; i--)
        {
            // Rechecks the bound, so the loop stays in range if the list shrinks during a call.
            if (i < healthLabels.Count && healthLabels[i] != null)
            {
                healthLabels[i].ReEnableOnParentShow();
            }
        }
    }

    /// <summary>
    /// Zeroes both slider alphas before deactivating each label, then hides all hit indicators.
    /// </summary>
    public void OnDisable()
    {
        foreach (HealthLabel hl in healthLabels)
        {
            hl.healthSlider.alpha = 0;
            hl.taggingSlider.alpha = 0;
            hl.gameObject.SetActive(false);
        }

        HideHitIndicators();
    }

    public void HideHitIndicators()
    {
        foreach (HitIndicator hi in hitIndicators)
        {
            hi.LightsOut();
        }
    }

    /// <summary>
    /// Appends five clones each time it is called. Awake deactivates the prototype first, so the
    /// clones start inactive; they copy the prototype's world position but its local rotation and
    /// scale.
    /// </summary>
    public void SpawnHitIndicators()
    {
        for (int i = 0; i < 5; i++)
        {
            HitIndicator tIndicator = GameObject.Instantiate(prototypeIndicator.gameObject).GetComponent<HitIndicator>();
            tIndicator.transform.parent = prototypeIndicator.transform.parent;
            tIndicator.transform.position = prototypeIndicator.transform.position;
            tIndicator.transform.localEulerAngles = prototypeIndicator.transform.localEulerAngles;
            tIndicator.transform.localScale = prototypeIndicator.transform.localScale;
            tIndicator.LightsOut();
            hitIndicators.Add(tIndicator);
        }
    }

    public void Cleanup()
    {
        RemoveHealthLabels();
        HideHitIndicators();
    }

    /// <summary>
    /// Starts at -1, so the first comparison differs from any bullet count of zero or more.
    /// </summary>
    public int lastBulletsInClip = -1;
    /// <summary>
    /// Instance is set first. The prototypes are deactivated before anything is cloned, the
    /// indicator pool is filled, and then visibility is set.
    /// </summary>
    private void Awake()
    {
        Instance = this;
        prototypeLabel.gameObject.SetActive(false);
        prototypeIndicator.gameObject.SetActive(false);
        SpawnHitIndicators();
        UpdateProgressBars();
    }

    public void Update()
    {
        if (CameraManager.Instance == null)
        {
            return;
        }
        if (mustUpdateLeftHandedness)
        {
            UpdateProgressBars();
        }

        // The bullet label is rewritten only when the count changes, for example 12 becomes "x12".
        int tBullets = CameraManager.Instance.cam_ingame.myWeapon.bulletsLeftInClip;
        if (tBullets != lastBulletsInClip)
        {
            bulletLabel.text = 'x' + CameraManager.Instance.cam_ingame.myWeapon.bulletsLeftInClip.ToString();
        }
        lastBulletsInClip = tBullets;
        // A flash starts only when none is running; after that, BulletTweenFinished decides
        // whether it loops.
        if (!isFlashing)
        {
            if (shouldFlashBullets)
            {
                isFlashing = true;
                bulletTweener.enabled = true;
                bulletTweener.ResetToBeginning();
                bulletTweener.PlayForward();
            }
        }

        float newZoomValue = CameraManager.Instance.cam_ingame.defactoZoomLabelValue;
        // The 0.005 threshold skips tiny changes. lastZoomValue starts at -1, so the first frame
        // writes the text, for example 2.0 gives "2.0x".
        if (Mathf.Abs(newZoomValue - lastZoomValue) > 0.005f)
        {
            for (int i = 0; i < zoomLabels.Length; i++)
            {
                zoomLabels[i].text = CameraManager.Instance.cam_ingame.defactoZoomLabelValue.ToString("0.0") + "x";
            }
        }
        lastZoomValue = newZoomValue;

        // Both bars show the same target zoom percent every frame.
        leftProgressBar.value = CameraManager.Instance.cam_ingame.targetZoomPercent;
        rightProgressBar.value = CameraManager.Instance.cam_ingame.targetZoomPercent;
    }

    /// <summary>
    /// True while the ingame camera is reloading or in its breachOrBolt state.
    /// </summary>
    public bool shouldFlashBullets
    {
        get
        {
            return CameraManager.Instance.cam_ingame.myState == ShootyState.reloading ||
                CameraManager.Instance.cam_ingame.myState == ShootyState.breachOrBolt;
        }
    }

    public float flashStartTime;

    /// <summary>
    /// Restarts the tween while the flashing state lasts. Otherwise it disables the tween and
    /// clears isFlashing, so Update can start a new flash.
    /// </summary>
    public void BulletTweenFinished()
    {
        if (isFlashing && shouldFlashBullets)
        {
            bulletTweener.ResetToBeginning();
            bulletTweener.PlayForward();
        }
        else
        {
            bulletTweener.enabled = false;
            isFlashing = false;
        }
    }

    public float lastZoomValue = -1;
}
