/*
 * Blinks widgets at random intervals by enabling targetWidgets and disabling invertedWidgets, or
 * the reverse. OnEnable starts two coroutines that hand off to each other. waitRoutine holds the
 * on state for a random delay, then blinkRoutine flashes a few times and restarts the wait.
 * Realtime waits keep it running at time scale zero, and OnDisable stops the loop.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
public class RandomBlink : MonoBehaviour
{
	public enum BlinkState
	{
		unset,
		counting,
		blinking,
	};
	
	public BlinkState myState = BlinkState.unset;

	public float delayMin = 1f;
	public float delayMax = 1.2f;
	
	public int minBlinks = 2;
	public int maxBlinks = 4;

	public List<UIWidget> targetWidgets;

	public List<UIWidget> invertedWidgets;
	
	public void OnEnable ()
	{

		SetState(true);

		StartCoroutine(waitRoutine());
	}
	
	public IEnumerator waitRoutine()
	{
		float delay = Random.Range( delayMin, delayMax );

		
		SetState(true);

		yield return new WaitForSecondsRealtime(delay);

		StartCoroutine(blinkRoutine());
	}


	public IEnumerator blinkRoutine()
	{
		SetState(true);		
		// Integer Random.Range excludes the maximum, so the defaults of 2 and 4 give 2 or 3
		// blinks, each lasting 0.28 seconds.
		int numBlinks = Random.Range( minBlinks, maxBlinks );
		float blinkDelay = 0.14f;

		for( int n=0;n<numBlinks;n++ )
		{
			SetState(false);
			
			
			yield return new WaitForSecondsRealtime(blinkDelay);
			
			SetState(true);
			yield return new WaitForSecondsRealtime(blinkDelay);
			
		}

		StartCoroutine(waitRoutine());
	}

	public void SetState( bool inState )
	{

		for( int n=0;n<targetWidgets.Count;n++ )
		{
			targetWidgets[n].enabled = inState;
		}
		for( int n=0;n<invertedWidgets.Count;n++ )
		{
			invertedWidgets[n].enabled = !inState;
		}
	}

	public void OnDisable()
	{
		StopAllCoroutines();
	}
}
