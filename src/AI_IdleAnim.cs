/*
 * On start, cross-fades one random idle animation on both the METALGEAR and GROUNDED animator
 * layers, then enables the component.
 */
using UnityEngine;

public class AI_IdleAnim : AIBase {
	
	public override void ManualStart (string inCachedLastReason)
	{
		base.ManualStart (inCachedLastReason);
		string anim = randomIdle();
		bipedScript.myAnimator.CrossFadeInFixedTime(anim, IDLE_TRANSITION_TIME, (int)AnimatorLayer.METALGEAR);
		bipedScript.myAnimator.CrossFadeInFixedTime(anim, IDLE_TRANSITION_TIME, (int)AnimatorLayer.GROUNDED);
		enabled = true;
	}
}
