/*
 * Keeps a registry of exit points, each tagged with an ExitGroup, and answers nearest or random
 * lookups within a group. Each ExitPoint registers with the manager singleton in Awake and then
 * deactivates its GameObject; lookups use only its group and transform position. Cleanup drops
 * destroyed entries, and an editor context-menu command colours each found point's renderer by its
 * group.
 */
using UnityEngine;
using System.Collections.Generic;

public class ExitManager : MonoBehaviour
{
    public static ExitManager Instance;

    /// <summary>
    /// One material per ExitGroup value, indexed by the group's integer value.
    /// </summary>
    [Header("Editor Set (See Context Menu)")]
    public List<Material> colourGroups = new List<Material>();
    /// <summary>
    /// Registered points without duplicates. Entries can turn null once their objects are
    /// destroyed, until Cleanup runs.
    /// </summary>
    [Header("Debug (ReadOnly)")]
    public List<ExitPoint> exitPoints = new List<ExitPoint>();

    public ExitGroup testGroup;


    public void Awake()
    {
        // The first manager to wake becomes the singleton; later ones deactivate themselves.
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

    public void RegisterExitPoint(ExitPoint inPoint)
    {
        if (!exitPoints.Contains(inPoint))
        {
            exitPoints.Add(inPoint);
        }
    }

    [ContextMenu("Update Object Colours")]
    public void UpdateObjectColours()
    {
        // FindObjectsOfType returns only active objects. The list is padded with nulls up to
        // ExitGroup.COUNT so every group value is a valid index. A group with no material assigned
        // gives its points a null shared material.
        ExitPoint[] points = GameObject.FindObjectsOfType<ExitPoint>();

        while (colourGroups.Count < (int)ExitGroup.COUNT)
        {
            colourGroups.Add(null);
        }

        foreach (ExitPoint item in points)
        {
            Renderer rend = item.GetComponent<Renderer>();
            if (rend != null)
            {
                rend.sharedMaterial = colourGroups[(int)item.myGroup];
            }
        }
    }

    public ExitPoint NearestExitPointForGroup(Vector3 sourcePoint, ExitGroup inGroup)
    {
        // A null nearestPoint marks the first match, so the -1 start value is never compared; with
        // no match in the group the result is null.
        float nearestDistance = -1;
        ExitPoint nearestPoint = null;

        foreach (ExitPoint point in exitPoints)
        {
            // Destroyed points compare equal to null and are skipped.
            if (point == null)
            {
                continue;
            }

            if (point.myGroup == inGroup)
            {
                float distance = Vector3.Distance(sourcePoint, point.transform.position);
                if (distance < nearestDistance || nearestPoint == null)
                {
                    nearestDistance = distance;
                    nearestPoint = point;
                }
            }
        }

        return nearestPoint;
    }

    public ExitPoint RandomExitPointForGroup(ExitGroup inGroup)
    {
        List<ExitPoint> pts = new List<ExitPoint>();
        foreach (ExitPoint point in exitPoints)
        {
            if (point.myGroup == inGroup)
            {
                pts.Add(point);
            }
        }

        // With no candidate it logs an error, pauses the editor through Debug.Break and returns
        // null.
        if (pts.Count == 0)
        {
            Debug.LogError("Couldn't find an exit point for group " + inGroup);
            Debug.Break();
            return null;
        }

        // Random.Range with integer bounds excludes the upper one, so each candidate is equally
        // likely.
        return pts[Random.Range(0, pts.Count)];
    }

    public void Cleanup()
    {
        // Walking backwards lets RemoveAt run without skipping the entry that slides into the
        // removed slot.
        for (int i = exitPoints.Count - 1; i >= 0; --i)
        {
            if (exitPoints[i] == null)
            {
                exitPoints.RemoveAt(i);
            }
        }
    }
}

public class ExitPoint : MonoBehaviour
{
    public ExitGroup myGroup;

    public void Awake()
    {
        // Needs ExitManager.Instance to be set already, so the manager's Awake must run before any
        // point's. The point then deactivates itself but stays registered.
        ExitManager.Instance.RegisterExitPoint(this);
        gameObject.SetActive(false);
    }
}
