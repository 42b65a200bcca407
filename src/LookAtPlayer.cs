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
		GameObject gameObject = new GameObject ();
		gameObject.name = "Bip01_REPLACEMENT";
		this.newPivot = gameObject.transform;
		gameObject.transform.parent = this.armatureNeck.transform.parent;
		gameObject.transform.localPosition = Vector3.zero;
		gameObject.transform.localEulerAngles = Vector3.zero;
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
			Vector3 vector = Camera.main.transform.position - this.armatureNeck.transform.position;
			Vector3 normalized = vector.normalized;
			float num = Vector3.Dot (normalized, this.armatureNeckParent.transform.right * -1f);
			if (num > this.thresh) {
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
