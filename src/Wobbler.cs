/*
 * Produces a smooth wandering 2D offset by summing three circular motions of different speed and
 * size and scaling the sum by 0.33. shakeActual eases toward that target each frame at
 * shakeLerpSpeed per second. Start adds a random time offset of 0 to 100 seconds, so separate
 * instances move out of step.
 */
using System;
using UnityEngine;

	public class Wobbler : MonoBehaviour
  {
	
	[Header("Public Members")]
	public float shake1Speed = 1f;
	public float shake1Magnitude = 2f;
	public float shake2Speed = 2f;
	public float shake2Magnitude = 2f;
	public float shake3Speed = 3f;
	public float shake3Magnitude = 2.2f;

  [Header("Debug (Readonly)")]
    public Vector3 shakeTarg = Vector3.zero;
    public Vector3 shakeActual = Vector3.zero;
    public float shakeLerpSpeed = 1f;

    public Vector3 shakeVal { get { return this.shakeActual; } }

    public float randomTimeOffset;

    public void Start()
    {
      randomTimeOffset = UnityEngine.Random.value*100f;
    }

    public float timeSource{
      get{ 
        return Time.time + randomTimeOffset;
      }
    }
    
    public void Update()
    {
      float val1 = Mathf.Cos(timeSource * shake1Speed) * shake1Magnitude;
      float val2 = Mathf.Cos(timeSource * shake2Speed) * shake2Magnitude;
      float val3 = Mathf.Cos(timeSource * shake3Speed) * shake3Magnitude;

      float val1_t = Mathf.Sin(timeSource * shake1Speed) * shake1Magnitude;
      float val2_t = Mathf.Sin(timeSource * shake2Speed) * shake2Magnitude;
      float val3_t = Mathf.Sin(timeSource * shake3Speed) * shake3Magnitude;

      // x uses cosines and y uses sines, so each term traces a circle. With the default
      // magnitudes, x and y stay within (2 + 2 + 2.2) * 0.33, about 2.05.
      float totalVal = (val1 + val2 + val3)*0.33f;
      float totalVal_t = (val1_t + val2_t + val3_t)*0.33f;

      shakeTarg = new Vector3(totalVal, totalVal_t, 0);
      this.shakeActual += (this.shakeTarg - this.shakeActual)*Time.deltaTime*this.shakeLerpSpeed;
    }
  }
