/*
 * Finds the point a given fraction of the way along a polyline of transforms. The segment lengths
 * of the last list used are cached in static fields, keyed by list reference.
 */
using UnityEngine;
using System.Collections.Generic;

public class PointLerp : MonoBehaviour
{
	[Header("Debug (ReadOnly)")]
	public static List<Transform> cachedTransforms;
	public static float[] cachedInterTransformLengths;
	public static float cachedLength;
	
	public static void ClearCache()
	{
		cachedTransforms = null;
		cachedInterTransformLengths = null;
		cachedLength = 1;
	}
	
	public static Vector3 LerpPoints(List<Transform> inTransforms, float inLerpPos)
	{
		float lerpPos = Mathf.Clamp01(inLerpPos); // Clamp between 0 - 1
		
		// The cache is keyed by list identity only: moving points or editing the same list is not
		// seen until ClearCache is called. The list needs at least two transforms.
		if(cachedTransforms != inTransforms) // If we don't have the data cached, create it
		{
			cachedTransforms = inTransforms;
					
			float totalLength = 0;
			cachedInterTransformLengths = new float[cachedTransforms.Count - 1];
			for(int i = 0;i < inTransforms.Count - 1;i++)
			{
				float dist = Vector3.Distance(inTransforms[i].position,inTransforms[i+1].position);
				cachedInterTransformLengths[i] = dist;
				totalLength += dist;
			}
			cachedLength = totalLength;
		}
		
		cachedTransforms = inTransforms;
		
		float goal = cachedLength * lerpPos;
		
		float currentLength = 0;
		int currentIndex = 0;
		for(int i = 0;i < cachedInterTransformLengths.Length;i++)
		{
			float newLength = currentLength + cachedInterTransformLengths[i];
			// Takes the first segment whose end passes the goal, or the last one. For example,
			// with lengths [2,3] and lerp 0.6, the goal is 3; segment 1 is chosen with 1 unit into
			// it. Lerp 1 ends exactly on the last point.
			if(newLength > goal || i == cachedInterTransformLengths.Length - 1)
			{
				currentIndex = i;
				break;
			}
			else
			{
				currentLength = newLength;
			}
		}
		
		float interGoal  = goal - currentLength;
		
		Vector3 currentPoint = cachedTransforms[currentIndex].position;
		Vector3 nextPoint = cachedTransforms[currentIndex + 1].position;
		
		Vector3 direction = (nextPoint - currentPoint).normalized;
		
		Vector3 traverse = currentPoint + (direction * interGoal);
		
		return traverse;
	}
}
