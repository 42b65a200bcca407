/*
 * Singleton registry of CoverPoints. Each point registers itself in its own Awake, and AI bipeds
 * query the registry for a random point or the best-scoring free point. Claiming is tracked on the
 * points themselves; Cleanup drops destroyed entries and force-releases every claim. An editor
 * context menu recolours and renames the points in the scene by group.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public class CoverManager : MonoBehaviour 
{
    [Header("Editor Set (See Context Menu)")]
    public List<Material> colourGroups = new List<Material>();

    [Header("Debug (Readonly)")]
	public List<CoverPoint> coverPoints = new List<CoverPoint>();
    public static CoverManager Instance;
	/// <summary>
	/// A second manager deactivates itself and keeps the first as Instance. The list starts empty,
	/// so only points registering after this Awake are kept.
	/// </summary>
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
		coverPoints = new List<CoverPoint> ();
	}


	/// <summary>
	/// A point already in the list is logged and not added again.
	/// </summary>
	public void RegisterCoverPoint(CoverPoint inPoint)
	{
		if (coverPoints.Contains(inPoint))
		{
			Debug.LogError ("Tried to register CoverPoint twice: " + inPoint);
			return;
		}

		coverPoints.Add (inPoint);
	}

	public void AutoFill()
    {
        CoverPoint[] allPoints = GameObject.FindObjectsOfType<CoverPoint>();
        coverPoints = allPoints.ToList<CoverPoint>();
    }

    [ContextMenu("Update Object Colours")]
	public void UpdateObjectColours()
	{
        AutoFill();
		foreach (CoverPoint p in coverPoints) {
			Renderer r = p.GetComponent<Renderer> ();
			if (r != null) {
				r.sharedMaterial = colourGroups [(int)p.myGroup];
			} else {
				Debug.LogError ("Found a coverpoint with no renderer - might want to check that over.");
			}
			p.name = "CoverPoint_" + p.myGroup.ToString ().ToUpperInvariant ();
		}
		coverPoints = new List<CoverPoint> ();
	}

	public CoverPoint FindRandomCoverPoint()
	{
		// With no points, Range(0, 0) returns 0 and the index throws.
		int spot = UnityEngine.Random.Range (0, coverPoints.Count);
		return coverPoints [spot];
	}
	public CoverPoint lastReturnedPoint;

	/// <summary>
	/// Lowest score wins: distance to the biped minus a tenth of the distance to the active camera.
	/// Example: A at 10 m from the biped and 50 m from the camera scores 5; B at 8 m and 20 m
	/// scores 6; A is chosen. Returns null when nothing qualifies, and that null is still stored as
	/// lastReturnedPoint.
	/// </summary>
	public CoverPoint FindNearestCoverPoint(Selectable inSelectable, CoverGroup inGroup, bool excludeLastPoint = false, bool allowClaimedSpots = false)
	{
		bool foundOne = false;
		float bestScore = 0;
		CoverPoint nearest = null;
        foreach (CoverPoint p in coverPoints)
        {
            if (p == null)
            {
                // The null-entry error is logged once for the manager's lifetime.
                if (!loggedNullWarning)
                {
                    loggedNullWarning = true;
                    Debug.LogError("Null cover point after that...");
                }
                continue;
            }
            if (!p.isClaimed || allowClaimedSpots)
            {
                if (!excludeLastPoint || (lastReturnedPoint != p))
                {
                    if (inGroup == CoverGroup.ANY || (inGroup == p.myGroup))
                    {
                        float proximityFactorInMeters = (p.transform.position - inSelectable.transform.position).magnitude;
                        // give some weight to cover spots that are closer to you.
                        float proximityToPlayerPenalty = (p.transform.position - CameraManager.Instance.activeCamera.transform.position).magnitude * 0.1f;
                        float score = proximityFactorInMeters - proximityToPlayerPenalty;
                        if (!foundOne || (score < bestScore))
                        {
                            foundOne = true;
                            bestScore = score;
                            nearest = p;
                        }
                    }
                }
            }
        }
        lastReturnedPoint = nearest;
		return nearest;
	}
    public bool loggedNullWarning = false;

    /// <summary>
    /// Removal walks backwards so RemoveAt does not shift entries not yet visited.
    /// </summary>
    public void Cleanup()
    {

        // remove nulls from the level select scene.
        for (int i = coverPoints.Count -1; i >=0; i--)
        {
            if (coverPoints[i] == null)
            {
                coverPoints.RemoveAt(i);
            }
        }
        foreach (CoverPoint cp in coverPoints)
        {
            if (cp != null)
            {
                cp.UnClaim(null, true);
            }
        }

    }
}
