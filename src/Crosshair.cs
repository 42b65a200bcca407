/*
 * Draws four crosshair bits that slide toward the widget's local origin while a tagging target
 * exists. A shared static flag can add a small random jolt.
 */
using UnityEngine;

public class CrossHair : MonoBehaviour 
{
	[Header("Public Members")]
	public UIWidget leftBit;
	public UIWidget rightBit;
	public UIWidget bottomBit;
	public UIWidget topBit;
	public float actualPercent;
	public float lerpSpeed2 = 1f;
	public float clenchLimit = 0.5f;
	public static bool pendingReaction = false;
	
	[Header("Debug(ReadOnly)")]
	public Vector3 leftStartPos = Vector3.zero;
	public Vector3 rightStartPos = Vector3.zero;
	public Vector3 bottomStartPos = Vector3.zero;
	public Vector3 topStartPos = Vector3.zero;
	

	public void Start()
	{
		leftStartPos = leftBit.transform.localPosition;
		rightStartPos = rightBit.transform.localPosition;
		bottomStartPos = bottomBit.transform.localPosition;
		topStartPos = topBit.transform.localPosition;
		
		// Anchors are removed so NGUI anchor updates don't overwrite the positions written every
		// frame.
		leftBit.SetAnchor((Transform)null);
		rightBit.SetAnchor((Transform)null);
		bottomBit.SetAnchor((Transform)null);
		topBit.SetAnchor((Transform)null);
	}
	
	public void OnEnable()
	{
		pendingReaction = false;
	}
	
	public void Update()
	{
		HandleClench(leftBit, leftStartPos);
		HandleClench(rightBit, rightStartPos);
		HandleClench(bottomBit, bottomStartPos);
		HandleClench(topBit, topStartPos);
	}
		
	public void HandleClench( UIWidget inWidget, Vector3 startPos )
	{
		bool isInAimMode = CameraManager.Instance.cam_ingame.currentTaggingTarget != null;
		
		float targetPercent = isInAimMode ? 1 : 0;
		// With the default clenchLimit of 0.5, aiming can pull the bits at most halfway in.
		if( targetPercent > clenchLimit )
		{
			targetPercent = clenchLimit;
		}
		
		
		// Each of the four calls per frame eases actualPercent again. With lerpSpeed2 1, deltaTime
		// 0.02, actual 0 and target 0.5, one step adds 0.01.
		actualPercent += (targetPercent - actualPercent) * Time.deltaTime * lerpSpeed2;
		actualPercent = Mathf.Clamp01( actualPercent );

		// Only the first bit handled after the flag is set sees it, because it is reset here. The
		// bump is applied after the clamp.
		if( pendingReaction )
		{
			pendingReaction = false;
			actualPercent += 0.05f * Random.value;
		}
		
		// The position is startPos times (1 - actualPercent), so at 0.5 a bit sits midway to the
		// origin.
		Vector3 deltaVec = Vector3.zero-startPos;
		inWidget.transform.localPosition = startPos + deltaVec * actualPercent;
	}
}
