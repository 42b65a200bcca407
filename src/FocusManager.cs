/*
 * Singleton registry of FocusPoints that hands out a random point per request, avoiding the
 * current one when another exists. GetRandomFocusPoint moves the current point into lastFocusPoint
 * before choosing. Cleanup keeps only points marked DONOTUNLOAD, and disabling the manager
 * deactivates the current and previous points once. FocusOrigin lets objects mark themselves as
 * the scene's default origin.
 */
using UnityEngine;
using System.Collections.Generic;

public class FocusManager : MonoBehaviour
{
    public static FocusManager Instance;

    [Header("Debug (Readonly)")]
    public FocusPoint lastFocusPoint;
    /// <summary>
    /// The point returned by the latest GetRandomFocusPoint; it becomes lastFocusPoint on the next
    /// call.
    /// </summary>
    public FocusPoint currentFocusPoint;
    [Header("Public Members")]
    public List<FocusPoint> focusPoints = new List<FocusPoint>();

    /// <summary>
    /// Rate at which FocusPoint.ManualUpdate advances its progress; 0.1 takes ten seconds to go
    /// from 0 to 1.
    /// </summary>
    public float scanSpeed = 0.1f;

    public bool isRunning = true;
    void Awake()
    {
        if (Instance == null)
        {
            Instance = this;
        }
        else
        {
            gameObject.SetActive(false);
            return;
        }
    }

    public void RegisterFocusPoint(FocusPoint inPoint)
    {
        // A second registration logs an error and pauses the editor instead of adding a duplicate.
        if (!focusPoints.Contains(inPoint))
        {
            focusPoints.Add(inPoint);
        }
        else
        {
            Debug.LogError("FocusManager tried to add FocusPoint " + inPoint + " twice ");
            Debug.Break();
        }
    }

    public void Cleanup()
    {
        // Walks backwards so RemoveAt does not skip entries. Destroyed points and points not
        // flagged DONOTUNLOAD are removed; flagged ones are kept and cleaned.
        for (int i = focusPoints.Count - 1; i >= 0; --i)
        {
            if (focusPoints[i] == null)
            {
                focusPoints.RemoveAt(i);
            }
            else
            {
                if (focusPoints[i].DONOTUNLOAD)
                    focusPoints[i].Cleanup();
                else
                    focusPoints.RemoveAt(i);
            }
        }

        lastFocusPoint = null;
    }

    public FocusPoint GetRandomFocusPoint()
    {
        if (focusPoints.Count == 0)
        {
            Debug.LogError("FocusManager has no registered focus points via RegisterFocusPoint.");
            Debug.Break();
            return null;
        }

        lastFocusPoint = currentFocusPoint;

        FocusPoint result = null;
        // Excluding the current point means that with points A, B and C and B current, the pick is
        // A or C. With one point, that point is returned every time.
        if (focusPoints.Count > 1)
        {
            List<FocusPoint> nonLastPoints = new List<FocusPoint>();
            for (int i = 0; i < focusPoints.Count; ++i)
            {
                if (focusPoints[i] != lastFocusPoint)
                {
                    nonLastPoints.Add(focusPoints[i]);
                }
            }

            int id = Random.Range(0, nonLastPoints.Count);
            result = nonLastPoints[id];
        }
        else
        {
            result = focusPoints[0];
        }

        currentFocusPoint = result;

        return currentFocusPoint;
    }

    void OnDisable()
    {
        // isRunning makes this run once; it deactivates the objects of the current and previous
        // focus points.
        if (isRunning)
        {
            isRunning = false;

            if (currentFocusPoint != null)
            {
                currentFocusPoint.gameObject.SetActive(false);
            }

            if (lastFocusPoint != null)
            {
                lastFocusPoint.gameObject.SetActive(false);
            }
        }
    }
}

public class FocusOrigin : MonoBehaviour
{
    public bool isDefaultOriginForScene;
    public static FocusOrigin defaultOrigin;

    public void Awake()
    {
        // When several origins are flagged, the last one to wake becomes the default.
        if (this.isDefaultOriginForScene)
        {
            FocusOrigin.defaultOrigin = this;
        }
    }
}
