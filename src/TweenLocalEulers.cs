/*
 * Animates a transform's local Euler angles from startLocals to finishLocals over duration seconds
 * of unscaled time, shaped by curve. It runs either once or in a loop, with an optional callback
 * when a one-shot run ends.
 */
using UnityEngine;

public class TweenLocalEulers : MonoBehaviour
{
    [Header("Public Members")]
    public AnimationCurve curve;
    public Vector3 startLocals = Vector3.zero;
    public Vector3 finishLocals = Vector3.zero;
    public float duration = 1f;
    public bool resetOnEnable = false;
    public bool loop = false;

    [Header("Debug (ReadOnly)")]
    public bool isRunning;
    public float startTime;
    public delegate void CallbackFunction();
    public CallbackFunction cachedCallback;

    public void ManualStart( CallbackFunction inFunction )
    {
        // This call must come before storing the callback, because the parameterless overload
        // clears it.
        ManualStart();
        cachedCallback = inFunction;
    }

    public void ManualStart()
    {
        isRunning = true;
        startTime = Time.unscaledTime;
        cachedCallback = null;
    }

    public void OnEnable()
    {
        if( resetOnEnable )
        {
            transform.localEulerAngles = Vector3.zero;
        }
    }

    public void OnDisable()
    {
        ManualStop();
    }

    public void ManualStop()
    {
        // Stopping snaps the rotation back to zero, not to startLocals.
        transform.localEulerAngles = Vector3.zero;
        isRunning = false;
    }

    void Update()
    {
        if( isRunning )
        {
            float deltaTime = Time.unscaledTime - startTime;
            float fraction = Mathf.Clamp01( deltaTime / duration );
            // The unclamped lerp lets curve values outside 0..1 overshoot the endpoints. With 0 to
            // 90 on Y and a curve value of 1.1, Y becomes 99.
            Vector3 newPos = Vector3.LerpUnclamped(startLocals, finishLocals , curve.Evaluate( fraction ));
            transform.localEulerAngles = newPos;

            if( fraction >= 1f )
            {  
				// Looping restarts the clock and never fires the callback.
				if(loop)
				{
					startTime = Time.unscaledTime;
				}
				else
				{
					if( cachedCallback != null )
					{
						cachedCallback.Invoke();
					}
					isRunning = false;
				}
            }
        }
    }
}
