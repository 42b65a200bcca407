/*
 * Deactivates its GameObject on Awake unless QuickStats reports a debug build.
 */
using UnityEngine;

public class DebugDisable : MonoBehaviour 
{
	public void Awake()
	{
		if( !QuickStats.isDebugBuild )
		{	
			gameObject.SetActive (false);
		}
	}
}
