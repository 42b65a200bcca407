/*
 * A camera focus path that registers with FocusManager on Awake. It advances a 0-to-1 progress
 * value on each ManualUpdate call, after ManualStart resets it. Progress is squared to ease in,
 * and GetClampedPoint passes that eased value to PointLerp across myPoints.
 */
using UnityEngine;
using System.Collections.Generic;

public class FocusPoint : MonoBehaviour
{
    [Header("Public Members")]
    public bool DONOTUNLOAD = false;
    public FocusOrigin myOrigin;
    public List<Transform> myPoints = new List<Transform>();
    public bool disableOnAwake = true;
    public float timePosition = 0.0f;
    [Tooltip("An object to follow around the level, e.g. a patrolling solider")]
    public Transform targetObject;
    public const bool doDebug = true;

    public void Awake()
    {
        if (FocusManager.Instance != null)
        {
            FocusManager.Instance.RegisterFocusPoint(this);
        }
        else
        {
            Debug.LogError("FocusPoint couldn't find a FocusManager to register with!");
            Debug.Break();
        }
    }

    public void ManualStart()
    {
        disableOnAwake = false;
        timePosition = 0.0f;
    }

    public void Cleanup()
    {

    }

    public void ManualUpdate()
    {
        if (targetObject != null)
        {
            // A follow target moves the whole point on each update.
            transform.position = targetObject.transform.position;
        }

        // At scanSpeed 0.1, progress takes ten seconds of scaled time to reach 1, where it is
        // clamped.
        timePosition += (Time.deltaTime * FocusManager.Instance.scanSpeed);
        timePosition = Mathf.Clamp01(timePosition);
    }

    public float completionpercent
    {
        get { return Mathf.Clamp01(timePosition); }
    }

    public float defactoCompletionPercent
    {
        // Squaring eases in: halfway through, progress 0.5 gives 0.25.
        get { return completionpercent * completionpercent; }
    }

    public Vector3 GetClampedPoint()
    {
        return PointLerp.LerpPoints(myPoints, defactoCompletionPercent);
    }

    public FocusOrigin GetFocusOrigin()
    {
        if (myOrigin != null)
            return myOrigin;

        // Points without their own origin fall back to the scene default, which may be null.
        return FocusOrigin.defaultOrigin;
    }
}
