/*
 * Turns a character's neck toward the main camera when the camera is roughly on the side the neck
 * parent's negative right axis points to. When the dot product of that axis with the direction to
 * the camera exceeds thresh, a new pivot is inserted between the neck and its parent, aimed at the
 * camera, and given correctionOffset. When the dot product drops back, the neck is reparented to
 * armatureNeckParent and the pivot is destroyed.
 */
using System;
using UnityEngine;

public class LookAtPlayer : MonoBehaviour
{
	[Header("Public Members")]
	public float thresh = 0.7f;
	public Transform armatureNeckParent;
	public Transform armatureNeck;
	public Transform forwardSource;
	public Vector3 correctionOffset = Vector3.zero;
	[Header("Debug (Readonly")]
	public bool isActive;
	public bool jointActive;
	public Transform newPivot;

	private void Start ()
	{
		this.isActive = true;
	}

	public void InjectJoint ()
	{
		this.jointActive = true;
		GameObject pivotObject = new GameObject ();
		pivotObject.name = "Bip01_REPLACEMENT";
		this.newPivot = pivotObject.transform;
		pivotObject.transform.parent = this.armatureNeck.transform.parent;
		pivotObject.transform.localPosition = Vector3.zero;
		pivotObject.transform.localEulerAngles = Vector3.zero;
		this.armatureNeck.transform.parent = this.newPivot;
	}

	public void RemoveJoint ()
	{
		if (this.jointActive) {
			this.armatureNeck.transform.parent = this.armatureNeckParent.transform;
			UnityEngine.Object.DestroyImmediate (this.newPivot.gameObject);
			this.jointActive = false;
		}
	}

	private void Update ()
	{
		if (Camera.main != null && this.isActive) {
			Vector3 toCamera = (Camera.main.transform.position - this.armatureNeck.transform.position).normalized;
			float facing = Vector3.Dot (toCamera, this.armatureNeckParent.transform.right * -1f);
			if (facing > this.thresh) {
				if (!this.jointActive) {
					this.InjectJoint ();
				}
				this.newPivot.transform.LookAt (Camera.main.transform.position);
				this.newPivot.transform.localEulerAngles += this.correctionOffset;
			} else if (this.jointActive) {
				this.RemoveJoint ();
			}
		}
	}
}
