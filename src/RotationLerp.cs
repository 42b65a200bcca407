/*
 * Keeps this object at the target's position and eases its rotation toward the target's, snapping
 * directly while the camera manager is in bullet mode.
 */
using UnityEngine;

public class RotationLerp : MonoBehaviour {

	[Header ("Public Members")]
	public Transform targetTransform;
	public float lerpSpeed = 18f;

	public void Update()
	{
		Quaternion currentRot = transform.rotation;
		Quaternion myRot = targetTransform.rotation;

		Quaternion lerpedQuat = Quaternion.Lerp(currentRot, myRot, Time.deltaTime*lerpSpeed);
		if(CameraManager.Instance.currentMode == CamMode.BULLET) lerpedQuat = myRot;
		transform.position = targetTransform.position;
		
		transform.rotation = lerpedQuat;
	}
}
