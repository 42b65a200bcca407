/*
 * Scales the object toward the distance free along its up axis, capped at 4 units, and resets the
 * scale to 0.1 on both enable and disable.
 */
using UnityEngine;

public class RayTraceRayLol : MonoBehaviour
{
	void OnEnable ()
	{
		transform.localScale = Vector3.one*0.1f;
	}
	
	private void OnDisable()
	{
		transform.localScale = Vector3.one*0.1f;
	}

	// Update is called once per frame
	void Update ()
	{
		float timeScale = 5f;

		Ray ray = new Ray(transform.position, transform.up);
		RaycastHit hit;
		hit = new RaycastHit();
		float targetScale = 4f;
		if( Physics.Raycast(ray, out hit,	targetScale ) )
		{
			
			targetScale = Vector3.Distance(hit.point, transform.position);
			
		}

		// The target is multiplied by 5 and approached at deltaTime per frame. For example, a hit
		// at 2 units gives a target of 10, and from scale 1 at 0.02 s the scale moves 0.18 closer.
		targetScale*=timeScale;

		transform.localScale += (Vector3.one*targetScale - transform.localScale)*Time.deltaTime;

		Debug.DrawLine(transform.position, transform.position + transform.up*targetScale);


	}



}
