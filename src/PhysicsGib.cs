/*
 * Drives one fragment of a breakable object through its phases. Gib mode makes it kinematic and
 * rolls a random spin and direction offset. While the phase is active, Update moves it by hand
 * away from the owner's epicentre. Explosion mode gives it over to physics with an initial
 * velocity, and RestoreObject puts it back to a kinematic body with its collider off.
 */
using UnityEngine;

public class PhysicsGib : GibBase
{	
	[Header("PhysicsGib Public")]
	public bool useRendererCenters;
	public Collider myCollider;
	public Rigidbody myRigidBody;
	public Renderer myRenderer;
	
	[Header("PhysicsGib (Readonly)")]
	public bool doesMove = true;
	public Vector3 sessionRotationAngle = Vector3.zero;
	/// <summary>
	/// A per-activation offset, each axis 0 to 0.25, added to the outward direction so fragments
	/// spread unevenly.
	/// </summary>
	public Vector3 sessionAlterationAngle = Vector3.one;
	
	public override void ActivateGibMode()
	{
		base.ActivateGibMode();
		
		if(myCollider != null)
			myCollider.enabled = true;
		
		if(myRigidBody != null)
			myRigidBody.isKinematic = true;
		
		if(myRigidBody != null)
			myRigidBody.useGravity = false;
		
		// RandomSpin gives 0 to 50 degrees per second on each axis.
		sessionRotationAngle = new Vector3(RandomSpin(),RandomSpin(),RandomSpin());
		
		sessionAlterationAngle = new Vector3(Random.value,Random.value,Random.value) * 0.25f;
	}
	
	private float RandomSpin()
	{
		return Random.value * 50;
	}
	
	public override void ActivateExplosionMode()
	{
		base.ActivateExplosionMode();
		
		if(myCollider != null)
			myCollider.enabled = true;
		
		if(doesMove == true)
		{
			
			if(myRigidBody != null)
				myRigidBody.isKinematic = false;
			
			if(myRigidBody != null)
				myRigidBody.useGravity = true;
		}
		
		if(doesMove)
		{
			Vector3 myCen = useRendererCenters ? myRenderer.bounds.center : transform.position;
			// Points from the owner's epicentre, which is added to the owner's position, toward
			// this fragment's centre.
			Vector3 diff = myCen - (myFragmentable.transform.position + myFragmentable.epicentre);
			Vector3 direction = diff.normalized;
			
			// For example, outward (1,0,0) plus offset (0.2,0,0.1) gives (1.2,0,0.1), which is
			// normalised again before use.
			direction += sessionAlterationAngle;
			direction = direction.normalized;
			
			// Launches at 5 units per second and then leaves motion to the rigidbody.
			myRigidBody.velocity = direction * 5;
		}
	}
	
	public override void RestoreObject()
	{
		base.RestoreObject();
		
		if(myCollider != null)
			myCollider.enabled = false;
		
		if(myRigidBody != null)
			myRigidBody.isKinematic = true;
		
		if(myRigidBody != null)
			myRigidBody.useGravity = true;
	}
	
	/// <summary>
	/// Takes the collider, rigidbody and renderer from this fragment's own GameObject.
	/// </summary>
	public override void PreFillConnections(Fragmentable inParent)
	{
		base.PreFillConnections(inParent);
		
		myCollider = GetComponent<Collider>();
		myRigidBody = GetComponent<Rigidbody>();
		myRenderer = GetComponent<Renderer>();
	}
	
	public void Update()
	{
		if(myPhase == GibPhase.active)
		{
			if(doesMove)
			{
				Vector3 myCen = useRendererCenters ? myRenderer.bounds.center : transform.position;
				Vector3 diff = myCen - (myFragmentable.transform.position + myFragmentable.epicentre);
				Vector3 direction = diff.normalized;
				
				direction += sessionAlterationAngle;
				direction = direction.normalized;
				
				// Uses unscaled time, so fragments keep moving when Time.timeScale is slowed or
				// zero.
				transform.position += direction * myFragmentable.primaryExplosionSpeed * Time.unscaledDeltaTime;
				transform.localEulerAngles += sessionRotationAngle * Time.unscaledDeltaTime;
			}
		}
	}
}
