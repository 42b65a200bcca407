/*
 * Drives a slow-motion shot sequence in which a bullet model leaves the muzzle, flies in a
 * straight line from a source point to a target point, sinks into the target and falls away, while
 * a dedicated camera follows it. DoBulletTime caches the shot geometry, resets every timer and
 * sets movingCamera. Update then steps a state machine through movingCamera, leavingGun, shooting,
 * enteringBody, crumpled and gone, with timers on unscaled time so Time.timeScale does not change
 * their pace. Every state change goes through SetState, so the bullet object and the trail switch
 * together. A press sets finishQuickly, which snaps each remaining stage to its end, and the gone
 * stage hands control back through CameraManager.BulletTimeFinished.
 */
using System;
using UnityEngine;

public class BulletCamera : CameraBase
{
	[HeaderAttribute("Public Members (BulletCamera)")]
	public Bullet myBullet;
	public Material meshTrailMaterial;
	public Material particleTrailMaterial;
	public GameObject wigglyTrail;
	public GameObject wigglyTrail2;
	public AnimationCurve cameraXOffset;
	public AnimationCurve cameraYOffset;
	public AnimationCurve cameraZOffset;
	public AnimationCurve bulletSpeedForPercentCurve;
	public AnimationCurve bulletSpeedForDistanceCurve;
	public AnimationCurve FOVCurve;
	public AnimationCurve cameraMoveCurve;
	public AnimationCurve trailOpacityCurve;
	/// <summary>
	/// Flight progress along the source-to-target line, 0 at the source point and 1 at the target
	/// point; it keeps growing past 1 while the bullet is entering the body.
	/// </summary>
	public float zoomPercent;
	public float bulletRotationDegrees;
	public float FOVMultiplier = 10f;
	public float bulletSpeed = 0.2f;
	public float bulletRotationSpeed = 1560f;
	public float barrelEntryDistance = 0.25f;
	public float barrelExitDuration = 2f;
	public float enteringBodyDuration = 2f;
	public float crumpleDuration = 0.6f;
	public float cameraRepositionDuration = 1f;
	public float goneDuration1 = 3f;
	[HeaderAttribute("ReadOnly (BulletCamera)")]
	public BulletState currentState;
	public DamageTaker cachedSource;
	public DamageTaker cachedTarget;
	public Vector3 cachedSourcePoint;
	public Vector3 cachedTargetPoint;
	/// <summary>
	/// Bullet position with zoomPercent clamped to 1, so it stays at the target point even after
	/// the drawn bullet has moved further in.
	/// </summary>
	public Vector3 cachedBulletPos = Vector3.zero;
	public float cachedBulletSide = 1f;
	public Vector3 cachedFlightVector = Vector3.zero;
	public Vector3 cachedFlightVectorNormal = Vector3.zero;
	public bool cachedDamageWasHeadshot;
	/// <summary>
	/// Offset from the target's cameraTargetPos to the clamped bullet position, taken when the
	/// bullet reaches the target; the gone stage looks at cameraTargetPos plus this offset.
	/// </summary>
	public Vector3 bulletPosOffset = Vector3.zero;
	public Transform cachedExitTransform;
	public float cachedDistanceToTarget;
	public float cachedDistanceFromSource;
	public float barrelExitTime;
	public float enteringBodyTime;
	public float crumpleTime;
	public float lastBloodProjectorTime;
	public bool spawnedEntryDecal;
	public ParticleBase entryParticleOrDecal1;
	public ParticleBase entryParticleOrDecal2;
	public ParticleBase lastMuzzleFlash;
	public ParticleBase lastMuzzleSmoke;
	public float cameraRepositionTime;
	/// <summary>
	/// Set by OnPress; each stage in Update that sees it jumps its timer or progress straight to
	/// the end.
	/// </summary>
	public bool finishQuickly;
	public float goneTimer;
	public float defaultFieldOfView = 38f;
	public bool isFirstShot = true;

	/// <summary>
	/// Rate at which zoomPercent grows per unscaled second: 0.5 while shooting, so the flight lasts
	/// about 2 s, and 0.05 while entering the body.
	/// </summary>
	public float defactoBulletSpeed
	{
		get
		{
			float speed = 0.5f;
			if (currentState == BulletState.enteringBody)
			{
				speed *= 0.1f;
			}
			return speed;
		}
	}

	public override CameraBase ManualStart()
	{
		return base.ManualStart();
	}

	/// <summary>
	/// The shooting state shows the wiggly trail and collapses wigglyTrail2 along Z, and Update
	/// then stretches it each frame; every other state hides the trail.
	/// </summary>
	public void SetState(BulletState inState)
	{
		currentState = inState;
		myBullet.SetState(inState);
		if (inState == BulletState.shooting)
		{
			wigglyTrail.gameObject.SetActive(true);
			wigglyTrail2.transform.localScale = new Vector3(1f, 1f, 0.01f);
		}
		else
		{
			wigglyTrail.gameObject.SetActive(false);
		}
	}

	/// <summary>
	/// Must run before Update can do anything, since it fills the cached source, target, muzzle
	/// transform and flight vector that every stage reads. It hides leftover muzzle flash and smoke
	/// from an earlier shot. It ends at movingCamera, which the next unpaused Update turns into
	/// leavingGun, running the barrel exit in that same call.
	/// </summary>
	public void DoBulletTime(DamageTaker source, DamageTaker target, Vector3 sourcePoint, Vector3 targetPoint, Transform inMuzzleTransform, bool inHeadshot, float inBulletSide = 1f)
	{
		cachedSource = source;
		cachedTarget = target;
		cachedSourcePoint = sourcePoint;
		cachedTargetPoint = targetPoint + (cachedTargetPoint - cachedSourcePoint).normalized * -0f;
		cachedExitTransform = inMuzzleTransform;
		cachedBulletSide = inBulletSide;
		// The flight vector is computed once here; the bullet direction, flight and global offset
		// helpers all read this cached value, not live positions.
		cachedFlightVector = cachedTargetPoint - cachedSourcePoint;
		cachedFlightVectorNormal = cachedFlightVector.normalized;
		cachedDamageWasHeadshot = inHeadshot;
		zoomPercent = 0f;
		barrelExitTime = 0f;
		enteringBodyTime = 0f;
		crumpleTime = 0f;
		cameraRepositionTime = 0f;
		myBullet.gameObject.SetActive(true);
		if (isFirstShot)
		{
			isFirstShot = false;
		}
		spawnedEntryDecal = false;
		entryParticleOrDecal1 = null;
		entryParticleOrDecal2 = null;
		if (lastMuzzleFlash != null)
		{
			lastMuzzleFlash.gameObject.SetActive(false);
		}
		if (lastMuzzleSmoke != null)
		{
			lastMuzzleSmoke.gameObject.SetActive(false);
		}
		goneTimer = 0f;
		finishQuickly = false;
		SetState(BulletState.movingCamera);
	}

	/// <summary>
	/// Stops the looping wind sound and bullet-time music started at barrel exit, which would
	/// otherwise keep playing if the sequence is cut short, and clears the cached shot data.
	/// </summary>
	public override void OnDisable()
	{
		base.OnDisable();
		SoundManager.Instance.StopAll(SoundID.slowmoWind);
		SoundManager.Instance.StopAll(SoundID.music_bullettime);
		cachedDistanceToTarget = 0f;
		cachedDistanceFromSource = 0f;
		cachedSource = null;
		cachedTarget = null;
		cachedSourcePoint = Vector3.zero;
		cachedTargetPoint = Vector3.zero;
		if (lastMuzzleFlash != null)
		{
			lastMuzzleFlash.gameObject.SetActive(false);
		}
		if (lastMuzzleSmoke != null)
		{
			lastMuzzleSmoke.gameObject.SetActive(false);
		}
	}

	/// <summary>
	/// Quaternion.identity * forward * degrees is just (0, 0, degrees), so the spin is a roll about
	/// the bullet's own Z axis, applied after aiming it along the input vector. Update lowers
	/// bulletRotationDegrees by bulletRotationSpeed every unscaled second, e.g. 1560 degrees per
	/// second, so the bullet keeps turning about its flight axis.
	/// </summary>
	public void UpdateBulletRotation(Vector3 inputForwardVector)
	{
		Vector3 forward = Vector3.forward;
		Quaternion lookRotation = Quaternion.LookRotation(inputForwardVector);
		Quaternion spin = Quaternion.Euler(Quaternion.identity * forward * bulletRotationDegrees);
		myBullet.transform.rotation = lookRotation * spin;
	}

	public Vector3 bulletRight
	{
		get
		{
			return Quaternion.LookRotation(bulletFlightVector) * Vector3.right;
		}
	}

	public Vector3 bulletForward
	{
		get
		{
			return Quaternion.LookRotation(bulletFlightVector) * Vector3.forward;
		}
	}

	public Vector3 bulletUp
	{
		get
		{
			return Quaternion.LookRotation(bulletFlightVector) * Vector3.up;
		}
	}

	public Vector3 localOffsetsForPoint(float inPercent)
	{
		float x = cameraXOffset.Evaluate(inPercent);
		float y = cameraYOffset.Evaluate(inPercent);
		float z = cameraZOffset.Evaluate(inPercent);
		return new Vector3(x, y, z);
	}

	/// <summary>
	/// Turns curve offsets into world space on a basis tied to the flight direction: z along the
	/// flight, x to its right, y up. For example, local (1, 0.5, -2) puts the camera 2 units behind
	/// the bullet, 1 to its right and 0.5 above it.
	/// </summary>
	public Vector3 globalOffsetsForPoint(float inPercent)
	{
		Vector3 localOffsets = localOffsetsForPoint(inPercent);
		return bulletForward * localOffsets.z + bulletRight * localOffsets.x + bulletUp * localOffsets.y;
	}

	public Vector3 exitVector
	{
		get
		{
			return cachedExitTransform.forward;
		}
	}

	public Vector3 exitNormal
	{
		get
		{
			return cachedExitTransform.forward;
		}
	}

	/// <summary>
	/// Point barrelEntryDistance behind the muzzle along its forward axis; exitPointForPercent
	/// moves from here at 0 to the muzzle position at 1.
	/// </summary>
	public Vector3 exitStartPoint
	{
		get
		{
			return cachedExitTransform.position - exitNormal * barrelEntryDistance;
		}
	}

	public Vector3 exitPointForPercent(float inpercent)
	{
		return exitStartPoint + exitNormal * barrelEntryDistance * inpercent;
	}

	public Vector3 bulletFlightVector
	{
		get
		{
			return cachedFlightVector;
		}
	}

	public Vector3 flightNormal
	{
		get
		{
			return cachedFlightVectorNormal;
		}
	}

	public float enteringBodyPercent
	{
		get
		{
			return Mathf.Clamp01(enteringBodyTime / enteringBodyDuration);
		}
	}

	/// <summary>
	/// Places a blood projector at the bullet. It is aimed mostly along the bullet and slightly
	/// down when bulletForward is set, or along world forward and down otherwise. The heading is
	/// then replaced by a random yaw, keeping the pitch and roll of that aim.
	/// </summary>
	public void SpawnBlood(bool bulletForward = false)
	{
		ParticleBase particleBase = ParticleManager.Instance.SpawnParticle(ExplosionGraphics.BloodProjector, myBullet.transform.position);
		if (bulletForward)
		{
			particleBase.transform.forward = myBullet.transform.forward * 0.7f + myBullet.transform.up * -0.3f;
		}
		else
		{
			particleBase.transform.forward = Vector3.forward * 0.6f + Vector3.up * -0.4f;
		}
		particleBase.transform.localEulerAngles = new Vector3(particleBase.transform.localEulerAngles.x, UnityEngine.Random.value * 360f, particleBase.transform.localEulerAngles.z);
		lastBloodProjectorTime = Time.unscaledTime;
	}

	/// <summary>
	/// Returns null for ExplosionGraphics.none, so callers can pass a target's optional particle
	/// settings without checking them first.
	/// </summary>
	public ParticleBase InternalSpawn(ExplosionGraphics inGraphics, Vector3 inVector)
	{
		if (inGraphics == ExplosionGraphics.none)
		{
			return null;
		}
		ParticleBase particleBase = ParticleManager.Instance.SpawnParticle(inGraphics, myBullet.transform.position);
		particleBase.transform.forward = inVector;
		return particleBase;
	}

	/// <summary>
	/// Exponential smoothing on unscaled time: each frame covers a share of 4 × frame time of the
	/// remaining gap, about 0.067 at 60 fps, and Vector3.Lerp clamps that share to 1 on very long
	/// frames. The two rotation helpers below work the same way.
	/// </summary>
	public void LerpCameraPos(Vector3 camPos)
	{
		myCamera.transform.position = Vector3.Lerp(myCamera.transform.position, camPos, Time.unscaledDeltaTime * 4f);
	}

	public void LerpCameraRot(Quaternion camRot)
	{
		myCamera.transform.rotation = Quaternion.Lerp(myCamera.transform.rotation, camRot, Time.unscaledDeltaTime * 4f);
	}

	public void LerpCameraLook(Vector3 lookPoint)
	{
		Quaternion lookRotation = Quaternion.LookRotation(lookPoint - myCamera.transform.position);
		myCamera.transform.rotation = Quaternion.Lerp(myCamera.transform.rotation, lookRotation, Time.unscaledDeltaTime * 4f);
	}

	/// <summary>
	/// During barrel exit a press counts only after 60% of the exit, e.g. past 1.2 s with the 2 s
	/// default duration; in every other state it counts only once the tutorial has reached
	/// doneFirstLevel.
	/// </summary>
	public override void OnPress(bool isDown, DragSource inSource)
	{
		base.OnPress(isDown, inSource);
		if (currentState == BulletState.leavingGun)
		{
			float barrelExitPercent = Mathf.Clamp01(barrelExitTime / barrelExitDuration);
			if (barrelExitPercent > 0.6f)
			{
				finishQuickly = true;
			}
		}
		else if (TutorialManager.AtLeast(TutState.doneFirstLevel))
		{
			finishQuickly = true;
		}
	}

	public void Update()
	{
		if (GameState.isPaused)
		{
			return;
		}
		// Entry particles fire once, on the first frame that starts with zoomPercent at or past 1,
		// which is the frame after the bullet reaches the target point.
		if (zoomPercent >= 1f && !spawnedEntryDecal)
		{
			spawnedEntryDecal = true;
			if (cachedTarget.slowmoEntryParticle != ExplosionGraphics.none)
			{
				entryParticleOrDecal1 = ParticleManager.Instance.SpawnParticle(cachedTarget.slowmoEntryParticle, cachedTargetPoint);
				entryParticleOrDecal1.transform.forward = flightNormal;
			}
			if (cachedTarget.slowmoEntryParticle2 != ExplosionGraphics.none)
			{
				entryParticleOrDecal2 = ParticleManager.Instance.SpawnParticle(cachedTarget.slowmoEntryParticle2, cachedTargetPoint);
				entryParticleOrDecal2.transform.forward = flightNormal;
			}
		}
		// Clamped value taken before this frame's increment; the camera, trail and cached position
		// all use it, so they stop at the target point while the bullet keeps moving in.
		float clampedZoomPercent = Mathf.Clamp01(zoomPercent);
		bulletRotationDegrees += Time.unscaledDeltaTime * -1f * bulletRotationSpeed;
		if (currentState == BulletState.movingCamera)
		{
			SetState(BulletState.leavingGun);
		}
		// Barrel exit: the bullet slides from exitStartPoint to the muzzle over
		// barrelExitDuration, while the camera eases beside the source point, pushed sideways by
		// cameraMoveCurve along the muzzle's right axis.
		if (currentState == BulletState.leavingGun)
		{
			barrelExitTime += Time.unscaledDeltaTime * 1f;
			if (finishQuickly)
			{
				barrelExitTime = barrelExitDuration;
			}
			float barrelExitPercent = Mathf.Clamp01(barrelExitTime / barrelExitDuration);
			myBullet.transform.position = exitPointForPercent(barrelExitPercent);
			myBullet.transform.forward = exitNormal;
			UpdateBulletRotation(cachedExitTransform.forward);
			// The lerp factor is the exit progress itself, so the field of view reaches the
			// in-game camera's default exactly when the bullet leaves the barrel.
			myCamera.fieldOfView = Mathf.Lerp(myCamera.fieldOfView, CameraManager.Instance.cam_ingame.defaultFOV, barrelExitPercent);
			Vector3 sideOffset = cachedExitTransform.transform.right * cameraMoveCurve.Evaluate(barrelExitPercent);
			Vector3 camPos = cachedSourcePoint + globalOffsetsForPoint(0f) + sideOffset;
			LerpCameraPos(camPos);
			LerpCameraLook(cachedSourcePoint);
			// The flash appears past 88% of the exit, and only for weapons without a muzzle brake;
			// smoke starts at 40%. Each one is spawned only while its field is still null.
			if (lastMuzzleFlash == null && barrelExitPercent > 0.88f)
			{
				Vector3 forward = cachedExitTransform.forward;
				if (!CameraManager.Instance.cam_ingame.myWeapon.hasMuzzleBrake)
				{
					lastMuzzleFlash = ParticleManager.Instance.SpawnParticleWithForwardVector(ExplosionGraphics.muzzle_17, cachedSourcePoint, forward);
				}
			}
			if (lastMuzzleSmoke == null && barrelExitPercent >= 0.4f)
			{
				lastMuzzleSmoke = ParticleManager.Instance.SpawnParticleOntoTarget(ExplosionGraphics.MuzzleSmoke, CameraManager.Instance.cam_ingame.myWeapon.actualSpawnPosition, Vector3.zero);
			}
			// Reaching the muzzle starts the flight along with the looping wind sound and
			// bullet-time music, which stop again at 95% of the flight or in OnDisable.
			if (barrelExitPercent >= 1f)
			{
				SetState(BulletState.shooting);
				SoundManager.Instance.PlaySound(SoundID.slowmoshot_2, base.transform.position);
				SoundManager.Instance.PlaySound(SoundID.slowmoShot, base.transform.position);
				SoundManager.Instance.PlaySound(SoundID.slowmoWind, base.transform.position);
				SoundManager.Instance.PlaySound(SoundID.music_bullettime);
			}
		}
		// With finishQuickly set and a frame time above zero, the rest of the sequence can run in
		// one Update call. zoomPercent is forced to 1 and the increment pushes it past 1. The body
		// entry, crumple and gone timers are each forced to their ends, and every later state
		// block runs in the same pass, ending in BulletTimeFinished. The 95% hit sounds are then
		// skipped, because previousZoomPercent is already 1.
		if (currentState == BulletState.shooting || currentState == BulletState.enteringBody)
		{
			if (finishQuickly)
			{
				myBullet.transform.position = cachedTargetPoint;
				zoomPercent = 1f;
			}
			// Each threshold below fires on the frame zoomPercent crosses it, found by comparing
			// the value before and after this frame's increment.
			float previousZoomPercent = zoomPercent;
			cachedDistanceToTarget = (myBullet.transform.position - cachedTargetPoint).magnitude;
			cachedDistanceFromSource = (myBullet.transform.position - cachedSourcePoint).magnitude;
			zoomPercent += Time.unscaledDeltaTime * defactoBulletSpeed;
			float cameraToBullet = Vector3.Distance(myCamera.transform.position, myBullet.transform.position);
			wigglyTrail2.transform.localScale = new Vector3(1f, 1f, cameraToBullet * 2f);
			wigglyTrail.transform.LookAt(wigglyTrail.transform.position + myBullet.transform.forward, Vector3.up);
			if (zoomPercent > 0.95f && previousZoomPercent <= 0.95f)
			{
				SoundManager.Instance.StopAll(SoundID.slowmoWind);
				SoundManager.Instance.StopAll(SoundID.music_bullettime);
				SoundManager.Instance.PlaySound(SoundID.slowmoHit);
				SoundManager.Instance.PlaySound(SoundID.slowmoHit);
			}
			// Crossing 1 switches to enteringBody, which cuts defactoBulletSpeed to a tenth, and
			// hides the muzzle effects.
			if (zoomPercent > 1f && previousZoomPercent <= 1f)
			{
				bulletPosOffset = cachedBulletPos - cachedTarget.cameraTargetPos;
				SetState(BulletState.enteringBody);
				if (lastMuzzleFlash != null)
				{
					lastMuzzleFlash.gameObject.SetActive(false);
				}
				if (lastMuzzleSmoke != null)
				{
					lastMuzzleSmoke.gameObject.SetActive(false);
				}
			}
			if (currentState == BulletState.enteringBody)
			{
				enteringBodyTime += Time.unscaledDeltaTime;
				if (finishQuickly)
				{
					enteringBodyTime = enteringBodyDuration;
				}
				// When the body entry ends, the damage is dealt and the bullet goes to its
				// rigidbody for the crumple stage: launched along the flight at 20 units per
				// second and spinning about its right axis.
				if (enteringBodyPercent >= 1f)
				{
					SoundManager.Instance.PlaySound(SoundID.slowmoHit);
					DealMyDamage();
					SetState(BulletState.crumpled);
					myBullet.transform.forward = flightNormal;
					myBullet.myRigidbody.velocity = myBullet.transform.forward * 20f;
					myBullet.myRigidbody.angularVelocity = myBullet.transform.right * 20f;
					if (cachedTarget != null)
					{
						InternalSpawn(cachedTarget.bulletExitParticle1, myBullet.transform.forward * 0.5f + Vector3.down * 0.5f);
						InternalSpawn(cachedTarget.bulletExitParticle2, myBullet.transform.forward * 0.5f + Vector3.down * 0.5f);
					}
				}
			}
			Vector3 flightVector = bulletFlightVector;
			float magnitude = flightVector.magnitude;
			// The drawn position uses unclamped progress, so past 1 it goes beyond the target
			// point. For example, source (0,0,0), target (0,0,10) and zoomPercent 1.02 put the
			// bullet at z = 10.2 while the camera still tracks z = 10.
			Vector3 position = cachedSourcePoint + flightVector.normalized * magnitude * zoomPercent;
			Vector3 clampedBulletPos = cachedSourcePoint + flightVector.normalized * magnitude * clampedZoomPercent;
			cachedBulletPos = clampedBulletPos;
			myBullet.transform.position = position;
			UpdateBulletRotation(bulletFlightVector);
			// The camera follows and the field of view changes from FOVCurve only during the
			// flight; during body entry the camera holds its place and only keeps turning toward
			// the clamped bullet point.
			if (currentState == BulletState.shooting)
			{
				Vector3 camPos = clampedBulletPos + globalOffsetsForPoint(clampedZoomPercent);
				LerpCameraPos(camPos);
				myCamera.fieldOfView = defaultFieldOfView + FOVCurve.Evaluate(clampedZoomPercent) * FOVMultiplier;
			}
			LerpCameraLook(clampedBulletPos);
			// Both trail materials fade by the same curve; the particle trail's alpha is half the
			// mesh trail's opacity.
			particleTrailMaterial.SetColor("_TintColor", new Color(0.5f, 0.5f, 0.5f, trailOpacityCurve.Evaluate(clampedZoomPercent) * 0.5f));
			meshTrailMaterial.SetFloat("_Opacity", trailOpacityCurve.Evaluate(clampedZoomPercent));
		}
		if (currentState == BulletState.crumpled)
		{
			crumpleTime += Time.unscaledDeltaTime;
			if (finishQuickly)
			{
				crumpleTime = crumpleDuration;
			}
			float crumplePercent = Mathf.Clamp01(crumpleTime / crumpleDuration);
			myCamera.transform.LookAt(myBullet.transform, Vector3.up);
			// The exact comparison holds because Mathf.Clamp01 returns exactly 1 once crumpleTime
			// reaches crumpleDuration.
			if (crumplePercent == 1f)
			{
				SetState(BulletState.gone);
				InternalSpawn(ExplosionGraphics.SparkBullet, UnityEngine.Random.onUnitSphere);
			}
		}
		// Final stage: when a target exists, the camera turns toward cachedTarget.cameraTargetPos
		// plus bulletPosOffset, read anew each frame; after goneDuration1, control returns to
		// CameraManager.
		if (currentState == BulletState.gone)
		{
			if (cachedTarget != null)
			{
				myCamera.fieldOfView = Mathf.Lerp(CameraManager.Instance.cam_ingame.myCamera.fieldOfView, CameraManager.Instance.cam_ingame.defaultFOV, enteringBodyTime);
				Quaternion startRotation = myCamera.transform.rotation;
				myCamera.transform.LookAt(cachedTarget.cameraTargetPos + bulletPosOffset);
				Quaternion targetRotation = myCamera.transform.rotation;
				myCamera.transform.rotation = Quaternion.Lerp(startRotation, targetRotation, Time.deltaTime * 8f);
			}
			goneTimer += Time.unscaledDeltaTime;
			if (finishQuickly)
			{
				goneTimer = goneDuration1;
			}
			if (goneTimer >= goneDuration1)
			{
				CameraManager.Instance.BulletTimeFinished();
			}
		}
	}

	/// <summary>
	/// Called once, at the end of the body entry. Notifies the in-game UI, applies the hit with the
	/// cached shot data and headshot flag, then picks one of two slow-motion settings depending on
	/// whether the target is a Fragmentable.
	/// </summary>
	public void DealMyDamage()
	{
		CameraManager.Instance.cam_ingame.NotifyIngameUI();
		cachedTarget.TakeDamageFromDamageSource(cachedSource, cachedSourcePoint, cachedTargetPoint, cachedDamageWasHeadshot);
		if (cachedTarget is Fragmentable)
		{
			MotionManager.Instance.UpdateSlowMotion(0.1f, 1f, true);
		}
		else
		{
			MotionManager.Instance.UpdateSlowMotion(4f, 0.45f, true);
		}
	}
}
