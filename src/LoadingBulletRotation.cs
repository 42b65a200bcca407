/*
 * Spins this object each frame by timeDependentRotation degrees per second around its local Euler
 * axes.
 */
using UnityEngine;

public class LoadingBulletRotation : MonoBehaviour
{
	public Vector3 timeDependentRotation = Vector3.right;

	public LoadingBulletRotation ()
	{
	}

	private void Update ()
	{
		base.transform.localEulerAngles += this.timeDependentRotation * Time.deltaTime;
	}
}
