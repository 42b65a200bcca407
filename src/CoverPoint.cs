/*
 * Marks a spot a biped can take cover at. It registers with CoverManager in Awake, and holds at
 * most one claiming biped at a time.
 */
using UnityEngine;

public class CoverPoint : MonoBehaviour 
{
	[Header("CoverGroup")]
	public CoverGroup myGroup;
	public bool crouchWhileShooting = false;
    [Header("Debug (ReadOnly)")]
	public BipedBase claimedBy;
	public bool isClaimed
	{
		get{ return claimedBy != null;}
	}

	// Use this for initialization
	public void Awake () 
	{
		CoverManager.Instance.RegisterCoverPoint (this);
	}
	
	/// <summary>
	/// A claimed point is never taken over; the request is logged and ignored.
	/// </summary>
	public void Claim(BipedBase inBiped)
	{
		if (isClaimed)
		{
			Debug.LogError ("Cover Point " + this.gameObject + " already claimed; " + inBiped + " requested this position.");
			return;
		}
		claimedBy = inBiped;
	}

	/// <summary>
	/// Only the claiming biped releases the point unless force is set.
	/// </summary>
	public void UnClaim(BipedBase inBiped, bool force = false)
	{
		if ((inBiped == claimedBy) || force)
		{
			claimedBy = null;
		}
	}
}
