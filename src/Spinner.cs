/*
 * Spins its object about the local vertical axis at 400 degrees per second, scaled by frame time.
 */
using UnityEngine;

public class Spinner : MonoBehaviour
{
	void Start ()
	{
		
	}

	void Update ()
	{
		transform.localEulerAngles += Vector3.up * 400f * Time.deltaTime;
	}
}
