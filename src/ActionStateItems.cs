/*
 * Keeps a list of boolean checks, each paired with a log message that is fixed when it is built.
 * UpdateItems overwrites their states by position from a list of bools, copying only up to the
 * shorter of the two lists.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using Random = System.Random;
public class ActionStateChecks{
	#region Constructor
	public ActionStateChecks(bool inState, string inLogMessage)
	{
		State = inState;
		LogMessage = inLogMessage;		
	}
	#endregion // Constructor
	public bool State {get; set;}
	public string LogMessage { get; private set;}
	
}
public class ActionStateItems {
 	#region Class Members
 	public List<ActionStateChecks> items = new List<ActionStateChecks>();
	#endregion // Class Members
	
	#region Class Methods
	#region Public Methods
	public void UpdateItems(List<bool> inItems)
	{
		// A length mismatch is only logged. With 3 items and 5 inputs, the first 3 states are
		// updated and the other 2 inputs are dropped.
		if (items.Count !=inItems.Count)
		{
			Debug.Log("Invalid inItem count!");
		}
		// update my state
		int tCount = Math.Min(items.Count, inItems.Count);
		for(int iChecks=0; iChecks<tCount;iChecks++)
		{
			items[iChecks].State =inItems[iChecks];
		}
	}
	#endregion // Public Methods
	#endregion // Class Methods
}
