/*
 * Draws a beam from this object toward a target point by turning a child transform to face it and
 * stretching that child along its local Z axis. A caller picks one of three modes: LaserForward
 * aims a fixed distance along this object's forward, LaserRayTrace aims along the pointer's
 * forward, and LaserTarget aims at an explicit point. Update re-applies whichever auto mode is set
 * each frame, pulls the end point back, adds the parent biped's wobble and then stretches the
 * beam. LaserDisable deactivates the object and clears every target and both auto flags, and Awake
 * calls it when neither auto mode is set.
 */
using UnityEngine;

public class Laser : MonoBehaviour
{
	[Header("Public Members")]
	public BipedBase parentBiped = null;
	public GameObject pointer = null;
	public Transform bottomBit = null;
	public GameObject lensFlare = null;

	public bool doWobble = false;
	public bool autoRayTrace = false;

	/// <summary>
	/// Set in Awake to Random.value * 8, so each laser's timeSource is offset by between 0 and 8
	/// seconds from Time.time.
	/// </summary>
	public float timeRandomiser = 0;

	public int mylaserId;

	[Header ("Debug (Readonly)")]
	public Vector3 lastTarget = Vector3.zero;
	public Vector3 lastLastTarget = Vector3.zero;
	public Vector3 currentTarget = Vector3.zero;


	public void Awake ()
	{
		if (!autoRayTrace && !autoLaserForward)
		{
			LaserDisable ();
		}
		timeRandomiser = Random.value * 8;
	}

	public float timeSource {
		get
		{
			return Time.time + timeRandomiser;
		}
	}



	public void SetParentBiped (BipedBase inBase)
	{
		parentBiped = inBase;
	}

	/// <summary>
	/// World units cut from the beam's length so its end stops short of the target: a target 10
	/// units away with pullback 2 gives a beam 8 units long.
	/// </summary>
	public float pullback = 2;
	public bool autoLaserForward = true;

	public void LaserForward ()
	{
		if (!enabled)
		{
			enabled = true;
		}
		if (!gameObject.activeSelf)
		{
			gameObject.SetActive (true);
		}
		autoRayTrace = false;
		autoLaserForward = true;
		// Forward mode aims 4 units ahead of this object and allows wobble.
		LaserTarget (transform.position + transform.forward * 4, true);
	}



	public void LaserRayTrace ()
	{
		if (!enabled)
		{
			enabled = true;
		}
		if (!gameObject.activeSelf)
		{
			gameObject.SetActive (true);
		}
		autoRayTrace = true;
		autoLaserForward = false;
		// Ray-trace mode aims 4 units along the pointer's forward with wobble off, so pointer must
		// be assigned before this is called.
		LaserTarget (pointer.transform.position + pointer.transform.forward * 4, false);
	}

	public void LaserTarget (Vector3 inPoint, bool inWobble = true)
	{
		if (!enabled)
		{
			enabled = true;
		}
		if (!gameObject.activeSelf)
		{
			gameObject.SetActive (true);
		}		
		currentTarget = inPoint;
		// Wobble is applied in Update only if the camera is not in INTRO and the parent biped's
		// wobbler is enabled.
		doWobble = inWobble;

		//hack fix flare for first cutscene:
		if (Camera.main != null && inPoint == Camera.main.transform.position)
		{
			if (!lensFlare.gameObject.activeSelf)
			{
				lensFlare.SetActive (true);
			}		
		}
		else
		{
			if (lensFlare.gameObject.activeSelf)
			{
				lensFlare.gameObject.SetActive (false);
			}
		}



	}

	public void LaserDisable ()
	{
		// Deactivating the object stops Update from running, and LaserForward, LaserRayTrace or
		// LaserTarget switch it back on.
		gameObject.SetActive (false);
		currentTarget = Vector3.zero;
		lastTarget = Vector3.zero;
		lastLastTarget = Vector3.zero;
		autoRayTrace = false;
		autoLaserForward = false;
	}
		
	public void Update ()
	{
		// With no CameraManager, or with the weapon menu panel open, the laser switches off and
		// both auto flags are cleared, so it stays off until a caller picks a mode again.
		if (CameraManager.Instance == null || ( MenuManager.Instance != null && MenuManager.Instance.currentPanel == MenuPanel.PANEL_WEAPON))
		{
			LaserDisable ();
			return;
		}

		if (autoRayTrace)
		{
			LaserRayTrace ();
		}
		if (autoLaserForward)
		{
			LaserForward ();
		}

		// Moves the end point back along the beam's direction. For example, a target 10 units away
		// with pullback 2 gives a point 8 units out; a target closer than pullback gives a
		// negative length, which puts the point behind this object.
		Vector3 rayTracePos = currentTarget - transform.position;
		Vector3 postPullBackRayTrace = transform.position + rayTracePos.normalized * (rayTracePos.magnitude - pullback);

		bool allowWobble = true;
		if (CameraManager.Instance.currentMode == CamMode.INTRO)
		{
			allowWobble = false;
		}

		if (doWobble && allowWobble && parentBiped != null && parentBiped.myWobbler.enabled)
		{
			// Shake x moves the end point along local right and shake y along local up.
			postPullBackRayTrace += parentBiped.myWobbler.shakeVal.x * transform.right + transform.up * parentBiped.myWobbler.shakeVal.y;
		}

		if (lastTarget == Vector3.zero)
		{
			lastTarget = postPullBackRayTrace;
		}
		if (lastLastTarget == Vector3.zero)
		{
			lastLastTarget = postPullBackRayTrace;
		}

		// Exponential easing at a rate of 16 per second: at 60 fps each frame covers about 27% of
		// the remaining gap (16/60), and lastLastTarget chases lastTarget the same way.
		lastTarget += (postPullBackRayTrace - lastTarget) * Time.deltaTime * 16;
		lastLastTarget += (lastTarget - lastLastTarget) * Time.deltaTime * 16;

		pointBeamAtTarget (postPullBackRayTrace, bottomBit, null);
	}

	/// <summary>
	/// Turns the bottom bit to face the point and sets its local Z scale to the distance from this
	/// transform, so a mesh one unit long along Z would reach the point; an optional top bit is
	/// placed at that far end, facing the same way.
	/// </summary>
	public void pointBeamAtTarget (Vector3 finalPosition, Transform inBottomBit, Transform inTopBit)
	{
		Vector3 diff = finalPosition - transform.position;

		float mag = diff.magnitude;

		inBottomBit.transform.LookAt (finalPosition);
		float ZScale = mag;
		inBottomBit.transform.localScale = new Vector3 (1, 1, ZScale);

		if (inTopBit != null)
		{
			inTopBit.transform.position = inBottomBit.transform.position + inBottomBit.transform.forward * ZScale;
			inTopBit.transform.forward = inBottomBit.transform.forward;
		}

	}


}
