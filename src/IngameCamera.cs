/*
 * Drives a first-person shooter camera in Unity. Each LateUpdate, while the game is unpaused and
 * the camera manager is in INGAME mode, it turns drag and stick input into yaw and pitch targets
 * and eases the rotator toward them, adding wobble, recoil and flinch offsets. It also moves the
 * CharacterController, steps the scripted tutorial camera, eases zoom and field of view, and fades
 * the scope overlays. Firing enters through sel_Fire, which fires one hitscan shot or starts a
 * repeat-fire coroutine; each shot either applies damage itself or hands a lethal target to bullet
 * time. A ShootyState value, changed through SetState and advanced by weapon animation callbacks,
 * gates firing, zooming and weapon switching, while weapon-stat lookups are cached behind pending
 * flags that InvalidateCache resets.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class IngameCamera : CameraBase {


	/// <summary>
	/// With free movement on, yaw targets are left unclamped so the player can turn fully; the
	/// pitch clamp applies either way.
	/// </summary>
	public static bool doRotationClamps {
		get {
			return !allowMovement;
		}
	}

	/// <summary>
	/// Sampled at landAnimationPosition divided by landAnimationDuration; the result is added to
	/// the camera's local height in LateUpdate.
	/// </summary>
	public AnimationCurve landAnimationCurve;
	[Header("Public Components")]
	public float landAnimationPosition = -1;
	public float landAnimationDuration = 1.4f;

    /// <summary>
    /// Both curves are sampled at headbobAnimationPosition divided by headbobAnimationDuration,
    /// scaled by 0.2 and added to the camera's local x and y.
    /// </summary>
    public AnimationCurve headbobCurveX;
    public AnimationCurve headbobCurveY;
    /// <summary>
    /// A value of -1 means no headbob; it advances by deltaTime times inputMagnitude, so a
    /// half-tilted stick bobs at half speed.
    /// </summary>
    public float headbobAnimationPosition = -1;
    public float headbobAnimationDuration = 1.4f;

    /// <summary>
    /// Either joystick or either jump button drives ProcessMovement; when both sticks are active,
    /// both moves are applied in the same frame.
    /// </summary>
    public Joystick joystick1;
    public Joystick joystick2;
    public JumpButton jumpButton1;
    public JumpButton jumpButton2;
    /// <summary>
    /// Reset to 0 each ProcessMovement call; set to the stick magnitude, or to 1 for a keyboard
    /// key, with the last input checked winning.
    /// </summary>
    public float inputMagnitude = 0;

    /// <summary>
    /// Sampled at jumpPosition1 to scale the per-frame upward move; jumpPosition1 runs from 0 to 1
    /// over one second of scaled time.
    /// </summary>
    public AnimationCurve jumpAnimationcurve;
    public float runSpeed4 = 4.8f;
    public float jumpForce3 = 14f;
    /// <summary>
    /// A value of -1 means not jumping; any value in [0, 1) counts as mid-jump for isJumping.
    /// </summary>
    public float jumpPosition1 = -1f;
    public bool isJumping 
    {
        get
        { 
            return (jumpPosition1 >= 0f && jumpPosition1 < 1f);
        }
    }

    /// <summary>
    /// Refreshed every grounded frame; the time feeds the 0.25 second window in which holding jump
    /// keeps restarting the rise.
    /// </summary>
    public Vector3 jumpLastGroundedPosition = Vector3.zero;
    public float jumpLastGroundedTime = 0f;
    public bool wasGroundedLastFrame = false;

    /// <summary>
    /// Jumping needs the controller grounded and no jump already running, so a held key cannot
    /// chain a new jump mid-air.
    /// </summary>
    public bool canJump 
    {
        get 
        {
            return this.myController.isGrounded && isJumping==false;
        }
    }

	public CharacterController myController;
	public Transform rotationParent;
	public Wobbler myWobbler;
	public Transform cameraTargPoint;
	public Transform weaponTargPoint;

	/// <summary>
	/// Read from the active weapon on every access; LateUpdate moves the camera here only for a
	/// zoomed rifle that is aiming or firing.
	/// </summary>
	public Transform weaponCameraPoint
	{
		get 
		{
			return myWeapon.zoomedCameraPoint;
		}
	}

	/// <summary>
	/// ProcessZoom fades these alphas, and UpdateWidgetAlpha activates only those whose alpha
	/// exceeds ZOOM_SNAP_THRESH.
	/// </summary>
	public UIWidget overlay_sniper_zoomed;
    public UIWidget overlay_sniper_unzoomed;
    public UIWidget overlay_rifle_zoomed;
    public UIWidget overlay_rifle_unzoomed;

	/// <summary>
	/// Maps zoom percent to the fraction of the FOV reduction applied, and also feeds the drag and
	/// wobble damping in defactoZoomSensitivityAdjustmentMultiplier.
	/// </summary>
	public AnimationCurve zoomSigmoid;
	/// <summary>
	/// Shared by recoil and flinch; each is sampled at its own progress from 0 to 1 and multiplied
	/// by a random direction sign.
	/// </summary>
	public AnimationCurve horizontalShakeAnimator;
	public AnimationCurve verticalShakeAnimator;
	/// <summary>
	/// Sampled at breathHoldPercent to build the four breath scale factors, but only while the hold
	/// is active.
	/// </summary>
	public AnimationCurve breathHoldCurve;

	public MuzzleFlash muzzleFlash;

	/// <summary>
	/// Accumulates unscaled seconds while isDragging is true and drops to 0 on any frame it is
	/// false.
	/// </summary>
	public float timeInCurrentDrag = 0;
	/// <summary>
	/// Set by a pinch zoom; the next OnDrag still turns the view but adds nothing to currentDragX
	/// and currentDragY, so the pinch does not count toward isDragging.
	/// </summary>
	public bool ignoreMovementNextFrameDueToDragging = false;
	/// <summary>
	/// Multiplies damage strength by 10 and forces every lethal hit into the kill sequence.
	/// </summary>
	public static bool instantKills = false;

	[Header("Public Stats")]
	public float mouseSensitivityX = 3.3f;
	public float mouseSensitivityY = 3.3f;
	public float xTouchSensitivityX = 1.1f;
	public float xTouchSensitivityY = 1.1f;
	/// <summary>
	/// OnMouseZoom multiplies the wheel or pinch delta by unscaled delta time, this value and 0.3
	/// to get the change in zoom percent.
	/// </summary>
	public float mouseZoomSensitivity = 200f;
	/// <summary>
	/// Multiplied by 4 in ProcessZoom, so the default of 2 eases zoom at a rate of 8 per second
	/// before snapping.
	/// </summary>
	public float zoomLerpSpeed = 2f;
	/// <summary>
	/// Degrees of FOV removed per unit of the weapon's zoom max; with zoom max 2, the default 20
	/// and no breath hold, full zoom takes 70 down to 30.
	/// </summary>
	public float fieldOfViewZoomMultiplier = 20f;
	public float rotationLerpSpeed = 12f;
	/// <summary>
	/// The accumulated drag magnitude a held press must exceed before isDragging turns true.
	/// </summary>
	public float dragThreshhold = 0.4f;

	[Header("Debug (ReadOnly)")]
	public float defaultFOV = 70f;

	/// <summary>
	/// Lets ManualStart look up the soldier layer only on its first call.
	/// </summary>
	public bool firstStart = true;
	/// <summary>
	/// Indexed by WeaponDetails.Instance.activeWeaponSlot; AttatchWeapon appends to it, so the
	/// order follows the order of attachment.
	/// </summary>
	public List<Weapon> weaponSlots = new List<Weapon>();
	/// <summary>
	/// Extra degrees of slack added to the rotation limits while dragging, letting a drag push a
	/// little past the normal edge.
	/// </summary>
	public float dragSnap = 5f;
	/// <summary>
	/// Half-spans in degrees; OnDrag maps a drag across the full screen to twice these values.
	/// </summary>
	public float maxRotationX = 60f;
	public float maxRotationY = 45f;

	/// <summary>
	/// Each flag is set by InvalidateCache and cleared once its cache is refilled: cachedZoomMax in
	/// GetFOV, wobbleCache in ProcessAiming and cachedLabelZoomMax in defactoZoomLabelValue.
	/// </summary>
	private bool cachedZoomMaxPending  = true;
	private bool wobbleCachePending  = true;
	private bool cachedLabelZoomMaxPending = true;

	/// <summary>
	/// Called on breath-state changes, weapon switch steps, gun visibility changes and weapon
	/// spawning, so the next read re-queries the active weapon's stats.
	/// </summary>
	public void InvalidateCache()
	{
		this.cachedZoomMaxPending = true;
		this.wobbleCachePending = true;
		this.cachedLabelZoomMaxPending = true;
	}

	[Header("Debug (Readonly)")]
	public ShootyState myState;
	/// <summary>
	/// The targets are written by input and clamped; xRotation and yRotation ease toward them each
	/// ProcessAiming call.
	/// </summary>
	public float xRotationTarg = 0;
	public float yRotationTarg = 0;
	public float xRotation = 0;
	public float yRotation = 0;

	/// <summary>
	/// The target stays in [0, 1], with values under ZOOM_THRESH forced to 0; the current value
	/// eases toward it in ProcessZoom.
	/// </summary>
	public float targetZoomPercent = 0;
	public float currentZoomPercent = 0;

	public bool mouseOrFingerDown = false;

	/// <summary>
	/// Progress values run from 0 to 1; the offsets they produce are in degrees and are added to
	/// the view in ProcessAiming.
	/// </summary>
	public bool isRecoiling = false;
	public bool isFlinching = false;
	public float currentRecoilPercent = 0;
	public float recoilX = 0;
	public float recoilY = 0;
	public float currentFlinchPercent = 0;
	public float flinchX = 0;
	public float flinchY = 0;



	/// <summary>
	/// Reads the slot on every access and throws if the active slot index lies outside weaponSlots;
	/// it also stores the result in dbgCachedWeapon.
	/// </summary>
	public Weapon myWeapon {
		get {
			dbgCachedWeapon = weaponSlots [WeaponDetails.Instance.activeWeaponSlot];
			return dbgCachedWeapon;
		}
	}
	public override Transform GetCameraParent(){ return rotationParent; }

	/// <summary>
	/// Weapon damage times the level boost times the global modifier; for example, damage 50 with a
	/// boost of 1.2 gives 60, or 600 with instantKills.
	/// </summary>
	public override float defactoDamageStrength
	{
		get 
		{
			float globalMods = 1.0f;

			if (instantKills)
			{
				globalMods = 10f;
			}

			float damageVal = this.myWeapon.defactoDamage(StatType.ACTUAL);

			damageVal *= LevelBlob.Instance.levelDamageBoost;
			damageVal *= globalMods;

			return damageVal;
		}
	}

    /// <summary>
    /// Compares the eased current zoom, not the target, with ZOOM_THRESH, so it lags behind a
    /// ZoomToPercent call.
    /// </summary>
    public bool isZoomed
    {
        get
        {
            return this.currentZoomPercent > ZOOM_THRESH;
        }
    }

    public void DEBUG_Zoom()
	{
		Debug.Log ("State: " + this.myState + " zoom= " + this.currentZoomPercent + " / " + this.targetZoomPercent + " isZoomed? "+this.isZoomed);
	}

	public BipedBase currentTaggingTarget;
	public BipedBase lastTaggingTarget;
	/// <summary>
	/// The drag in degrees accumulated since the last press; OnPress zeroes it and isDragging
	/// measures it.
	/// </summary>
	public float currentDragX = 0;
	public float currentDragY = 0;


	//Breathing
	public float breathHoldTime = 7f;
	public float breathHoldTimer = 0;
	public float breathHoldCooldownTime = 8f;
	public float breathHoldCooldownTimer = 0f;
	public BreathState breathState = BreathState.idle;

	/// <summary>
	/// A new hold may start only from idle, not while one is active or cooling down.
	/// </summary>
	public bool breathHoldAvailable
	{
		get 
		{
			return (this.breathState == BreathState.idle);
		}
	}

	/// <summary>
	/// Equals 1 unless holding; for example, a curve value of 0.5 gives 2.7, which
	/// defactoZoomSensitivityAdjustmentMultiplier uses to damp drag and wobble harder.
	/// </summary>
	public float breathStabilityScale
	{
		get
		{
			if (this.breathState == BreathState.active) {
				return 1f + this.breathHoldCurve.Evaluate (this.breathHoldPercent) * 3.4f;
			}
			return 1f;
		}
	}

	/// <summary>
	/// Equals 1 unless holding; a curve value of 1 gives 1.2.
	/// </summary>
	public float breathReticleScale
	{
		get
		{
			if (this.breathState == BreathState.active) {
				return 1f + this.breathHoldCurve.Evaluate (this.breathHoldPercent) * 0.2f;
			}
			return 1f;
		}
	}

	/// <summary>
	/// Enlarges the zoom magnitude in GetFOV and scales the overlays; a curve value of 1 gives
	/// 1.14.
	/// </summary>
	public float breathZoomScale
	{
		get
		{
			if (this.breathState == BreathState.active) {
				return 1f + this.breathHoldCurve.Evaluate (this.breathHoldPercent) * 0.14f;
			}
			return 1f;
		}
	}

	/// <summary>
	/// Equals 1 unless holding; a curve value of 0.5 gives 1.12.
	/// </summary>
	public float breathRangeScale
	{
		get
		{
			if (this.breathState == BreathState.active) {
				return 1f + this.breathHoldCurve.Evaluate (this.breathHoldPercent) * 0.24f;
			}
			return 1f;
		}
	}


	/// <summary>
	/// For example, 3.5 seconds into a 7 second hold gives 0.5; the clamp keeps the value at 1 once
	/// the timer passes the limit.
	/// </summary>
	public float breathHoldPercent
	{
		get 
		{
			return Mathf.Clamp01 (this.breathHoldTimer / this.breathHoldTime);
		}
	}
	/// <summary>
	/// Starts at 1 when cooldown begins and falls to 0, because the cooldown timer counts down.
	/// </summary>
	public float breathHoldCooldownPercent
	{
		get 
		{
			return Mathf.Clamp01 (this.breathHoldCooldownTimer / this.breathHoldCooldownTime);
		}
	}

	/// <summary>
	/// Steps idle to active (through sel_HoldBreath) to cooldown to idle on unscaled time, so
	/// slowed time scale does not stretch the hold; the two checks are not else-linked, so the
	/// frame that enters cooldown also subtracts one frame from it.
	/// </summary>
	public void UpdateBreath()
	{
		if (this.breathState == BreathState.active) 
		{
			this.breathHoldTimer += Time.unscaledDeltaTime;

			if (this.breathHoldPercent >= 1f) 
			{
				breathHoldTimer = 0;
				// Entering cooldown invalidates the caches because the breath scales fall back to
				// 1.
				breathHoldCooldownTimer = breathHoldCooldownTime;
				InvalidateCache ();
				this.breathState = BreathState.cooldown;
			}
		}


		if (this.breathState == BreathState.cooldown) 
		{
			this.breathHoldCooldownTimer -= Time.unscaledDeltaTime;

			if (this.breathHoldCooldownTimer <= 0) 
			{
				// Both timers are rearmed for the next cycle; no cache invalidation is needed
				// because every breath scale is 1 in both cooldown and idle.
				breathHoldTimer = 0;
				breathHoldCooldownTimer = breathHoldCooldownTime;
				this.breathState = BreathState.idle;
			}
		}
	}

	/// <summary>
	/// Ignored unless idle; it restarts the hold timer and invalidates the caches so the zoom max
	/// and wobble are re-read under the breath scales.
	/// </summary>
	public void sel_HoldBreath()
	{
		if (this.breathState == BreathState.idle) 
		{
			this.breathState = BreathState.active;
			breathHoldTimer = 0;
			InvalidateCache ();
		}
	}

    /// <summary>
    /// Repeat fire is chosen only for a weapon that exists, is not bolt or breach action, is not a
    /// sniper and has at least one round; anything else fires a single shot.
    /// </summary>
    private bool doMultiBullets
    {
        get
        {
            if (this.myWeapon == null)
            {
                return false;
            }

            if (myWeapon.isBoltOrBreachAction)
            {
                return false;
            }

            if (!myWeapon.isBoltOrBreachAction && myWeapon.bulletsLeftInClip < 1)
            {
                return false;
            }

            if (myWeapon.myWeaponType == WeaponType.sniper)
            {
                return false;
            }

            return true;
        }
    }






    /// <summary>
    /// A positive level override replaces the base limit, the level's extra degrees are then added,
    /// then dragSnap while clamping and dragging; for example, base 60 with 10 extra degrees while
    /// dragging gives 60 + 10 + 5 = 75.
    /// </summary>
    public float defactoMaxRotationX
    {
        get
        {
            float maxRotation = this.maxRotationX;
            if (LevelBlob.Instance != null) {
                if (LevelBlob.Instance.overrideMaxLookSpan > 0f) {
                    maxRotation = LevelBlob.Instance.overrideMaxLookSpan;
                }
                maxRotation += LevelBlob.Instance.additionalLookDegrees;
            }

            if (IngameCamera.doRotationClamps && this.isDragging) {
                maxRotation += this.dragSnap;
            }

            return maxRotation;
        }
    }

    /// <summary>
    /// With the defaults this is 45, or 50 while dragging.
    /// </summary>
    public float defactoMaxRotationY
    {
        get
        {
            return this.maxRotationY + (this.isDragging ? this.dragSnap : 0f);
        }
    }

    public float dragMag
    {
        get { return new Vector2(this.currentDragX, this.currentDragY).magnitude; }
    }

    /// <summary>
    /// Needs a held button or finger and an accumulated drag above the threshold; for example, a
    /// drag of 0.3 by 0.3 has magnitude 0.42, which exceeds 0.4.
    /// </summary>
    public bool isDragging {
		get {
			return this.mouseOrFingerDown && dragMag > this.dragThreshhold;
		}
	}

	public float defactoRotationLerpSpeed
	{
		get
		{
			return this.rotationLerpSpeed;
		}
	}


	/// <summary>
	/// Returns one eased step toward the scoped FOV rather than the final value; ProcessZoom
	/// assigns the result to the camera every frame, and reloading snaps straight back to
	/// defaultFOV.
	/// </summary>
	public float GetFOV()
	{
		if (this.myState == ShootyState.reloading) {
			return this.defaultFOV;
		}

        if (this.cachedZoomMaxPending) {
            this.cachedZoomMaxPending = false;
            this.cachedZoomMax = this.myWeapon.defactoZoomMax (StatType.ACTUAL);
        }

		// For example, a zoom max of 2 times 20 at breath scale 1 gives a magnitude of 40; 70 - 40
		// = 30 lies inside the [4, 70] clamp, so diff is 40.
		float targetMag = (this.cachedZoomMax * 1.0f) * fieldOfViewZoomMultiplier * this.breathZoomScale;

		float targetFOV = defaultFOV;
		float actualFOV = targetFOV - targetMag;
		actualFOV = Mathf.Clamp (actualFOV, 4f, targetFOV);

		float diff = targetFOV - actualFOV;

		float actualYPercent = currentZoomPercent;
		bool doEarlyFOV = false;

		// While a sniper works its bolt, the sigmoid is sampled at one fifth of the zoom, so the
		// view widens partway during the cycle.
		if (myWeapon.myWeaponType == WeaponType.sniper && this.myWeapon.isBoltOrBreachAction && myState == ShootyState.breachOrBolt) {
			actualYPercent = this.currentZoomPercent * 0.2f;
		}

		// At full zoom with a sigmoid value of 1, wantedFOV is 70 - 40 = 30; at zero zoom it stays
		// at 70.
		float mult = this.zoomSigmoid.Evaluate (actualYPercent);
		float wantedFOV = defaultFOV - (diff*mult);

		// The step is the gap times the clamped delta time times 3, or 6 while recoiling, plus up
		// to 0.5 degree of recoil widening; for example, from 70 toward 30 at dt 0.016 the result
		// is 68.08.
		float lerpSpeed = this.isRecoiling ? 6 : 3;
		if (doEarlyFOV) {
			return wantedFOV;
		} else {
			return this.myCamera.fieldOfView + (wantedFOV - this.myCamera.fieldOfView) * Mathf.Clamp01 (Time.deltaTime) * lerpSpeed + this.currentRecoilPercent*0.5f;
		}
	}

	/// <summary>
	/// Unzoomed, the sigmoid is 0 and the result is 1; at full zoom with a sigmoid of 1 it is 1 /
	/// 3.2 ≈ 0.31, and with a breath stability of 2.7 it is 1 / 6.94 ≈ 0.14.
	/// </summary>
	public float defactoZoomSensitivityAdjustmentMultiplier
	{
		get
		{
			float multVal = this.zoomSigmoid.Evaluate (this.currentZoomPercent);
			return 1 / (1 + (multVal * 2.2f * this.breathStabilityScale));
		}
	}

	private float cachedZoomMax = 1.0f;
	public float cachedLabelZoomMax = 1.4f;

	/// <summary>
	/// The displayed magnification is the current zoom times the weapon's zoom max; for example,
	/// 0.5 × 4 = 2.
	/// </summary>
	public float defactoZoomLabelValue
	{
		get
		{
			if (this.cachedLabelZoomMaxPending) {
				this.cachedLabelZoomMaxPending = false;
				this.cachedLabelZoomMax = this.myWeapon.defactoZoomMax (StatType.ACTUAL);
			}
			return this.currentZoomPercent * this.cachedLabelZoomMax;
		}
	}

	[ContextMenu("TestReparent")]
	public void TestReparent()
	{
		myWeapon.transform.parent = null;
	}

	/// <summary>
	/// Hides every overlay, removes all TouchKit recognizers (not only the pinch one), unlocks the
	/// cursor and drops the tagging targets.
	/// </summary>
	public override void OnDisable(){

		base.OnDisable ();

		this.UpdateWidgetAlpha (0);

		this.RemovePinchy ();

		Cursor.lockState = CursorLockMode.None;

		this.currentTaggingTarget = null;
		this.lastTaggingTarget = null;
	}

	/// <summary>
	/// Each call registers another recognizer, so calling it twice doubles the zoom from each
	/// pinch; the pinch scale is cut to a fifth and tagged as PINCH.
	/// </summary>
	public void AddPinchy(){
		TKPinchRecognizer pinchRecognizer = new TKPinchRecognizer();
		pinchRecognizer.gestureRecognizedEvent += ( r ) =>
		{
			OnMouseZoom (r.deltaScale * 0.2f, DragSource.PINCH);
		};
		TouchKit.addGestureRecognizer( pinchRecognizer );
	}

	/// <summary>
	/// Clears every recognizer registered with TouchKit, including any added by other objects.
	/// </summary>
	public void RemovePinchy(){
		TouchKit.removeAllGestureRecognizers();

	}

	public Transform rotator {
		get {
			return rotationParent;
		}
	}

	/// <summary>
	/// Only the targets are zeroed; ProcessAiming then eases the view back to center over several
	/// frames.
	/// </summary>
	public void Centerview()
	{
		xRotationTarg = 0;
		yRotationTarg = 0;
	}



	/// <summary>
	/// Places the player at the level start, resets rotation, zoom and recoil state, spawns weapons
	/// when none exist and enters aimingAtThings; the initial yaw target is copied from the rotator
	/// so the first ProcessAiming call does not snap.
	/// </summary>
	public override CameraBase ManualStart()
	{
		base.ManualStart();

		if (firstStart)
        {
            firstStart = false;
            // cachedSoldierLayer keeps uint.MaxValue, which matches no layer, until this lookup
            // runs; ProcessTagging compares hit layers against it.
            cachedSoldierLayer = (uint)LayerMask.NameToLayer("NoProjector");
        }

		this.transform.position = LevelBlob.Instance.startTransform.position;
		this.transform.rotation = LevelBlob.Instance.startTransform.rotation;

		rotationParent.transform.position = this.cameraTargPoint.position;
		rotationParent.transform.rotation = LevelBlob.Instance.startTransform.rotation;

		myCamera.transform.localPosition = Vector3.zero;
		myCamera.transform.localRotation = Quaternion.identity;

		this.xRotationTarg = this.rotator.transform.localEulerAngles.y;
		this.xRotation = this.xRotationTarg;

		this.yRotationTarg = 0;
		this.yRotation = this.yRotationTarg;

		this.myCamera.fieldOfView = this.defaultFOV;
		this.currentZoomPercent = 0;
		this.targetZoomPercent = 0;

		this.mouseOrFingerDown = false;

		this.UpdateWidgetAlpha (0);

		this.isRecoiling = false;
		this.isFlinching = false;

		// Weapons are spawned only into an empty list, so ResetWeaponSlots must run first to spawn
		// a fresh set.
		if (weaponSlots.Count == 0) {
			SpawnWeapons ();
		}

		SetState (ShootyState.aimingAtThings);

		IngameUI.mustUpdateLeftHandedness = true;

		return this;

	}

	/// <summary>
	/// Detaches the muzzle flash, destroys the weapon objects immediately in reverse order and
	/// replaces the list; myWeapon then throws until weapons are spawned again.
	/// </summary>
	public void ResetWeaponSlots()
	{
		this.muzzleFlash.UpdateTargetTransform (null,0f);

		if (weaponSlots.Count > 0) {
			for (int i = weaponSlots.Count-1; i >= 0; i--) 
			{
				if (weaponSlots [i] != null) {
					GameObject.DestroyImmediate (weaponSlots [i].gameObject);
				}
			}
		}
		weaponSlots = new List<Weapon> ();
	}


	private ShootyState prevState;

	/// <summary>
	/// Every transition goes through here so that prevState stays accurate; the animation choice
	/// depends on it.
	/// </summary>
	public void SetState(ShootyState inState)
	{


		this.prevState = this.myState;
		this.myState = inState;

		// Returning to aiming plays the show animation after a sequence and the idle animation
		// from any other state except zoomingIn, so a completed zoom-in is not overridden by idle.
		if (inState == ShootyState.aimingAtThings) 
		{
			if (this.prevState != ShootyState.zoomingIn) {
				if (this.prevState == ShootyState.inSequence) {
					this.myWeapon.sel_Anim_Show ();
				} else {
					this.myWeapon.sel_Anim_Idle ();
				}
			}
		}


		// Any state outside aiming, firing and zooming drops fireHeld, which ends the repeat-fire
		// loop at its next check.
		if (inState == ShootyState.aimingAtThings || inState == ShootyState.firing || inState == ShootyState.zoomingIn || inState == ShootyState.zoomingOut) {

		} else {
			fireHeld = false;
		}
	}

	public Ray taggingRay;
	private RaycastHit taggingHit;
	/// <summary>
	/// Runs only while aiming, and ProcessTagging leaves lastTaggingTarget equal to
	/// currentTaggingTarget.
	/// </summary>
	public void ProcessTagging()
	{
		if (this.myState != ShootyState.aimingAtThings) {
			return;
		}
		this.currentTaggingTarget = null;
        // The cone tightens after the first level: a dot of 0.9994 is about 2 degrees off the
        // crosshair and 0.99 is about 8 degrees.
        float tagMinDot = TutorialManager.AtLeast (TutState.doneFirstLevel) ? 0.9994f : 0.99f;
        BipedBase closestTarget = SelectableManager.Instance.FindBipedNearestCrosshairs (this.myCamera.transform, tagMinDot);
		if (closestTarget != null) {
			this.currentTaggingTarget = closestTarget;
		}

		// The ray runs only when the cone found a biped; if it hits a damage point on the soldier
		// layer, that point's biped replaces the cone's choice.
		if (this.currentTaggingTarget != null) {
			this.taggingRay.origin = this.myCamera.transform.position;
			this.taggingRay.direction = this.myCamera.transform.forward;

			float maxDistance = this.myWeapon.defactoMaxRange (StatType.ACTUAL)*4;
			// The ray reaches four times the weapon's range, and QueryTriggerInteraction.Collide
			// makes trigger colliders count as hits.
			if (Physics.Raycast (this.taggingRay, out this.taggingHit, maxDistance,65535,QueryTriggerInteraction.Collide) && this.taggingHit.collider != null) {
				if (this.taggingHit.collider.gameObject.layer == this.cachedSoldierLayer) {
					BipedDamagePoint damagePoint = this.taggingHit.collider.gameObject.GetComponent<BipedDamagePoint> ();
					if (damagePoint != null) {
						this.currentTaggingTarget = damagePoint.myBiped;
					}
				}
			}
		}

		this.lastTaggingTarget = this.currentTaggingTarget;
	}

	[Header("Damage Sequence Cache")]
	public DamageTaker cachedDamageTaker;
	public Collider cachedCollider;
	public float cachedTargetDistance;
	public bool cachedDamageWasHeadhshot;
	public float cachedDamageAmount;
	public Vector3 cachedDamageSourcePoint = Vector3.zero;
	public Vector3 cachedDamageTargetPoint = Vector3.zero;
	public string cachedDamageString = "dmg string";

	/// <summary>
	/// Fires one hitscan shot and returns the target only when the hit should start a kill
	/// sequence; in that case no damage is applied here. Otherwise it applies damage and effects
	/// itself and returns null, as it does for misses, and the damage amount, label and headshot
	/// flag are rewritten only when the ray hits something.
	/// </summary>
	public DamageTaker RayTraceWouldTriggerSequence()
	{
		cachedDamageTaker = null;
		cachedCollider = null;
		cachedDamageTargetPoint = Vector3.zero;

        // The aim point sits at 1.1 times the range so a jitter offset there changes direction
        // only slightly; the ray itself is limited to the range.
        Vector3 farTarg = myCamera.transform.position + (myCamera.transform.forward * myWeapon.defactoMaxRange(StatType.ACTUAL) * 1.1f);

        // The jitter chance is 1 / (stability × 8 for snipers, or × 4 otherwise); for example, a
        // sniper with stability 5 jitters on 1 shot in 40, and only after the first level.
        float stability = myWeapon.defactoStability(StatType.ACTUAL) * (myWeapon.myWeaponType == WeaponType.sniper ? 8 : 4);
        float jitterChance= 1f / stability;

        if (UnityEngine.Random.value < jitterChance && TutorialManager.AtLeast(TutState.doneFirstLevel))
        {

            float jitterRange = 1.4f;
            farTarg += myCamera.transform.right * UnityEngine.Random.Range(-jitterRange, jitterRange);
            farTarg += myCamera.transform.up * UnityEngine.Random.Range(-jitterRange, jitterRange);
        }
		

        Vector3 rayDir = (farTarg - myCamera.transform.position).normalized;
		
		Ray r = new Ray (myCamera.transform.position, rayDir);
		
		RaycastHit hit;
		if (Physics.Raycast (r, out hit, myWeapon.defactoMaxRange(StatType.ACTUAL),65535,QueryTriggerInteraction.Collide)) {
			
			// The taker is looked up in order: a damage point's biped with its label and headshot
			// flag, then a DamageTaker on the collider, then one on its parent.
			DamageTaker taker = null;
			this.cachedDamageString = string.Empty;
            this.cachedDamageWasHeadhshot = false;

            if (taker == null)
            {
                BipedDamagePoint damagePoint = hit.collider.gameObject.GetComponent<BipedDamagePoint>();
                if (damagePoint != null)
                {
                    taker = damagePoint.myBiped;
                    this.cachedDamageString = damagePoint.damageString;
                    this.cachedDamageWasHeadhshot = damagePoint.isHeadShot;
                }

            }

			if (taker == null) {
				taker = hit.collider.gameObject.GetComponent<DamageTaker> ();
			}

			if (taker == null && hit.collider.transform.parent != null) {
				taker = hit.collider.transform.parent.gameObject.GetComponent<DamageTaker> ();
			}

			if (taker != null) {

				if (!taker.dead) {
					// Damage is simulated first so the kill decision and cachedDamageAmount come
					// without changing the taker's health.
					this.cachedDamageAmount = taker.SimulateDamageFromSource (this, myWeapon.actualSpawnPosition.position, hit.point, this.cachedDamageWasHeadhshot);
					this.cachedDamageTaker = taker;
					this.cachedCollider = hit.collider;
					this.cachedDamageSourcePoint = myWeapon.actualSpawnPosition.position;
					this.cachedDamageTargetPoint = hit.point;
					this.cachedTargetDistance = (hit.point - this.myCamera.transform.position).magnitude;

					// A kill sequence is allowed when the level marks a killshot as ending the
					// game, when the taker always does a killshot outside special levels, under
					// instantKills, or during the firing steps of the tutorial.
					bool withStatsDoesKillshot = LevelBlob.Instance.KillShotWouldEndGame;
					if (taker.alwaysDoKillshot && (LevelManager.Instance.currentLevelType != LevelType.special)) {
						withStatsDoesKillshot = true;
					}
					if (instantKills) {
						withStatsDoesKillshot = true;
					}

					if (TutorialManager.BetweenInclusive(TutState.howToFire, TutState.doneFiring)) {
						withStatsDoesKillshot = true;
					}

					// Only a non-decorative taker that the simulated hit would kill starts the
					// sequence; every other hit takes real damage below.
					if (withStatsDoesKillshot && (taker.simulatedHealth <= 0 && taker.isDecorative() == false)) {
						return taker;
					} else {

						// Entry particles face back toward the muzzle, and the applied damage is
						// added to the level total and shown as a label when the taker allows it.
						float actualDamage = taker.TakeDamageFromDamageSource (this, myWeapon.actualSpawnPosition.position, hit.point, this.cachedDamageWasHeadhshot);

						if (taker.hitscanEntryParticle1 != ExplosionGraphics.none) {
							ParticleBase p = ParticleManager.Instance.SpawnParticle (taker.hitscanEntryParticle1, hit.point);
							p.transform.forward = myWeapon.actualSpawnPosition.forward * -1f;
						}
						if (taker.hitscanEntryParticle2 != ExplosionGraphics.none) {
							ParticleBase p = ParticleManager.Instance.SpawnParticle (taker.hitscanEntryParticle2, hit.point);
							p.transform.forward = myWeapon.actualSpawnPosition.forward * -1f;
						}
						LevelBlob.totalDamageDealt += actualDamage;
						if (taker.showDamageLabels) {
							HitLabelManager.Instance.AddHitLabel (hit.point, actualDamage);
						}
					}

				} else {
					// A dead taker gets only the first entry particle; cachedDamageTaker stays
					// null, so sel_FireX broadcasts the generic shot sound.
					if (taker.hitscanEntryParticle1 != ExplosionGraphics.none) {
						ParticleBase p = ParticleManager.Instance.SpawnParticle (taker.hitscanEntryParticle1, hit.point);
						p.transform.forward = myWeapon.actualSpawnPosition.forward * -1f;
					}
				}

				
			

			} else {
                // The impact puff is skipped for objects whose name contains cactus or tree in any
                // letter case, and sits 0.01 off the surface along its normal.
                string soundTargetName = hit.collider.gameObject.name.ToLowerInvariant();
                if (soundTargetName.IndexOf("cactus") == -1 && soundTargetName.IndexOf("tree") == -1)
                {
                    ParticleBase p = ParticleManager.Instance.SpawnParticle(ExplosionGraphics.BulletHitGround, hit.point + (hit.normal * 0.01f));
                    p.transform.forward = hit.normal;
                }


				ParticleBase trail = ParticleManager.Instance.SpawnParticle (ExplosionGraphics.NormalBulletTrail, myWeapon.actualSpawnPosition.position);
				Vector3 targDir = hit.point - myWeapon.actualSpawnPosition.position;
				float distanceFrom = targDir.magnitude;
				
				trail.transform.forward = targDir.normalized;
				// The trail's z scale is set to the muzzle-to-hit distance so it stretches exactly
				// to the impact point.
				trail.transform.localScale = new Vector3 (trail.transform.localScale.x, trail.transform.localScale.y, distanceFrom);

				this.cachedDamageTargetPoint = hit.point;

				// A miss that passes a biped inside a very tight cone shows a zero-damage label on
				// that biped.
				var closestTarget = SelectableManager.Instance.FindBipedNearestCrosshairs (this.myCamera.transform, 0.9999f);
				if (closestTarget!=null) {
					HitLabelManager.Instance.AddHitLabel (closestTarget.transform.position, 0);
				}
			}
		}
		return null;
	}

	public float GiveMeYourMaxRange()
    {
        return myWeapon.defactoMaxRange(StatType.ACTUAL);
	}

	/// <summary>
	/// Measures from this transform, not the camera, to the first hit along the camera's forward
	/// within 100 times the range, and returns 0 when nothing is hit.
	/// </summary>
	public float GiveMeYourDistance()
	{
        Ray r = new Ray(myCamera.transform.position, myCamera.transform.forward);
        RaycastHit hit;
        if (Physics.Raycast(r, out hit, myWeapon.defactoMaxRange(StatType.ACTUAL)*100f, 65535, QueryTriggerInteraction.Collide)) {
            return (hit.point - this.transform.position).magnitude;
		}
        return 0;
	}


	public void sel_UnFire()
	{
		fireHeld = false;
	}

	/// <summary>
	/// Outside aimingAtThings a press is normally blocked and stamped in lastBlockTime. If a later
	/// press arrives more than 2 seconds after that stamp while still showing, hiding or firing
	/// without fireHeld, the weapon is forced into showingWeapon and the shot goes ahead; for
	/// example, blocked at 10 seconds, then pressed at 12.5 seconds while hiding.
	/// </summary>
	public void sel_Fire()
	{

		if (this.myState != ShootyState.aimingAtThings) {
			bool jammedDanger = false;

			if ((this.lastBlockTime > -1) && Time.unscaledTime > lastBlockTime + 2f) {
				if ((this.myState == ShootyState.showingWeapon) ||
					(this.myState == ShootyState.hidingWeapon) ||
					(this.myState == ShootyState.firing && !fireHeld)) {
					Debug.LogError (" Unjamming weapon from state" + myState);

					SetState (ShootyState.showingWeapon);
					jammedDanger = true;

				}
			}
			if (!jammedDanger) {
				this.lastBlockTime = Time.unscaledTime;
				return;
			}
		}

		// Clearing the stamp means the next blocked press starts a fresh 2 second wait.
		this.lastBlockTime = -1;


        // Before the first level is done, firing works only in the tutorial's fire and finishing
        // steps.
        if (TutorialManager.AtLeast(TutState.doneFirstLevel) == false && TutorialManager.currentState != TutState.howToFire && TutorialManager.currentState != TutState.finishThem)
        {
            Debug.Log("Firing Blocked - tutorial state " + TutorialManager.currentState);
            return;
        }
		if (this.doMultiBullets) {

			// Any running loop is stopped before a new one starts, so only one repeat-fire
			// coroutine drives shots.
			this.StopRepeatFire ();
			this.StartRepeatFire ();

		}else{

			this.StopRepeatFire ();
			sel_FireX( true);
		}
	}

    /// <summary>
    /// Scatters the interval by ±10% and is re-read on every wait check, so the threshold varies
    /// slightly within a single wait.
    /// </summary>
    private float intraBulletFireRate
    {
        get
        {
            float firingSpeed = this.myWeapon.defactoFiringSpeed(StatType.ACTUAL); // MAGIC NUMBER
            return firingSpeed * UnityEngine.Random.Range(0.9f, 1.1f);
        }
    }



	public float tutorialTimer = 0;

	/// <summary>
	/// doingRefire marks that the coroutine owns firing; fireHeld is the loop's keep-going flag,
	/// cleared on release and by SetState.
	/// </summary>
	public bool doingRefire = false;
	public bool fireHeld = false;

	public Coroutine repeatFireCoroutine;

	/// <summary>
	/// Overwrites the stored coroutine handle, which is why callers stop the previous loop first.
	/// </summary>
	public void StartRepeatFire()
	{
		this.doingRefire = true;
		this.fireHeld = true;

		this.repeatFireCoroutine = StartCoroutine(Co_Sel_Fire ());
	}

    /// <summary>
    /// Barrel smoke follows only a loop that was running, and only while this component and object
    /// are active, since Unity cannot start a coroutine on an inactive object.
    /// </summary>
    public void StopRepeatFire()
    {
        if (this.doingRefire && this.enabled && gameObject.activeSelf)
        {
            StartCoroutine(SpawnSmoke());
        }
        this.doingRefire = false;

        this.fireHeld = false;
        if (repeatFireCoroutine != null)
        {
            StopCoroutine(repeatFireCoroutine);
        }
    }

    /// <summary>
    /// Any focus change and any pause or resume, whatever the flag's value, ends held fire and
    /// returns to aiming.
    /// </summary>
    public void OnApplicationFocus(bool inFocusState)
    {
        StopRepeatFire();
        SetState(ShootyState.aimingAtThings);
    }

    public void OnApplicationPause(bool inPauseState)
    {
        StopRepeatFire();
        SetState(ShootyState.aimingAtThings);
    }


    /// <summary>
    /// Each pass lets CheckReload start a breach or reload, which ends the loop, then fires and
    /// waits in 0.05 second scaled-time steps until the interval has passed, so an interval of 0.12
    /// seconds becomes about 0.15 seconds. The loop also ends if the camera leaves INGAME mode or
    /// the state leaves aiming and firing.
    /// </summary>
    public IEnumerator Co_Sel_Fire(){
		float waitStartTime = Time.time;
		float timeWaited = 0f;

		while (CheckReload() == false && this.fireHeld) {

			this.sel_FireX ( true);

			waitStartTime = Time.time;
			timeWaited = 0f;
			while (timeWaited < this.intraBulletFireRate) 
			{
				timeWaited = Time.time - waitStartTime;
				yield return new WaitForSeconds (0.05f);
			}

			if (CameraManager.Instance.currentMode != CamMode.INGAME) {
				this.StopRepeatFire ();
				yield break;
			}

			if (this.myState != ShootyState.aimingAtThings && this.myState != ShootyState.firing) {
				this.StopRepeatFire ();
				yield break;
			}
		}

		this.StopRepeatFire ();
		yield break;
	}

	/// <summary>
	/// Returns true when it started a breach or reload, which callers treat as stopping fire;
	/// otherwise it forces aimingAtThings, which keeps the repeat loop's state check passing after
	/// each shot.
	/// </summary>
	public bool CheckReload()
	{

		if (myWeapon.bulletsLeftInClip > 0) {
			if (myWeapon.isBoltOrBreachAction && myWeapon.bulletsLeftTillBreach <= 0) {
				sel_Breach ();
				return true;
			}else {
				SetState(ShootyState.aimingAtThings);
			}
		} else 
		{
			// An empty clip plays the weapon's empty sound and starts a reload right away.
			SoundManager.Instance.PlaySound((myWeapon.myWeaponType == WeaponType.sniper) ? SoundID.sniper_empty : SoundID.assrifle_empty,this.transform.position);
			sel_Reload ();
			return true;
		}
		return false;
	}
	public List<ParticleBase> activeMuzzleFlashes = new List<ParticleBase>();

	/// <summary>
	/// The loop runs backwards and re-checks the bound, so it still works if destroying a flash
	/// removes entries from the list.
	/// </summary>
	public void DestroyMuzzleFlashes()
	{
		for (int i = this.activeMuzzleFlashes.Count-1; i >= 0; i--) {
			if (i < this.activeMuzzleFlashes.Count && this.activeMuzzleFlashes [i] != null) {
				DestroyImmediate (this.activeMuzzleFlashes [i].gameObject);
			}
		}
		this.activeMuzzleFlashes.Clear ();
	}

	/// <summary>
	/// Damage-taker colliders are switched on only around the ray trace. Every shot then broadcasts
	/// a sound, radius 10 for misses or the taker's own radius, and counts killshot metres when the
	/// taker is dead after the hit.
	/// </summary>
	public void sel_FireX(bool consumeBullets)
	{

		SelectableManager.Instance.SetCollidersOnDamageTakers (true);
		DamageTaker killShotTarget = RayTraceWouldTriggerSequence ();
		SelectableManager.Instance.SetCollidersOnDamageTakers (false);

         
        if (this.cachedDamageTaker == null) {
            SelectableManager.Instance.BroadcastSoundOrAlert(BroadcastAction.HEARDSOUND, this.defactoBulletSoundRadius, cachedDamageTargetPoint, null, null);
        } else {
            SelectableManager.Instance.BroadcastSoundOrAlert(BroadcastAction.HEARDSOUND, this.cachedDamageTaker.broadcastRadius_Sound, cachedDamageTargetPoint, null, this.cachedDamageTaker);

            if (cachedDamageTaker.dead)
            {
                Stats.Instance.AddKillshotMetres((int)this.cachedTargetDistance);
            }
        }



        // A lethal target skips the normal shot: flashes are cleared, the target is prepared, and
        // bullet time starts from the cached muzzle and hit points.
        if (killShotTarget != null) { 

			float maxTimeScale = 1f;
			bool killCamForced = false;
			bool killCamForcedOn = false;
			if (killCamForced && !killCamForcedOn) {
				maxTimeScale = -1;
			}

			this.DestroyMuzzleFlashes ();

			killShotTarget.PrepareToBeSlowmotionTarget ();
			killShotTarget.EnableRayTraceColliders (true);

			MotionManager.Instance.currentTarget = null;
			MotionManager.Instance.RegisterKillCam (this, -1,0.001f,true);

			// The tutorial's finishing step advances to watching the sequence, and the UI is told
			// to refresh.
			if (TutorialManager.currentState == TutState.finishThem) 
			{
				TutorialManager.currentState = TutState.watchingSequence;
				IngameUI.mustUpdateLeftHandedness = true;
				IngameUI.Instance.UpdateProgressBars ();
			}

			CameraManager.Instance.DoBulletTime (this, this.cachedDamageTaker, this.cachedDamageSourcePoint, cachedDamageTargetPoint, this.myWeapon.actualSpawnPosition, this.cachedDamageWasHeadhshot, maxTimeScale);



		} else {

			// Any muzzle upgrade above tier 0 swaps in the silenced sound for the weapon type.
			if (myWeapon.UpgradeForType (UpgradeType.muzzle).actualTier > 0) {
				SoundManager.Instance.PlaySound ((myWeapon.myWeaponType == WeaponType.sniper) ? SoundID.sniper_silenced : SoundID.assrifle_silenced, myWeapon.muzzleSmokePosition.position);
			} else {
				SoundManager.Instance.PlaySound ((myWeapon.myWeaponType == WeaponType.sniper) ? SoundID.sniper_single : SoundID.assrifle_single, myWeapon.muzzleSmokePosition.position);
			}

			SoundManager.Instance.PlaySound (SoundID.headshot, myWeapon.muzzleSmokePosition.position);

            this.NotifyIngameUI();

            // The muzzle particle spawns only while the gun is visible, nudged 0.05 back along the
            // barrel, and parented to the rotator so it turns with the view.
            if (this.UpdateGunVisibility (false) == true) {
				Vector3 nudgedBackPos = myWeapon.actualSpawnPosition.position - myWeapon.actualSpawnPosition.forward * 0.05f;

				ParticleBase p1 = ParticleManager.Instance.SpawnParticleWithForwardVector (ExplosionGraphics.muzzle_3, nudgedBackPos, myWeapon.actualSpawnPosition.forward);
				p1.transform.parent = rotationParent.transform;
				activeMuzzleFlashes.Add (p1);
			}

			myWeapon.sel_Anim_Fire (consumeBullets, this.isZoomed);
			sel_Recoil ();

		}

       
        // The muzzle flash follows the spawn point on both paths, but is shown only while the gun
        // is visible.
        if (this.muzzleFlash != null)  {
            this.muzzleFlash.UpdateTargetTransform(myWeapon.actualSpawnPosition,0f);

            if (this.muzzleFlash != null && this.UpdateGunVisibility(false)==true) {
				this.muzzleFlash.gameObject.SetActive (true);
				this.muzzleFlash.ShootRandom (1f);
			}
		}


		CrossHair.pendingReaction = true;

		this.UpdateGunVisibility (false);
		// Entering firing lets the weapon's OnFireComplete callback run CheckReload, which returns
		// the state to aiming.
		SetState (ShootyState.firing);

        // Single shots get delayed barrel smoke here; a repeat loop gets its smoke once, when
        // StopRepeatFire ends it.
        if (doingRefire == false && this.enabled && gameObject.activeSelf && consumeBullets) {
            StartCoroutine(SpawnSmoke());
        }

    }

    /// <summary>
    /// A popup appears only for a BipedBase taker with a positive damage amount; health below 0
    /// reports a kill, above 0 a hurt, and exactly 0 neither.
    /// </summary>
    public void NotifyIngameUI() {
        if (this.cachedDamageString != null && this.cachedDamageAmount > 0f) {

            bool gotKilled = this.cachedDamageTaker != null && this.cachedDamageTaker.health < 0f;
            bool gotHurt = this.cachedDamageTaker != null && this.cachedDamageTaker.health > 0f;
            bool isEnemy = this.cachedDamageTaker is BipedBase;

            if (gotKilled || gotHurt) {

                if (isEnemy && Toaster.Instance != null) {
                    Toaster.Instance.NotifyDamagePopup (this.cachedDamageAmount, this.cachedDamageString, gotKilled);
                }

                
            }
        }

    }

    /// <summary>
    /// Waits in scaled time, then spawns smoke only while any game is running and the current
    /// weapon is active, parented to the muzzle so it follows the gun.
    /// </summary>
    public IEnumerator SpawnSmoke(float spawnDelay = 0.8f) {
        yield return new WaitForSeconds(spawnDelay);

        if (GameState.anyInGame && this.myWeapon.gameObject.activeInHierarchy)
        {
            ParticleBase smoke = ParticleManager.Instance.SpawnParticle(ExplosionGraphics.BarrelSmoke, myWeapon.actualSpawnPosition.position);
            smoke.transform.parent = myWeapon.actualSpawnPosition.transform;
        }
    }

	/// <summary>
	/// Signs of ±1 that sel_Recoil flips with a 50% chance each shot.
	/// </summary>
	public float recoilXDirection = 1f;
	public float recoilYDirection = 1f;

	public float flinchXDirection = 1f;
	public float flinchYDirection = 1f;

	/// <summary>
	/// Ignored during a sequence; each shot restarts the recoil curve from 0 rather than stacking.
	/// </summary>
	public void sel_Recoil()
	{
		if (this.myState == ShootyState.inSequence) {
			return;
		}

        if (UnityEngine.Random.value > 0.5f) {
			this.recoilXDirection *= -1;
		}
		if (UnityEngine.Random.value > 0.5f) {
			this.recoilYDirection *= -1;
		}

		this.isRecoiling = true;
		this.currentRecoilPercent = 0;
	}

	/// <summary>
	/// Nine calls in ten return early, and a flinch that does start picks fresh random signs.
	/// </summary>
	public void sel_Flinch()
	{

        if (UnityEngine.Random.value > 0.1f) {
			return;
		}

		if (this.myState == ShootyState.inSequence) {
			return;
		}

		this.isFlinching = true;
		this.currentFlinchPercent = 0;
		this.flinchXDirection = (UnityEngine.Random.value > 0.5f) ? 1 : -1;
		this.flinchYDirection = (UnityEngine.Random.value > 0.5f) ? 1 : -1;
	}


	/// <summary>
	/// Enters breachOrBolt, which blocks fire and makes GetFOV and the sniper overlays respond; the
	/// weapon's OnBreechComplete callback returns to aiming.
	/// </summary>
	public void sel_Breach()
	{
		SetState (ShootyState.breachOrBolt);
		myWeapon.sel_Anim_Breech ();
		SoundManager.Instance.PlaySound (SoundID.assrifle_empty);
	}

	public void OnBreechComplete(){
		SetState (ShootyState.aimingAtThings);
	}

	/// <summary>
	/// Enters reloading, so GetFOV snaps to defaultFOV and the overlays fade; OnReloadComplete
	/// returns to aiming.
	/// </summary>
	public void sel_Reload()
	{
		SetState (ShootyState.reloading);
        SoundManager.Instance.PlaySound((myWeapon.myWeaponType == WeaponType.sniper) ? SoundID.sniper_reload : SoundID.assrifle_reload, myWeapon.muzzleSmokePosition.position);
		myWeapon.sel_Anim_Reload ();
	}

	public void OnReloadComplete(){
		SetState(ShootyState.aimingAtThings);
	}

	[ContextMenu("sel_anim_fire")]
	public void FireTest()
	{
		myWeapon.sel_Anim_Fire (true, false);
	}

	/// <summary>
	/// Ignored while the repeat loop runs, because the loop calls CheckReload itself between shots.
	/// </summary>
	public void OnFireComplete()
	{
		if (doingRefire) {
			Debug.LogError ("OnFireComplete while doing refire!");
		} else {

			this.CheckReload ();

		}
	}

	/// <summary>
	/// Completion callbacks act only in their matching state, so a stale callback cannot yank the
	/// state out of firing or reloading.
	/// </summary>
	public void OnZoomComplete()
	{
		if (myState == ShootyState.zoomingIn) {
			SetState(ShootyState.aimingAtThings);
		} else {
			Debug.LogError("ignoring OnZoomComplete - current state is "+myState + " zoom " + this.currentZoomPercent + " zt " + this.targetZoomPercent);
		}

	}
	public void OnUnZoomComplete()
	{
		if (myState == ShootyState.zoomingOut) {
			SetState(ShootyState.aimingAtThings);
		} else {
			Debug.LogError("ignoring UNZoomComplete - current state is "+myState + " zoom " + this.currentZoomPercent + " zt " + this.targetZoomPercent);
		}

	}

	/// <summary>
	/// ZOOM_THRESH is the zoom percent that counts as zoomed; ZOOM_SNAP_THRESH serves as the
	/// zoom-ease snap distance, the overlay visibility cutoff and one tutorial arrival distance.
	/// </summary>
	const float ZOOM_THRESH = 0.06f;
	const float ZOOM_SNAP_THRESH = 0.1f;

    /// <summary>
    /// The default of -1 keeps the current alphas; any other value forces all four overlays to it
    /// before visibility is set from the alpha.
    /// </summary>
    public void UpdateWidgetAlpha(float overrideValue = -1)
    {
        if (overrideValue != -1)
        {
            this.overlay_sniper_zoomed.alpha = overrideValue;
            this.overlay_sniper_unzoomed.alpha = overrideValue;
            this.overlay_rifle_zoomed.alpha = overrideValue;
            this.overlay_rifle_unzoomed.alpha = overrideValue;
        }

        float thresh = ZOOM_SNAP_THRESH;

        this.overlay_sniper_zoomed.gameObject.SetActive((this.overlay_sniper_zoomed.alpha > thresh));
        this.overlay_sniper_unzoomed.gameObject.SetActive((this.overlay_sniper_unzoomed.alpha > thresh));
        this.overlay_rifle_zoomed.gameObject.SetActive((this.overlay_rifle_zoomed.alpha > thresh));
        this.overlay_rifle_unzoomed.gameObject.SetActive((this.overlay_rifle_unzoomed.alpha > thresh));

        if (breathState == BreathState.active) {

            this.overlay_sniper_zoomed.transform.localScale = Vector3.one * breathZoomScale;
            this.overlay_sniper_unzoomed.transform.localScale = Vector3.one * breathZoomScale;
            this.overlay_rifle_zoomed.transform.localScale = Vector3.one * breathZoomScale;
            this.overlay_rifle_unzoomed.transform.localScale = Vector3.one * breathZoomScale;

        }


    }

    /// <summary>
    /// -1 means no blocked press is pending for the unjam check in sel_Fire.
    /// </summary>
    public float lastBlockTime = -1;

    public float defactoBulletSoundRadius
    {
        get
        {
            return 10f;
        }
    }

    public float jamVal1 = 0.05f;
	public float jamVal2 = 0.1f;
	public float jamVal3 = 0.15f;

	public int frameDelay = 1;

	public void TestJam()
	{
		StartCoroutine (Co_TestJam ());
	}

	/// <summary>
	/// Sets both zoom values straight to each step with a frame gap between them; with the
	/// defaults, 0.05 stays under ZOOM_THRESH and 0.1 crosses it, so ZoomToPercent sees isZoomed
	/// false and starts a zoom-in.
	/// </summary>
	public IEnumerator Co_TestJam()
	{
		this.ZoomToPercent (this.jamVal1);
		this.targetZoomPercent = this.jamVal1;
		this.currentZoomPercent = this.jamVal1;

		for (int i = 0; i < frameDelay; i++) {
			yield return new WaitForEndOfFrame ();
		}

		this.ZoomToPercent (this.jamVal2);
		this.targetZoomPercent = this.jamVal2;
		this.currentZoomPercent = this.jamVal2;


	}

    public bool lastShowGun = true;

    /// <summary>
    /// The gun is hidden only for a zoomed sniper that is aiming or firing outside BULLET mode; a
    /// change invalidates the caches, and the return value tells callers whether muzzle effects
    /// should show.
    /// </summary>
    public bool UpdateGunVisibility(bool allowInBulletMode=false)
	{
		bool showGun = true;


        if (CameraManager.Instance.currentMode != CamMode.BULLET) { 

            if (this.myWeapon != null) {
			if (this.myWeapon.myWeaponType == WeaponType.sniper) {
				if (this.isZoomed) {
					if (this.myState == ShootyState.firing || this.myState == ShootyState.aimingAtThings) {
						showGun = false;
					}

				}
			}
		}
        }

        if (lastShowGun != showGun) {
            InvalidateCache();
        }

        this.lastShowGun = showGun;

        ShowGun (showGun);
        return showGun;
	}

	/// <summary>
	/// Acts on the camera manager's active camera. Setting the bit with OR and then toggling it
	/// with XOR always clears the GunLayer bit, whatever its earlier state.
	/// </summary>
	private void ShowGun(bool visibility)
	{
		if (visibility) {
			CameraManager.Instance.activeCamera.cullingMask |= 1 << LayerMask.NameToLayer ("GunLayer");
		} else {
			CameraManager.Instance.activeCamera.cullingMask |= 1 << LayerMask.NameToLayer ("GunLayer");
			CameraManager.Instance.activeCamera.cullingMask ^= 1 << LayerMask.NameToLayer ("GunLayer");
		}
	}

	/// <summary>
	/// At 2.24 per second of unscaled time a recoil lasts about 0.45 seconds; the offsets are
	/// zeroed once it ends, so the finishing frame shows no kick.
	/// </summary>
	public void ProcessRecoil()
	{
		if (this.isRecoiling) {
			this.currentRecoilPercent += Time.unscaledDeltaTime * 2.24f;

			if (this.currentRecoilPercent >= 1) {
				this.isRecoiling = false;
				this.currentRecoilPercent = 0;
			}

			this.recoilX = this.horizontalShakeAnimator.Evaluate (this.currentRecoilPercent) * this.recoilXDirection;
			this.recoilY = this.verticalShakeAnimator.Evaluate (this.currentRecoilPercent) * this.recoilYDirection;
		}

		if (this.isRecoiling == false) {
			this.recoilX = 0;
			this.recoilY = 0;
		}
	}

	/// <summary>
	/// At 0.24 per second a flinch lasts about 4.2 seconds, with offsets at 0.24 times the shake
	/// curves.
	/// </summary>
	public void ProcessFlinching()
	{
		if (this.isFlinching) {
			this.currentFlinchPercent += Time.unscaledDeltaTime * 0.24f; //MAGIC NUMBER

			if (this.currentFlinchPercent >= 1) {
				this.isFlinching = false;
				this.currentFlinchPercent = 0;
			}

			this.flinchX = this.horizontalShakeAnimator.Evaluate (this.currentFlinchPercent) * 0.24f * this.flinchXDirection; //MAGIC NUMBER
			this.flinchY = this.verticalShakeAnimator.Evaluate (this.currentFlinchPercent) * 0.24f * this.flinchYDirection; //MAGIC NUMBER
		}

		if (this.isFlinching == false) {
			this.flinchX = 0;
			this.flinchY = 0;
		}
	}

	public void ProcessZoom()
	{
        // Before the zoom step of the tutorial, zoom is pinned at 0.
        if (TutorialManager.AtLeast(TutState.howToZoom) == false)
        {
            this.targetZoomPercent = 0;
            this.currentZoomPercent = 0;
        }

		// For example, a target of 1 from 0 at dt 0.016 and the default speed moves by 0.128;
		// within 0.1 of the target it snaps there.
		this.currentZoomPercent += (this.targetZoomPercent - this.currentZoomPercent) * Mathf.Clamp01(Time.unscaledDeltaTime) * this.zoomLerpSpeed * 4; //MAGIC NUMBER
		if (Mathf.Abs (this.targetZoomPercent - this.currentZoomPercent) < ZOOM_SNAP_THRESH) {
			this.currentZoomPercent = this.targetZoomPercent;
		}

		// The sniper scope overlay fades in when zoomed and the plain one when not, both hidden
		// during reload or bolt work; the rifle overlays are zeroed.
		if (this.myWeapon.myWeaponType == WeaponType.sniper) {
			float zoomedAlpha = (this.isZoomed && this.myState != ShootyState.reloading && this.myState != ShootyState.breachOrBolt) ? 1 : 0;
			float unzoomedAlpha = (!this.isZoomed && this.myState != ShootyState.reloading && this.myState != ShootyState.breachOrBolt) ? 1 : 0;

			this.overlay_sniper_zoomed.alpha += (zoomedAlpha - this.overlay_sniper_zoomed.alpha) * Time.deltaTime * 10;
			this.overlay_sniper_unzoomed.alpha += (unzoomedAlpha - this.overlay_sniper_unzoomed.alpha) * Time.deltaTime * 10;

			this.overlay_rifle_zoomed.alpha = 0;
			this.overlay_rifle_unzoomed.alpha = 0;


			this.UpdateWidgetAlpha ();
		}

		// Rifle overlays hide only during reload, not during bolt work; weapon types other than
		// sniper and rifle leave every overlay alpha untouched.
		if (this.myWeapon.myWeaponType == WeaponType.rifle) 
		{
			float zoomedAlpha = (this.isZoomed && this.myState != ShootyState.reloading) ? 1 : 0;
			float unzoomedAlpha = (!this.isZoomed && this.myState != ShootyState.reloading) ? 1 : 0;


			this.overlay_sniper_zoomed.alpha = 0;
			this.overlay_sniper_unzoomed.alpha= 0;

			
			this.overlay_rifle_zoomed.alpha += (zoomedAlpha - this.overlay_rifle_zoomed.alpha) * Time.deltaTime * 10;
			this.overlay_rifle_unzoomed.alpha += (unzoomedAlpha - this.overlay_rifle_unzoomed.alpha) * Time.deltaTime * 10;

			this.UpdateWidgetAlpha ();
		}
		
		this.myCamera.fieldOfView = this.GetFOV ();
	}

	/// <summary>
	/// Only zooms deeper than 0.5 are reduced, each to three quarters; for example, 0.8 becomes
	/// 0.6.
	/// </summary>
	public void ZoomOutABit()
	{
		if (this.currentZoomPercent > 0.5f) {
			this.ZoomToPercent (this.currentZoomPercent * 0.75f);
		}
	}

	/// <summary>
	/// Clamps the target and starts the zoom animation when the target crosses ZOOM_THRESH relative
	/// to the eased zoom. The animation plays only while aiming, so once zoomingIn or zoomingOut
	/// begins, further calls during the ease only move the target.
	/// </summary>
	public void ZoomToPercent(float inPercent)
	{
		bool useWeaponAnimation = true;
		if (this.myState != ShootyState.aimingAtThings) {
			useWeaponAnimation = false;
		}

		this.targetZoomPercent = inPercent;


		if (this.targetZoomPercent < ZOOM_THRESH) {
			this.targetZoomPercent = 0;
		}

		if (this.targetZoomPercent < 0) {
			this.targetZoomPercent = 0;
		}

		if (this.targetZoomPercent > 1.0f) {
			this.targetZoomPercent = 1.0f;
		}

		if (this.targetZoomPercent > ZOOM_THRESH && this.isZoomed == false) {
			this.sel_ZoomIn (useWeaponAnimation);
		}

		if (this.targetZoomPercent <= ZOOM_THRESH && this.isZoomed == true) {
			this.sel_ZoomOut (useWeaponAnimation);
		}
	}

	public void sel_ZoomOut(bool useWeaponAnimation = true)
	{
		if (useWeaponAnimation) {
			SetState (ShootyState.zoomingOut);
			myWeapon.sel_Anim_Zoomout ();
		}
	}

	public void sel_ZoomIn(bool useWeaponAnimation = true)
	{
		if (useWeaponAnimation) {
			SetState (ShootyState.zoomingIn);
			myWeapon.sel_Anim_Zoomin ();
		}
	}

	public void OnSliderZoom(WarpedProgressBar w)
	{
		this.ZoomToPercent (w.value);
	}

	/// <summary>
	/// For example, a delta of 1 at dt 0.016 and the default sensitivity changes zoom by 0.96.
	/// </summary>
	public override void OnMouseZoom(float delta, DragSource inSource)
	{
		float adjDelta = delta * Time.unscaledDeltaTime * mouseZoomSensitivity * 0.3f;
		this.ZoomToPercent (this.targetZoomPercent + adjDelta);

        if (inSource == DragSource.PINCH) {
            ignoreMovementNextFrameDueToDragging = true;
        }
	}

	/// <summary>
	/// Each press zeroes the drag tally and marks the next drag as the first; only a mouse press
	/// fires here, and any release ends held fire.
	/// </summary>
	public override void OnPress(bool isDown, DragSource inSource)
	{
		this.mouseOrFingerDown = isDown;
		if (isDown) {
			this.currentDragX = 0;
			this.currentDragY = 0;
			this.nextDragIsFirst = true;
			if (inSource == DragSource.MOUSE) {
				sel_Fire ();
			}
		} else {
			sel_UnFire ();
		}
	}

	public Weapon dbgCachedWeapon;


	/// <summary>
	/// Tutorial players start on slot 0; two weapons are always instantiated, for slots 0 and 1,
	/// and the caches are then invalidated.
	/// </summary>
	public void SpawnWeapons()
	{

		if (TutorialManager.AtLeast (TutState.doneFirstLevel) == false) {
			WeaponDetails.Instance.activeWeaponSlot = 0;
		}

		for (int i = 0; i < 2; i++) {
			WeaponDetails.Instance.InstantiateWeaponOntoPlayer (this, i);
		}

		this.InvalidateCache ();
	}

	/// <summary>
	/// The weapon is parented to this object's parent rather than the camera and is appended to
	/// weaponSlots.
	/// </summary>
	public void AttatchWeapon(Weapon inWeapon, int inSlot)
	{
		inWeapon.transform.parent = this.transform.parent;

		this.weaponSlots.Add (inWeapon);

	}

	public void UpdateMouseCapt(bool forceOff = false)
	{
	}

	/// <summary>
	/// The update order matters: drag decay, camera offset, movement, aiming, tutorial, zoom,
	/// recoil, flinch, tagging, weapon update, gun visibility, then breath. Recoil and flinch are
	/// therefore computed after aiming and show up on the next frame.
	/// </summary>
	public void LateUpdate()
	{
		if (GameState.isPaused) {
			return;
		}

		if (CameraManager.Instance.currentMode != CamMode.INGAME) {
			return;
		}

		// Being in inSequence here logs an error and pauses the editor through Debug.Break.
		if (this.myState == ShootyState.inSequence) {
			Debug.LogError ("Shootstate inSequence");
			Debug.Break ();
		}

		// If the base start flag is not set, the object disables itself instead of ticking.
		if (!started) {
			Debug.LogError ("SniperCamera Ticking but has not been started!");
			this.gameObject.SetActive (false);
			return;
		}

		HandleDragSpeed ();

		// The camera moves onto the weapon's sight only for a zoomed rifle that is aiming or
		// firing; otherwise it eases back to its parent's origin.
		bool useWeaponCameraPoint = true;
		if (this.myState != ShootyState.aimingAtThings && this.myState != ShootyState.firing) {
			useWeaponCameraPoint = false;
		}
		if (!this.isZoomed) {
			useWeaponCameraPoint = false;
		}
		if (this.myWeapon.myWeaponType != WeaponType.rifle) {
			useWeaponCameraPoint = false;
		}

		float cameraLerpSpeed = 10f;
		Vector3 targetLocalPos = Vector3.zero;
		if (useWeaponCameraPoint) {
			targetLocalPos = this.myCamera.transform.parent.InverseTransformPoint (this.weaponCameraPoint.transform.position);
		}

		if (this.landAnimationPosition > -1f) {
			float landPercent = this.landAnimationPosition / this.landAnimationDuration;
			float landOffset = this.landAnimationCurve.Evaluate (landPercent);
			targetLocalPos += Vector3.up * landOffset;
		}

		if (this.headbobAnimationPosition > -1f) {
			float headbobPercent = this.headbobAnimationPosition / this.headbobAnimationDuration;
			float headbobX = this.headbobCurveX.Evaluate (headbobPercent) * 0.2f;
			targetLocalPos += Vector3.right * headbobX;
			float headbobY = this.headbobCurveY.Evaluate (headbobPercent) * 0.2f;
			targetLocalPos += Vector3.up * headbobY;
		}

		// Moves a tenth of the remaining distance per 0.01 seconds, giving a smooth follow rather
		// than a jump.
		this.myCamera.transform.localPosition = Vector3.Lerp (this.myCamera.transform.localPosition, targetLocalPos, Time.deltaTime * cameraLerpSpeed);

		if (TutorialManager.AtLeast (TutState.doneFirstLevel)) {
			ProcessMovement ();
		}

		UpdateMouseCapt (false);

		// Aiming runs after the first level and also in the tutorial's drag and finishing steps.
		if (TutorialManager.AtLeast (TutState.doneFirstLevel) || TutorialManager.currentState == TutState.howTodrag || TutorialManager.currentState == TutState.finishThem) {
			ProcessAiming ();
		}

		processTutorial ();
		ProcessZoom ();
		ProcessRecoil ();
		ProcessFlinching ();
		ProcessTagging ();

		if (this.myWeapon) {
			this.myWeapon.ManualUpdate ();
		}

		UpdateGunVisibility (false);
		UpdateBreath ();

		if (this.isDragging) {
			this.timeInCurrentDrag += Time.unscaledDeltaTime;
		} else {
			this.timeInCurrentDrag = 0;
		}
	}

	/// <summary>
	/// One eased step per call toward the target on the rotator, at 3 times delta time, so it must
	/// be called each frame to arrive.
	/// </summary>
	public void PointPlayerAt(Transform inTransform, bool doPos, bool doRotation)
	{
		float lerpSpeed = 3f;
		if (doPos) {
			this.rotator.position = Vector3.Lerp (this.rotator.position, inTransform.position, Time.deltaTime * lerpSpeed);
		}
		if (doRotation) {
			this.rotator.rotation = Quaternion.Lerp (this.rotator.rotation, inTransform.rotation, Time.deltaTime * lerpSpeed);
		}
	}

	/// <summary>
	/// LookAt snaps each transform briefly to read the facing rotation, then it is replaced by an
	/// interpolation from the old rotation, easing this transform and then the rotator toward the
	/// target.
	/// </summary>
	public void LerpLook(Transform inTransform)
	{
		float lerpSpeed = 3f;

		Quaternion oldRotation = this.transform.rotation;
		this.transform.LookAt (inTransform, Vector3.up);
		Quaternion newRotation = this.transform.rotation;
		this.transform.rotation = Quaternion.Slerp (oldRotation, newRotation, Time.deltaTime * lerpSpeed);

		Quaternion oldLocalRotation = this.rotator.localRotation;
		this.rotator.LookAt (inTransform);
		Quaternion newLocalRotation = this.rotator.localRotation;
		this.rotator.localRotation = Quaternion.Lerp (oldLocalRotation, newLocalRotation, Time.deltaTime * lerpSpeed);
	}

	/// <summary>
	/// The tutorial states are checked in sequence rather than with else, so a step whose exit
	/// condition already holds is passed in the same frame; each transition flags the UI to
	/// refresh.
	/// </summary>
	public void processTutorial()
	{
		if (TutorialManager.currentState == TutState.howTodrag && this.currentTaggingTarget != null) {
			TutorialManager.currentState = TutState.doneDragging;
			IngameUI.mustUpdateLeftHandedness = true;
			this.tutorialTimer = Time.unscaledTime;

			// The rotator's world rotation is saved and restored so only the parent swings to face
			// the aim point.
			Quaternion rotatorRotation = this.rotator.transform.rotation;
			this.transform.LookAt (LevelBlob.Instance.tutorialCamAimPoint);
			this.rotator.transform.rotation = rotatorRotation;
		}

		if (TutorialManager.currentState == TutState.doneDragging) {
			LerpLook (LevelBlob.Instance.tutorialCamAimPoint);
			if (Time.unscaledTime > this.tutorialTimer + 1f) {
				SettingsManager.leftHanded = false;
				IngameUI.mustUpdateLeftHandedness = true;
				TutorialManager.currentState = TutState.goingBackABit;
			}
		}

		if (TutorialManager.currentState == TutState.goingBackABit) {
			// The position is set onto the target before the distance check, so this step exits on
			// the frame it is entered.
			this.transform.position = LevelBlob.Instance.tutorialCamZoomedtarget.transform.position;
			LerpLook (LevelBlob.Instance.tutorialCamAimPoint2);
			if (Vector3.Distance (this.transform.position, LevelBlob.Instance.tutorialCamZoomedtarget.transform.position) < 0.2f) {
				TutorialManager.currentState = TutState.howToZoom;
				IngameUI.mustUpdateLeftHandedness = true;
				this.transform.LookAt (LevelBlob.Instance.tutorialCamAimPoint2);
			}
		}

		if (TutorialManager.currentState == TutState.howToZoom) {
			PointPlayerAt (LevelBlob.Instance.tutorialCamZoomedtarget, true, false);
			LerpLook (LevelBlob.Instance.tutorialCamAimPoint2);
			// Passing 90% zoom snaps the target to full and starts the one-second pause before
			// firing is taught.
			if (this.targetZoomPercent > 0.9f) {
				this.targetZoomPercent = 1f;
				TutorialManager.currentState = TutState.doneZooming;
				IngameUI.mustUpdateLeftHandedness = true;
				this.tutorialTimer = Time.unscaledTime;
			}
		}

		if (TutorialManager.currentState == TutState.doneZooming) {
			PointPlayerAt (LevelBlob.Instance.tutorialCamZoomedtarget, true, false);
			LerpLook (LevelBlob.Instance.tutorialCamAimPoint2);
			if (Time.unscaledTime > this.tutorialTimer + 1f) {
				TutorialManager.currentState = TutState.howToFire;
				IngameUI.mustUpdateLeftHandedness = true;
				this.tutorialTimer = Time.unscaledTime;
			}
		}

		if (TutorialManager.currentState == TutState.howToFire) {
			PointPlayerAt (LevelBlob.Instance.tutorialCamZoomedtarget, true, false);
			LerpLook (LevelBlob.Instance.tutorialCamAimPoint2);
			if (LevelBlob.Instance.enemyDeathCount > 0) {
				TutorialManager.currentState = TutState.doneFiring;
				IngameUI.mustUpdateLeftHandedness = true;
			}
		}

		if (TutorialManager.currentState == TutState.doneFiring) {
			this.transform.position = LevelBlob.Instance.tutorialRiflePoint.transform.position;
			this.transform.LookAt (LevelBlob.Instance.tutorialRifleAimPoint);
			LerpLook (LevelBlob.Instance.tutorialRifleAimPoint);
			if (Vector3.Distance (this.transform.position, LevelBlob.Instance.tutorialRiflePoint.position) < ZOOM_SNAP_THRESH) {
				TutorialManager.currentState = TutState.howToSwitchWeapons;
				IngameUI.mustUpdateLeftHandedness = true;
			}
		}

		if (TutorialManager.currentState == TutState.howToSwitchWeapons) {
			PointPlayerAt (LevelBlob.Instance.tutorialRiflePoint, true, false);
			LerpLook (LevelBlob.Instance.tutorialRifleAimPoint);
			if (WeaponDetails.Instance.activeWeaponSlot == 1) {
				TutorialManager.currentState = TutState.activateSpotter;
				IngameUI.mustUpdateLeftHandedness = true;
			}
		}

		if (TutorialManager.currentState == TutState.activateSpotter) {
			PointPlayerAt (LevelBlob.Instance.tutorialRiflePoint, true, false);
			LerpLook (LevelBlob.Instance.tutorialRifleAimPoint);
			if (AugManager.Instance.anyAugsActive) {
				TutorialManager.currentState = TutState.finishThem;
				IngameUI.mustUpdateLeftHandedness = true;
				// Entering the finishing step re-centers both the rotator and all rotation values.
				this.rotator.transform.localEulerAngles = Vector3.zero;
				this.xRotation = 0;
				this.xRotationTarg = 0;
				this.yRotation = 0;
				this.yRotationTarg = 0;
			}
		}
	}

	/// <summary>
	/// Each input calls Move separately, so moves add up; W and D together travel about 1.41 times
	/// runSpeed4.
	/// </summary>
	public void ProcessMovement()
	{
		bool isMoving = false;
		this.inputMagnitude = 0;

		if (allowMovement) {
			if (Mathf.Abs (joystick1.outputValue.x) > 0.01f || Mathf.Abs (joystick1.outputValue.y) > 0.01f) {
				Vector3 moveDir = this.rotator.transform.forward * joystick1.outputValue.y + this.rotator.transform.right * joystick1.outputValue.x;
				myController.Move (moveDir * Time.deltaTime * runSpeed4);
				isMoving = true;
				this.inputMagnitude = new Vector2 (joystick1.outputValue.x, joystick1.outputValue.y).magnitude;
			}

			if (Mathf.Abs (joystick2.outputValue.x) > 0.01f || Mathf.Abs (joystick2.outputValue.y) > 0.01f) {
				Vector3 moveDir = this.rotator.transform.forward * joystick2.outputValue.y + this.rotator.transform.right * joystick2.outputValue.x;
				myController.Move (moveDir * Time.deltaTime * runSpeed4);
				isMoving = true;
				this.inputMagnitude = new Vector2 (joystick2.outputValue.x, joystick2.outputValue.y).magnitude;
			}

			if (Input.GetKey (KeyCode.W)) {
				myController.Move (this.rotator.transform.forward * Time.deltaTime * runSpeed4);
				isMoving = true;
				this.inputMagnitude = 1f;
			}
			if (Input.GetKey (KeyCode.S)) {
				myController.Move (this.rotator.transform.forward * Time.deltaTime * runSpeed4 * -1f);
				isMoving = true;
				this.inputMagnitude = 1f;
			}
			if (Input.GetKey (KeyCode.D)) {
				myController.Move (this.rotator.transform.right * Time.deltaTime * runSpeed4);
				isMoving = true;
				this.inputMagnitude = 1f;
			}
			if (Input.GetKey (KeyCode.A)) {
				myController.Move (this.rotator.transform.right * Time.deltaTime * runSpeed4 * -1f);
				isMoving = true;
				this.inputMagnitude = 1f;
			}
		}

		// Gravity is a constant 7.81 units per second downward while airborne, with no built-up
		// fall speed.
		if (!myController.isGrounded) {
			float gravity = -7.81f;
			if (myController.enabled) {
				myController.Move (Vector3.up * gravity * Time.deltaTime);
			}
		} else {
			this.jumpLastGroundedPosition = myController.transform.position;
			this.jumpLastGroundedTime = Time.time;
		}

		bool jumpPressed = allowMovement && (Input.GetKey (KeyCode.Space) || jumpButton1.isPressed || jumpButton2.isPressed);

		if (canJump && jumpPressed) {
			this.jumpPosition1 = 0f;
		}

		// Holding jump within 0.25 seconds of leaving the ground keeps the jump at the start of
		// its curve, lengthening the rise.
		if (isJumping) {
			float timeSinceGrounded = Time.time - this.jumpLastGroundedTime;
			if (jumpPressed && timeSinceGrounded < 0.25f) {
				this.jumpPosition1 = 0f;
			}

			// For example, a curve value of 1 lifts at 14 units per second against the 7.81 fall.
			Vector3 jumpMove = Vector3.up * Time.deltaTime * jumpAnimationcurve.Evaluate (this.jumpPosition1) * jumpForce3;
			myController.Move (jumpMove);
		}

		// Progress runs 1 per second of scaled time and resets to -1 at 1, ending the jump.
		if (isJumping) {
			this.jumpPosition1 += Time.deltaTime;
			if (this.jumpPosition1 >= 1f) {
				this.jumpPosition1 = -1f;
			}
		} else {
			this.jumpPosition1 = -1f;
		}

		if (myController.isGrounded && !this.wasGroundedLastFrame) {
			this.landAnimationPosition = 0f;
		}
		this.wasGroundedLastFrame = myController.isGrounded;

		if (this.landAnimationPosition > -1f) {
			this.landAnimationPosition += Time.deltaTime;
			if (this.landAnimationPosition >= this.landAnimationDuration) {
				this.landAnimationPosition = -1f;
			}
		}

		if (this.headbobAnimationPosition == -1f && isMoving) {
			this.headbobAnimationPosition = 0f;
		}
		// Stopping input resets the headbob at once, so the next move starts the bob from the
		// beginning.
		if (!isMoving) {
			this.headbobAnimationPosition = -1f;
		}

		if (this.headbobAnimationPosition > -1f) {
			this.headbobAnimationPosition += Time.deltaTime * this.inputMagnitude;
			if (this.headbobAnimationPosition >= this.headbobAnimationDuration) {
				this.headbobAnimationPosition = -1f;
			}
		}

		// Moving or jumping forces zoom back to 0.
		if (isMoving || isJumping) {
			ZoomToPercent (0f);
		}
	}

    /// <summary>
    /// Fast-drag accumulator raised by OnDrag and drained at 12 per second by HandleDragSpeed;
    /// defactoDragFloat cubes 1 + dragFloat, so 0.5 gives 3.375.
    /// </summary>
    public float dragFloat = 0;
    public float defactoDragFloat
    {
        get
        {
            float dragScale = (1f + this.dragFloat);
            dragScale = dragScale * dragScale * dragScale;

            return dragScale;
        }
    }

    public UILabel DragSpeedDebugLevel;

    public void HandleDragSpeed()
    {

        this.dragFloat -= Time.unscaledDeltaTime * 12f;
        if (this.dragFloat < 0f) {
            this.dragFloat = 0f;
        }
    }

    public float lastKnownFramerate = 0;

    private bool nextDragIsFirst = false;
    public float firstDrag = 0;
    public float lastDrag = 0;



    /// <summary>
    /// Converts the pixel drag to degrees as a fraction of the screen times twice the rotation
    /// limit, then scales it by zoom damping, saved sensitivity and drag speed. For example, 100 px
    /// across a 1000 px width with a 120 degree span gives 12 degrees before scaling.
    /// </summary>
    public override void OnDrag(Vector2 inDrag, DragSource inSource)
	{
		if (CameraManager.Instance.currentMode != CamMode.INGAME) {
			return; //aargh such a crap hack! this shouldnt be needed!
		}

        float maxDrag = new Vector2 (Screen.width, Screen.height).magnitude;
        float dragPercent = inDrag.magnitude / maxDrag;
        // dragFloat grows before massivifier is read, so a fast drag also accelerates itself.
        this.dragFloat += dragPercent * 4.2f; //MAGIC NUMBER

        float xDrag = inDrag.x;
		float yDrag = inDrag.y;

        // A saved sensitivity of 0.5 gives a factor of 1, and 1.0 gives 1.5.
        float dragMax = 1f + (SaveDataManager.Instance.playerAnalytics.dragSensitivity - 0.5f);

        float massivifier = this.defactoDragFloat;

        float xScreenPercent = inDrag.x / Screen.width;
        float yScreenPercent = inDrag.y / Screen.height;

        if (this.nextDragIsFirst) {
            this.nextDragIsFirst = false;
            this.firstDrag = xScreenPercent;
            this.lastDrag = 0;
        } else {
            this.lastDrag = xScreenPercent;
        }

        // Yaw uses the level-adjusted limit, while pitch uses the raw maxRotationY without drag
        // slack.
        float xSpan = this.defactoMaxRotationX * 2f;
        float ySpan = this.maxRotationY * 2f;

        xDrag = xScreenPercent * xSpan;
        yDrag = yScreenPercent * ySpan;

        // Pitch gets 0.78 of the speed boost, so fast drags turn faster sideways than vertically.
        xDrag *= this.defactoZoomSensitivityAdjustmentMultiplier * dragMax * massivifier;
        yDrag *= this.defactoZoomSensitivityAdjustmentMultiplier * dragMax * (massivifier * 0.78f);

		this.xRotationTarg += xDrag;
		this.yRotationTarg += yDrag;

        if (this.ignoreMovementNextFrameDueToDragging) {
            this.ignoreMovementNextFrameDueToDragging = false;
            xDrag = 0;
            yDrag = 0;
        }
        
        // Only drags made while pressed count toward isDragging.
        if (this.mouseOrFingerDown) {
            this.currentDragX += xDrag;
            this.currentDragY += yDrag;
        }

        if (IngameCamera.doRotationClamps) {
            this.xRotationTarg = Mathf.Clamp(this.xRotationTarg, -this.defactoMaxRotationX, this.defactoMaxRotationX);
        }
        this.yRotationTarg = Mathf.Clamp(this.yRotationTarg, -this.defactoMaxRotationY, this.defactoMaxRotationY);
    }
		

    /// <summary>
    /// Keeps the last 10 unscaled frame times and divides their sum by framesToAverage; a zero sum
    /// is replaced by 1 before the reciprocal is taken.
    /// </summary>
    public void CalculateFramerate()
    {
        deltaTimes.Add(Time.unscaledDeltaTime);
        while (deltaTimes.Count > 10) {
            deltaTimes.RemoveAt(0);
        }
        float averageTime = 0f;
        foreach (float t in deltaTimes)
        {
            averageTime += t;
        }
        averageTime /= framesToAverage;
        if (averageTime == 0) {
            averageTime = 1;
        }
        lastKnownFramerate = (1f / averageTime);
    }

    public List<float> deltaTimes = new List<float>();
    public int framesToAverage = 10;

    /// <summary>
    /// Re-clamps the targets, eases the view toward them at rotationLerpSpeed per unscaled second,
    /// then adds damped wobble, recoil scaled by the weapon's wobble stat, and flinch. Pitch is
    /// negated for the Euler rotation, so a positive pitch turns the view upward.
    /// </summary>
    public void ProcessAiming()
	{

        CalculateFramerate();

        if (IngameCamera.doRotationClamps) {
            this.xRotationTarg = Mathf.Clamp(this.xRotationTarg, -this.defactoMaxRotationX, this.defactoMaxRotationX);

        }
        this.yRotationTarg = Mathf.Clamp(this.yRotationTarg, -this.defactoMaxRotationY, this.defactoMaxRotationY);

        this.xRotation = Mathf.Lerp(this.xRotation, this.xRotationTarg, Time.unscaledDeltaTime * rotationLerpSpeed);
		this.yRotation = Mathf.Lerp(this.yRotation, this.yRotationTarg, Time.unscaledDeltaTime * rotationLerpSpeed);

		// Wobble is damped by the same factor as drag, so zooming and holding breath steady the
		// view.
		float wobX = this.myWobbler.shakeVal.x * this.defactoZoomSensitivityAdjustmentMultiplier;
		float wobY = this.myWobbler.shakeVal.y * this.defactoZoomSensitivityAdjustmentMultiplier;

		float adjustedX = this.xRotation + wobX;
		float adjustedY = this.yRotation + wobY;

		if (this.wobbleCachePending) {
			this.wobbleCachePending = false;
			this.wobbleCache = this.myWeapon.defactoWobble (StatType.ACTUAL);
		}
		adjustedX += (this.recoilX * this.wobbleCache);
		adjustedY += (this.recoilY * this.wobbleCache);


		adjustedX += this.flinchX;
		adjustedY += this.flinchY;

		var rot = Quaternion.Euler(-adjustedY, adjustedX, 0);
		this.rotator.transform.localRotation = rot;

	}

	private bool canSwitchWeapon {
		get {
			return this.myState == ShootyState.aimingAtThings;
		}
	}

	/// <summary>
	/// Starts the switch chain: hide animation, then OnHideComplete swaps the slot and shows the
	/// new weapon, then OnShowComplete returns to aiming.
	/// </summary>
	public void SwitchWeapon()
	{
		if (!this.canSwitchWeapon) {
			return;
		}

		myWeapon.Anim_Hide ();
		InvalidateCache ();


		SetState(ShootyState.hidingWeapon);
	}

	public void OnHideComplete()
	{
		InvalidateCache ();

		if (myState == ShootyState.hidingWeapon) {

			// The old weapon is deactivated before advancing the slot, because myWeapon reads the
			// slot on each access and afterwards refers to the new weapon.
			this.myWeapon.gameObject.SetActive (false);
			WeaponDetails.Instance.NextWeaponType ();
			this.myWeapon.gameObject.SetActive (true);

			myWeapon.sel_Anim_Show ();
			SetState (ShootyState.showingWeapon);
		}
	}

	public void OnShowComplete()
	{
		InvalidateCache ();
		Debug.Log("OnShowComplete - current state " + this.myState);
		if (this.myState == ShootyState.showingWeapon) {
			SetState (ShootyState.aimingAtThings);
		}
	}

	public float wobbleCache = 1f;
	public uint cachedSoldierLayer = uint.MaxValue;

	/// <summary>
	/// Turns on joystick, keyboard and jump movement, and turns off the yaw clamp through
	/// doRotationClamps.
	/// </summary>
	public static bool allowMovement = false;

}
