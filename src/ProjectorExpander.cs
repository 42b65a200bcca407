/*
 * Eases the projector's field of view toward maxAngle every frame, using unscaled time.
 */
using UnityEngine;

public class ProjectorExpander : MonoBehaviour 
{
	public Projector myProjector;
	
	[Header ("Public Members")]
	public float maxAngle = 60f;
	
	private void Update()
	{
		myProjector.fieldOfView = Mathf.Lerp(myProjector.fieldOfView, maxAngle, Time.unscaledDeltaTime * 20f);
	}
}
