/*
 * Each path registers itself with PathManager.Instance in Awake, so that singleton must already
 * exist.
 */
using UnityEngine;
using System.Collections.Generic;

public class PatrolPath : MonoBehaviour
{	
	public bool drawMe;
	
	[Header("Public Members")]
	public List<Transform> patrolPoints = new List<Transform>();
	
	public PatrolGroup myGroup = PatrolGroup.blue;
	
	public void Awake()
	{
		PathManager.Instance.RegisterPath(this);
	}
}
