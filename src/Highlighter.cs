/*
 * Drives a looping highlight sweep by writing positions and a strength into global shader
 * properties every frame. A small state machine alternates between running, which lasts swipeTime
 * seconds, and waiting, which lasts a random time between pauseTimeMin and pauseTimeMax. Off parks
 * the lines away from the menu. Enabling the component starts a sweep and disabling it switches it
 * off. Update measures progress from currentModeTimestamp and currentModeDuration, which SetState
 * resets on every switch. Both use unscaled time, so a changed timeScale does not slow the sweep.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Rendering;


public class Highlighter : MonoBehaviour {

	[Header("Public Members")]
	public List<Transform> topNodes;									//	Lerps between topNodes...
	public List<Transform> bottomNodes;									//	...and bottomNodes.
	public AnimationCurve positionCurve;
	public AnimationCurve opacityCurve;
	public bool useCurve;

	[Header("Debug (Readonly)")]
	public bool doReset;
	public Highlight myState;											//	Contains state enum - as public for debugging.
	public float currentModeTimestamp;									//	Tracks current mode's starttime to allow switch to a timed model.
	public Transform debugTopNode;                                      //	Optional debugging target - also, not real-time.
	public Transform debugBottomNode;                                   //	Optional debugging target - also, not real-time.
	public TrailRenderer r1;                                            //	Optional debugging target - also, not real-time.
	public TrailRenderer r2;                                            //	Optional debugging target - also, not real-time.
	public float timeCounter;											//	Points along timeline.
	public bool debugStayOnWhenDisabled;                                //	If set to false, disabling the Highlighter switches it off (set "off").

	[Header("More Debug Stuff")]
	public float debugTimePassed;										//	Viewing only.
	public float debugTimePercent;

	public float swipeTime = 1;                                         //	Default 1 = Max swipe-time.
	public float pauseTimeMin = 1;                                      //	Default 1 = Min time between swipes.
	public float pauseTimeMax = 1.6f;									//	Default 1.6f = Max time between swipes.
	public float UVSize = 20f;                                          //	UVSize
	public float currentModeDuration = 1;                               //	Also tracks current mode-durration (default: 1 second loops).

	/// <summary>
	/// Invoked when the object is enabled; starts the highlight running.
	/// </summary>
	public void OnEnable() {

		SetState(Highlight.running);									//	Start intro running.
	}

	/// <summary>
	/// Switches the highlighter off unless debugStayOnWhenDisabled is set.
	/// </summary>
	[ContextMenu("Editor Disable")]
	public void OnDisable() {

		//	Only remove highlight if "debugStayOnWhenDisabled" where set to false.
		if (!debugStayOnWhenDisabled) SetState(Highlight.off);
	}

	/// <summary>
	/// Every call restamps the start time, so calling it again with the current state restarts that
	/// phase from zero, and a value outside the three enum members changes nothing.
	/// </summary>
	public void SetState(Highlight inState) {

		//	Set the state of the highlighter FSM and calculate duration of new state.
		if (inState == Highlight.running) {
			currentModeTimestamp = Time.unscaledTime;						//	Dont forget, this is inside a fsm-switch!
			currentModeDuration = swipeTime;								//	Quite simple - an animation will always last the same time!
			myState = Highlight.running;

			//	Reset Trails, do not set their transform position!
			if (r1 != null) {
				// Clearing drops the trails' old points so the debug trails start fresh with each
				// sweep instead of carrying points from the previous one.
				r1.Clear();
			}
			if (r2 != null) {
				r2.Clear();
			}
		}

		if (inState == Highlight.waiting) {
			currentModeTimestamp = Time.unscaledTime;						//	Dont forget, this is inside a fsm-switch!
			// With the defaults 1 and 1.6, each pause lasts somewhere from 1 to 1.6 seconds.
			currentModeDuration = Random.Range(pauseTimeMin, pauseTimeMax);	//	Random pause between swipes.
			myState = Highlight.waiting;
		}

		if (inState == Highlight.off) {
			currentModeTimestamp = 0;										//	Dont forget, this is inside a fsm-switch!
			// Update does no work while off, so this duration is never used to end the state.
			currentModeDuration = 666;
			myState = Highlight.off;

			//	Move highlight lines out of frame (turn off)
			Shader.SetGlobalVector("_highlightTop", Vector3.right * -100);
			Shader.SetGlobalVector("_highlightBottom", Vector3.right * -100);
		}
	}

	/// <summary>
	/// FSM is place in update because this is important.
	/// </summary>
	void Update() {

		//	Debugging stuff!
		float timePassed = Time.unscaledTime - currentModeTimestamp;
		debugTimePassed = timePassed;
		// Progress through the current phase as a fraction from 0 to 1, so 0.4 s into a 1 s swipe
		// gives 0.4, and any time past the end stays at 1. A zero duration with time elapsed also
		// gives 1 and ends the phase at once.
		float timePercent = Mathf.Clamp01(timePassed / currentModeDuration);
		debugTimePercent = timePercent;

		if (myState == Highlight.running) {
			if (doReset) {
				doReset = false;
				PointLerp.ClearCache();
			}

			var alphaValue = 1f;
			// With useCurve on, both curves are sampled at timeCounter, the elapsed fraction, so the
			// sweep position and the end test below follow the curve output.
			timeCounter = timePercent;
			if (useCurve) timePercent = positionCurve.Evaluate(timeCounter);
			if (useCurve) alphaValue = opacityCurve.Evaluate(timeCounter);

			Vector3 topPos = PointLerp.LerpPoints(topNodes, timePercent);
			Vector3 botPos = PointLerp.LerpPoints(bottomNodes, timePercent);

			//	Set shader globals. This is the main workload, the rest is just dressing...
			Shader.SetGlobalVector("_highlightTop", topPos);
			Shader.SetGlobalVector("_highlightBottom", botPos);
			Shader.SetGlobalFloat("_highlightStrength", alphaValue);

			Shader.SetGlobalFloat("_highlightUV", UVSize);

			//	Optional debugging targets, allows to travel along while debug highlight effect.
			if (debugTopNode != null) debugTopNode.position = topPos;
			if (debugBottomNode != null) debugBottomNode.position = botPos;

			// Tests timePercent after any curve remap, so the sweep ends when that value reaches
			// 1.
			if (timePercent >= 1) {
				SetState(Highlight.waiting);
			}
		}// end running...

		else if (myState == Highlight.waiting) {
			if (timePercent >= 1) {
				// Entering running restamps the time, so each new sweep starts again from a
				// fraction of 0.
				SetState(Highlight.running);
			}
		}// end waiting...
	}
}
