/*
 * A damageable prop that stays kinematic until hit. Damage switches it to physics and pushes it at
 * the hit point. Respawn zeroes its motion and moves it back to the pose stored in Awake. When
 * indestructable is set, death is skipped and health refills.
 */
using UnityEngine;

public class PhysicsObject : DamageTaker
{	
	public enum PhysObjectState
	{
		virgin,//Normal state
		unvirgin,//state after first being bumped/forced
	}
	
	[Header("Physics Object Public")]
	public bool indestructable;
	public Rigidbody myRigidBody;
	
	[Header("Physics Object Debug (ReadOnly)")]
	public PhysObjectState myState;
	
	/// <summary>
	/// The Vector3.one * 4 default is replaced by the real position in Awake.
	/// </summary>
	public Vector3 originalPosition = Vector3.one * 4;
	public Quaternion originalRotation = Quaternion.identity;
	
	public void SetState(PhysObjectState inState)
	{
		myState = inState;
 	}
	
	public override void Awake()
	{
		base.Awake();
		
		originalPosition = transform.position;
		originalRotation = transform.rotation;
	}
	
	public override void sel_RESPAWN()
	{
		base.sel_RESPAWN();
		
		returnToNormal();
	}
	
	public void returnToNormal()
	{
		SetState(PhysObjectState.virgin);
		
		if(myRigidBody != null)
		{
			myRigidBody.velocity = Vector3.zero;
			myRigidBody.angularVelocity = Vector3.zero;
			myRigidBody.isKinematic = true;
			myRigidBody.useGravity = false;
		}
		
		transform.position = originalPosition;
		transform.rotation = originalRotation;
	}
	
	public void gotoPhysMode()
	{
		SetState(PhysObjectState.unvirgin);
		
		if(myRigidBody != null)
		{
			myRigidBody.isKinematic = false;
			myRigidBody.useGravity = true;
		}
	}
	
	public override float TakeDamageFromDamageSource(DamageTaker inDamageTakerSource, Vector3 sourcePoint, Vector3 targPoint, bool isHeadshot)
	{
		float baseTaken = base.TakeDamageFromDamageSource(inDamageTakerSource, sourcePoint, targPoint, isHeadshot);
		
		if(myRigidBody != null)
		{
			gotoPhysMode();
			
			// The -100 factor reverses source-minus-target, pushing away from the shooter with
			// strength scaled by distance. For example, a source at (0,0,0) and a target at
			// (0,0,10) give a force of (0,0,1000).
			Vector3 forceDirection = (sourcePoint - targPoint);
			
			myRigidBody.AddForceAtPosition(forceDirection * -100, targPoint);
		}
		
		return baseTaken;
	}
	
	
	public override void sel_Die()
	{
		// Refills health and skips the base death handling, so the prop can be hit again.
		if(indestructable)
		{
			health = startHealth;
			return;
		}
		else
			base.sel_Die();
	}
}
