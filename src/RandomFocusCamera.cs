/*
 * Moves a camera through a cycle of random focus points. When idle it asks FocusManager for a
 * point. If that point's origin differs from the current one, it fades a black overlay in and back
 * out while switching; otherwise it switches at once. It then stays zoomed out for 3 seconds,
 * zooms in over 2 along one of two random curves, and stays in until the point's own completion
 * reaches 1. Next it zooms out over 2 seconds and picks again. Each frame it eases its look toward
 * the point plus wobble and eases its field of view toward a curve-driven target.
 */
using UnityEngine;

public class RandomFocusCamera : CameraBase 
{
	[Header ("Public Members")]
	public Wobbler myWobbler;
	
	public AnimationCurve inCurve1;
	public AnimationCurve inCurve2;
	
	public AnimationCurve outCurve1;
	public AnimationCurve outCurve2;
	
	public AnimationCurve zoomedInCurve;
	
	public Material fadeMaterial;
	public GameObject fadeOverlayMesh;
	
	public float fovTime;
	public float fovSpeed = 1f;
	
	public float baseFOV2 = 68f;
	public float minFOV2 = 5f;
	public float fovAdjustmentFactor2 = 1.51f;
	
	public float lerpSpeed = 1f;
	
	[Header ("Debug (Readonly)")]
	public bool zoomingOut;
	public float startFOV;
	
	public AnimationCurve currentCurve;
	public bool adjustedFirstLerp;
	public FocusMode currentMode;
	
	public FocusPoint currentFocusPoint;
	public FocusOrigin currentFocusOrigin;
	
	public FocusPoint cachedFocusPoint;
	public FocusOrigin cachedFocusOrigin;

	public float currentTimerValue;
	public float currentTimerMax = 1f;
	
	public Vector3 currentLookPos = Vector3.zero; 
	
	public bool doingOverride;
	public Transform overrideTransform;
	
	public bool firstRun = true;
	
	//clears all focus
	public override CameraBase ManualStart()
	{
		base.ManualStart();
		
		//save off the original starting FOV, since this might be altered via other systems over time
		if(firstRun)
		{
			firstRun = false;
			startFOV = myCamera.fieldOfView;
		}
		//reset back to normal
		myCamera.fieldOfView = startFOV;
		
		currentCurve = null;//blank this out so it snaps when its time to activate

		// Uninitialised makes the next Update pick a new focus point.
		currentMode = FocusMode.uninitialised;

		transform.position = FocusOrigin.defaultOrigin.transform.position;
		transform.localEulerAngles = FocusOrigin.defaultOrigin.transform.localEulerAngles;
		
		return this;
	}
	
	public float FOVForCurrentPoint()
	{
		if(MenuManager.Instance != null && MenuManager.Instance.currentPanel == MenuPanel.PANEL_WEAPON)
		{
			return baseFOV2;
		}
		
		if(currentFocusPoint == null)
		{
			return baseFOV2;
		}
		
		float inDistance = (currentFocusPoint.transform.position - transform.position).magnitude;
		float adjustedFOV = FOVForDistance(inDistance);
		// A point 10 units away with the curve at 1 gives 10 × 1.51 × 0.4 = 6.04, so the result is
		// 68 - 6.04 = 61.96. The result always stays within 5 to 68.
		return Mathf.Clamp(baseFOV2 - adjustedFOV, minFOV2, baseFOV2);
	}
	
	public float FOVForDistance(float inDistance)
	{
		//this is kinda dumb but scales the fov adjustment based on how long it will be for, so that we don't see all the jerky movements in the fov change in one instantaneous absolute-number jump.
		float effectMagnitude = currentCurve.Evaluate(currentCompletionPercent);
		return inDistance * fovAdjustmentFactor2 * effectMagnitude * 0.4f;//this 0.4 is a miracle number
	}
	
	public void SetMode(FocusMode inMode, float inModeTime)
	{
		currentMode = inMode;
		
		currentTimerMax = inModeTime;
		currentTimerValue = 0f;
		
		// Clears the curve, so a caller that wants a curve must assign it after SetMode; assigning
		// it first would be wiped.
		currentCurve = null;
	}
	
	void Update()
	{
		if(GameState.isPaused) return;
		
		if(!started)
		{
			// When the base class reports the camera as not started, the camera switches itself
			// off.
			Debug.Log("RandomFocusCamera: Forgot to turn me back off!");
			gameObject.SetActive(false);
			return;
		}
		
        // Uses unscaled time, so the mode timers run at a time scale of zero. Pausing is handled
        // by the GameState check above.
        currentTimerValue += Time.unscaledDeltaTime;
        
		if(currentMode == FocusMode.uninitialised)
		{
			//disallow camera mode to change while weapon screen is up.
			if(MenuManager.Instance == null || MenuManager.Instance != null &&  MenuManager.Instance.currentPanel != MenuPanel.PANEL_WEAPON)
			{
				cachedFocusPoint = FocusManager.Instance.GetRandomFocusPoint();
                
				// With no point available, the mode stays uninitialised and the pick is retried
				// next frame.
				if(cachedFocusPoint != null)
				{
					cachedFocusOrigin = cachedFocusPoint.GetFocusOrigin();
					
					// On the first pick there is no current origin, so the camera switches
					// straight away without dimming.
					if(currentFocusOrigin != null && cachedFocusOrigin != currentFocusOrigin)
					{
						SetMode(FocusMode.dimming, 0.8f);
					}
					else
					{
						currentFocusPoint = cachedFocusPoint;
						currentFocusOrigin = cachedFocusOrigin;
						myCamera.transform.position = currentFocusOrigin.transform.position;
						currentFocusPoint.ManualStart();
						SetMode(FocusMode.zoomedout, 3f);
					}
				}
			}
		}
		
		// Each check below is a separate if, in cycle order. A mode set here starts at timer 0, so
		// it normally waits for a later frame.
		if(currentMode == FocusMode.dimming && currentCompletionPercent == 1f)
		{
			SetMode(FocusMode.undimming, 0.8f);
		}
		
		if(currentMode == FocusMode.undimming && currentCompletionPercent == 1f)
		{
			currentFocusPoint = cachedFocusPoint;
			currentFocusOrigin = cachedFocusOrigin;
			myCamera.transform.position = currentFocusOrigin.transform.position;
			currentFocusPoint.ManualStart();
			SetMode(FocusMode.zoomedout, 3f);
		}
		
		if(currentMode == FocusMode.zoomedout && currentCompletionPercent == 1f)
		{
			SetMode(FocusMode.zoomingin, 2f);
            
			currentCurve = Random.value > 0.5f ? inCurve1 : inCurve2;
		}
		
		if(currentMode == FocusMode.zoomingin && currentCompletionPercent == 1f)
		{
			// zoomedin does not use the timer; its completion comes from the focus point instead.
			SetMode(FocusMode.zoomedin, -1f);
			
			currentCurve = zoomedInCurve;
		}
		
		if(currentMode == FocusMode.zoomedin)
		{
			currentFocusPoint.ManualUpdate();
			if(currentCompletionPercent == 1f)
			{
                SetMode(FocusMode.zoomingout, 2f);
                
				currentCurve = Random.value > 0.5f ? outCurve1 : outCurve2;
			}
		}
		
		if(currentMode == FocusMode.zoomingout && currentCompletionPercent == 1f)
		{
			// Returns to uninitialised, so the next frame picks a new point.
			SetMode(FocusMode.uninitialised, 0.01f);
		}
		
		if(currentFocusPoint != null)
		{
			Vector3 newLookPoint = currentFocusPoint.GetClampedPoint();
			// While undimming, the camera already stands at the new origin, but it looks at the
			// old point until undimming ends.
			if(currentMode != FocusMode.undimming)
			{
				transform.position = currentFocusOrigin.transform.position;
			}
			else
			{
				transform.position = cachedFocusOrigin.transform.position;
			}
			Vector3 lookPosWithWobble = newLookPoint + (myWobbler.shakeVal * 0.2f);
			
			// Moves a fraction of the remaining distance each frame, using scaled time here. The
			// first frame snaps instead, so the look does not sweep in from the zero vector.
			currentLookPos += (lookPosWithWobble-currentLookPos) * Time.deltaTime * lerpSpeed * 2f;
			
			if(!adjustedFirstLerp)
			{
				adjustedFirstLerp = true;
				currentLookPos = lookPosWithWobble;
			}

			myCamera.transform.LookAt(currentLookPos);
			
			// With no curve, as when zoomed out or dimming, the target is the starting field of
			// view.
			float targetFOV = startFOV;
			
			if(currentCurve != null)
			{
				targetFOV = FOVForCurrentPoint();
			}
			myCamera.fieldOfView += (targetFOV - myCamera.fieldOfView) * Time.deltaTime * 4f;
		}
		
		if(fadeOverlayMesh != null)
		{
			if(currentMode != FocusMode.dimming && currentMode != FocusMode.undimming)
			{
				if(fadeOverlayMesh.activeSelf) fadeOverlayMesh.gameObject.SetActive(false);
				fadeMaterial.SetColor("_Color", new Color(0f, 0f, 0f, 0f));
			}
			else
			{
				if(!fadeOverlayMesh.activeSelf) fadeOverlayMesh.SetActive(true);
				if(currentMode == FocusMode.dimming)
				{
					// Overlay alpha follows completion: 0.4 s into the 0.8 s dim it is 0.5.
					// Undimming runs the same values in reverse.
					fadeMaterial.SetColor("_Color", new Color(0f, 0f, 0f, currentCompletionPercent));
				}
				else
				{
					fadeMaterial.SetColor("_Color", new Color(0f, 0f, 0f, 1f-currentCompletionPercent));
				}
			}
		}
		
		if(doingOverride)
		{
			myCamera.transform.LookAt(overrideTransform);
			// Once set, the override is applied last and wins every frame, and nothing here clears
			// it. A target 10 units away gives 70 - 20 = 50; beyond 29.5 units the field of view
			// stays at 11.
			myCamera.fieldOfView = Mathf.Clamp(70f - ((overrideTransform.position - transform.position).magnitude * 2f),11f,70f);
			return;
		}
	}

	public float currentCompletionPercent
	{
		get
		{
			if(currentMode == FocusMode.zoomedin)
			{
				return currentFocusPoint.defactoCompletionPercent;
			}
			else
			{
				// For example, 1.5 s into a 3 s mode gives 0.5. The negative maximum set for
				// zoomedin never reaches this branch.
				return Mathf.Clamp01(currentTimerValue/currentTimerMax);
			}
		}
	}
	
	public void OverrideLookTarget(Transform inTransform)
	{
		doingOverride = true;
		overrideTransform = inTransform;
	}
}
