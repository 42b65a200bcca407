/*
 * Pulses the object's uniform scale from a curve sampled over a repeating one-second cycle of
 * unscaled time, so the pulse continues during slow motion and pause.
 */
using UnityEngine;
public class OrganAnimator : MonoBehaviour {
	
	[Header("Debug (Readonly)")]
	public float timeValue = 0.0f;

	public AnimationCurve myCurve;
	
	[Header("Public Members")]
	public float animationSpeed = 0.25f;
	public float animationScale = 0.25f;

	void LateUpdate ()
	{
		timeValue += Time.unscaledDeltaTime;
		if (timeValue > 1.0f)
		{
			timeValue -= 1.0f;
		}  
		transform.localScale = Vector3.one + Vector3.one * myCurve.Evaluate(timeValue) * animationScale;
	}
}
