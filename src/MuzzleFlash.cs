/*
 * Scales a flash object up and down along an animation curve for a short time after each shot.
 * ShootRandom picks a random ShotData entry, restarts the timer and turns the component and
 * renderer on. Update then advances the timer, evaluates that entry's curve at the clamped
 * progress times masterScale, and sets the object's uniform scale from it. Start keeps the flash
 * hidden until the first shot, and scale is held at zero whenever the camera is not in in-game
 * mode.
 */
using UnityEngine;
using System.Collections.Generic;

public class MuzzleFlash : MonoBehaviour
{
	[Header("Public Members")]
	public Renderer myRenderer;
	public Transform optionalTargetTransform;
	public float optionalTargetOffset;

	[Header("Debug (ReadOnly)")]
	public ShotData currentShot;
	public float currentTime;
	public float masterScale = 1f;

	public List<ShotData> myShotData = new List<ShotData>();


    [System.Serializable]
    public class ShotData
    {
		public string name = "blip";
		public float totalTime = 1f;
		public AnimationCurve myCurve;
    }

	/// <summary>
	/// Progress through the current shot from 0 to 1, for example 0.25 s into a 0.5 s shot gives
	/// 0.5, and any time past the end gives 1.
	/// </summary>
	public float completionPercent
	{										
		get		{		
			float retVal = currentTime / (currentShot.totalTime);
			return Mathf.Clamp01(retVal);
			}
	}

	public void Start ()
	{
        enabled = false;
		myRenderer.enabled = false;
		transform.localScale = Vector3.zero;
	}
	
	public void ShootRandom (float inMasterScale = 1f)
	{	
		gameObject.SetActive(true);
		enabled = true;
		myRenderer.enabled = true;
		transform.localScale = Vector3.zero;
		masterScale = inMasterScale;
		// The int overload of Random.Range excludes its upper bound, so the index runs from 0 to
		// Count - 1 and myShotData needs at least one entry.
		int index = UnityEngine.Random.Range(0, myShotData.Count);
		currentShot = myShotData[index];
		currentTime = 0f;
	}

	public void UpdateTargetTransform (Transform inTransform, float inOffsetDistance = 0f)
	{	
		optionalTargetTransform = inTransform;
		optionalTargetOffset = inOffsetDistance;
	}
	
	public void Update ()
	{	
		if( optionalTargetTransform != null )
		{
			transform.forward = optionalTargetTransform.forward;
			// Follows the target and sits optionalTargetOffset units along its forward axis, so an
			// offset of 0.5 puts the flash half a unit in front of it.
			transform.position = optionalTargetTransform.position + (optionalTargetTransform.forward * optionalTargetOffset);
		}

		currentTime += Time.deltaTime;	
		float value = currentShot.myCurve.Evaluate(completionPercent) * masterScale;
		if( CameraManager.Instance == null || CameraManager.Instance.currentMode != CamMode.INGAME )
		{	
			transform.localScale = Vector3.zero;
		}
		else
		{	
			transform.localScale = Vector3.one * value;
		}
		
		if( completionPercent >= 1f)
		{	
			// Only the per-frame update stops here: the renderer stays on and the scale keeps the
			// curve's value at 1 times masterScale.
			enabled = false;
		}
	}
}
