/*
 * Keeps one shared registry of patrol paths and answers which path a unit of a given group should
 * use. Paths add themselves through RegisterPath. Lookups pick the path of the group whose first
 * point is nearest, and fall back to a random path of that group when no path matches.
 * UpdateObjectColours is an editor helper that paints each path and its points with its group's
 * material.
 */
using UnityEngine;
using System.Collections.Generic;


public class PathManager : MonoBehaviour
{
	public PatrolGroup testGroup;
	
	public static PathManager Instance;
	
	[Header("Editor Set (See Context Menu)")]
	public List<Material> colourGroups = new List<Material>();
	
	[Header("Debug ReadOnly")]
	public List<PatrolPath> pathList = new List<PatrolPath>();
	
	public void Awake()
	{
		// The first instance becomes the singleton; any later one disables its own GameObject and
		// never becomes Instance.
		if(Instance == null)
		{
			Instance = this;
		}
		else
		{
			gameObject.SetActive(false);
			return;
		}
	}
	
	/// <summary>
	/// Each path is stored once, however often it registers.
	/// </summary>
	public void RegisterPath(PatrolPath inPath)
	{
		if(!pathList.Contains(inPath))
			pathList.Add(inPath);
	}
	
	public void Cleanup()
	{
		// Walks backwards so that RemoveAt never shifts an entry that has not been checked yet.
		// Removes entries whose objects were destroyed.
		for(int i = pathList.Count - 1;i >= 0;i--)
		{
			if(pathList[i] == null)
			{
				pathList.RemoveAt(i);
			}
		}
	}
	
	[ContextMenu("Update Object Colours")]
	public void UpdateObjectColours()
	{
		Renderer foundRenderer;
		
		PatrolPath[] paths = FindObjectsOfType<PatrolPath>();
		
		// Avoid null references
		while(colourGroups.Count < (int)PatrolGroup.COUNT)
		{
			colourGroups.Add(null);
		}
		
		foreach(PatrolPath path in paths)
		{
			// Set colour of tail object
			foundRenderer = path.GetComponent<Renderer>();
			if(foundRenderer != null)
			{
				foundRenderer.sharedMaterial = colourGroups[(int)path.myGroup];
			}
			
			// Set colour of transforms
			foreach(Transform t in path.patrolPoints)
			{
				foundRenderer = t.GetComponent<Renderer>();
				if(foundRenderer != null)
				{
					foundRenderer.sharedMaterial = colourGroups[(int)path.myGroup];
				}
			}
		}
	}

	
	public static PatrolPath ClosestPatrolPathForGroup(List<PatrolPath> pathSource, PatrolGroup inGroup, GameObject sourceObject, SoldierSpawner inSpawner)
	{
		PatrolPath closest = null;
		float closestDist = 0;
		
		foreach(PatrolPath pp in pathSource)
		{
			if(pp == null || sourceObject == null)
				continue;
			
			if(pp.myGroup == inGroup)
			{
				// Only the first patrol point is measured, so each path needs at least one point.
				Vector3 diff = pp.patrolPoints[0].transform.position - sourceObject.transform.position;
				
				// Stops the target from only checking x/z we want the target to favour distances on the same y-plane over alternate storeys
				diff.y *= 4;
				
				float dist = diff.sqrMagnitude;
				
				if(closest == null || dist < closestDist)
				{
					closest = pp;
					closestDist = dist;
				}
			}
		}
		
		// Couldn't find a path that matched the group... just go to a random one instead
		if(closest == null)
		{
			Debug.LogError("Couldn't find the nearest patrol path for group " + inGroup + " on "+sourceObject + " from " + inSpawner + ". Going random");
			return RandomPatrolPathForGroup(pathSource, inGroup, sourceObject, inSpawner);
		}
		
		return closest;
	}
	
	public PatrolPath ClosestPatrolPathForGroup(PatrolGroup inGroup, GameObject sourceObject, SoldierSpawner inSpawner)
	{
		return ClosestPatrolPathForGroup(pathList, inGroup, sourceObject, inSpawner);
	}
	
	
	public static PatrolPath RandomPatrolPathForGroup(List<PatrolPath> inList, PatrolGroup inGroup, GameObject sourceObject, SoldierSpawner inSpawner)
	{
		List<PatrolPath> goodList = new List<PatrolPath>();
		
		foreach(PatrolPath pp in inList)
		{
			if(pp.myGroup == inGroup)
			{
				goodList.Add(pp);
			}
		}
		
		// With no path in the group, the editor is paused through Debug.Break and null is
		// returned, so callers must handle null.
		if(goodList.Count == 0)
		{
			Debug.LogError("Couldn't find a patrol path for group " + inGroup + " on "+sourceObject + " from " + inSpawner);
			Debug.Break();
			return null;
		}
		
		return goodList[Random.Range(0,goodList.Count)];
	}
	
	public PatrolPath RandomPatrolPathForGroup(PatrolGroup inGroup, GameObject sourceObject, SoldierSpawner inSpawner)
	{
		return RandomPatrolPathForGroup(pathList, inGroup, sourceObject, inSpawner);
	}
}
