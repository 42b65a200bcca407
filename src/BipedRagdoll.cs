/*
 * Switches a biped between animator-driven and physics-driven states using the rigidbodies, joints
 * and colliders found under it. ScanForParts fills the lists, and every other method acts only on
 * what those lists hold, so it must have been run first. DoRagdoll records the pose, turns off the
 * animator and hands the bones to gravity; UnRagdoll puts the recorded pose back, while Solidify
 * freezes the bodies where they fell. Update despawns a ragdoll after 14 unscaled seconds, and
 * ApplyNormalisedDamage pushes the bodies away from a point, harder for the nearer ones.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public class BipedRagdoll : MonoBehaviour {
  [Header("Use context scripts to populate")]
  [Header("Public Members")]
  [Header("Debug (Readonly)")]
  public bool isRagdolled = false;
  /// <summary>
  /// Set once the despawn call is made so Update makes it only once per ragdoll; UnRagdoll and
  /// Solidify clear it.
  /// </summary>
  public bool triggeredDespawn = false;
  /// <summary>
  /// Unscaled time at which DoRagdoll ran, so the despawn countdown ignores time scale changes.
  /// </summary>
  public float ragdolledTime;

  public Vector3 lastPositionBeforeRagdoll;
  /// <summary>
  /// Holds local Euler angles, not a world rotation, and UnRagdoll writes them back to
  /// localEulerAngles.
  /// </summary>
  public Vector3 lastRotationBeforeRagdoll;
  public List<Rigidbody> myRigidBodies = new List<Rigidbody>();
  public List<CharacterJoint> myCharacterJoint = new List<CharacterJoint>();
  public List<Collider> myCapsuleColliders = new List<Collider>();

  [ContextMenu("ScanForParts")]
  public void ScanForParts() {
    myRigidBodies = GetComponentsInChildren<Rigidbody>().ToList();
    myCharacterJoint = GetComponentsInChildren<CharacterJoint>().ToList();
    // Collects every Collider type, not just capsules, and includes any on this object itself as
    // well as on its children.
    myCapsuleColliders = GetComponentsInChildren<Collider>().ToList();
  }

  [ContextMenu("SetInitialDisabledState")]
  public void SetInitialDisabledState() {

    foreach (Rigidbody iterativeRb in myRigidBodies) {
      iterativeRb.isKinematic = true;
      iterativeRb.useGravity = false;
      iterativeRb.solverIterations = 0;
      iterativeRb.solverVelocityIterations = 0;
    }

    foreach (CharacterJoint iterativeJoint in myCharacterJoint) {
    }

    foreach (Collider iterativeCap in myCapsuleColliders) {
      iterativeCap.enabled = false;
    }
  }

  /// <summary>
  /// Toggles the colliders for hit detection without changing kinematic state; the mass of every
  /// body is set to 120 whatever colliderVal is.
  /// </summary>
  public void EnableRayTraceColliders(bool colliderVal) {
    foreach (Collider iterativeCap in myCapsuleColliders) {
      iterativeCap.enabled = colliderVal;
    }

    //heavier mass *should* help us NOT get flung
    foreach (Rigidbody iterativeRb in myRigidBodies) {
      iterativeRb.mass = 120f;
    }
  }

  public void DoRagdoll() {
    // Repeat calls are ignored, so the pose and start time stored by the first call are kept.
    if (isRagdolled == true) { return; }

    //physics
    isRagdolled = true;
    ragdolledTime = Time.unscaledTime;
    BipedBase myBase = GetComponent<BipedBase>();
    myBase.myAnimator.enabled = false;
    lastPositionBeforeRagdoll = transform.position;
    lastRotationBeforeRagdoll = transform.localEulerAngles;

    foreach (Rigidbody iterativeRb in myRigidBodies) {
      iterativeRb.isKinematic = false;
      iterativeRb.useGravity = true;
      iterativeRb.interpolation = RigidbodyInterpolation.None;
    }

    foreach (CharacterJoint iterativeJoint in myCharacterJoint) {
    }

    foreach (Collider iterativeCap in myCapsuleColliders) {
      iterativeCap.enabled = true;
    }
  }


  /// <summary>
  /// Reverses DoRagdoll: the animator comes back only if the BipedBase's shouldTick is true, and
  /// the colliders stay enabled.
  /// </summary>
  public void UnRagdoll() {
    if (isRagdolled == false) { return; }

    //physics
    isRagdolled = false;
    ragdolledTime = 0;
    triggeredDespawn = false;
    BipedBase myBase = GetComponent<BipedBase>();
    myBase.myAnimator.enabled = myBase.shouldTick;

    transform.position = lastPositionBeforeRagdoll;
    transform.localEulerAngles = lastRotationBeforeRagdoll;

    foreach (Rigidbody iterativeRb in myRigidBodies) {
      iterativeRb.isKinematic = true;
      iterativeRb.useGravity = false;
    }

    foreach (CharacterJoint iterativeJoint in myCharacterJoint) {
    }

    foreach (Collider iterativeCap in myCapsuleColliders) {
      iterativeCap.enabled = true;
    }
  }

  /// <summary>
  /// Ends ragdoll mode but leaves the body where it lies: the bodies become kinematic with zero
  /// velocity, the animator stays off, and the stored transform is not restored.
  /// </summary>
  public void Solidify() {
    if (isRagdolled == false) { return; }

    isRagdolled = false;
    ragdolledTime = 0;
    triggeredDespawn = false;
    BipedBase myBase = GetComponent<BipedBase>();
    myBase.myAnimator.enabled = false;

    foreach (Rigidbody iterativeRb in myRigidBodies) {
      iterativeRb.isKinematic = true;
      iterativeRb.useGravity = false;
      iterativeRb.velocity = Vector3.zero;
    }

    foreach (CharacterJoint iterativeJoint in myCharacterJoint) {
    }

    foreach (Collider iterativeCap in myCapsuleColliders) {
      iterativeCap.enabled = true;
    }
  }

  //clears all velocity without disabled the ragdoll y
  public void DampenMotion() {
    if (isRagdolled == false) { return; }
    foreach (Rigidbody iterativeRb in myRigidBodies) {
      iterativeRb.velocity = Vector3.zero;
      iterativeRb.angularVelocity = Vector3.zero;
    }
  }

  public void Update() {
    if (isRagdolled && !triggeredDespawn) {
      // Example: ragdolled at unscaled time 100, the despawn fires on the first frame after 114 on
      // which no MotionManager sequence is running; during a sequence it keeps waiting.
      if (Time.unscaledTime > ragdolledTime + 14 && !MotionManager.inSequence) {
        triggeredDespawn = true;
        GetComponent<Selectable>().sel_DESPAWN();
      }
    }
  }

  public void ApplySpreadDamageFromNavMeshAgent(Vector3 vec) {
    // Adds the same velocity to every body, so the whole ragdoll is pushed in one direction;
    // nothing checks isRagdolled here.
    foreach (Rigidbody iterativeRb in myRigidBodies) {
      iterativeRb.velocity += vec;
    }
  }

  public void ApplyNormalisedDamage(DamageTaker inSource) {
    // A null source or one whose damage type is none adds no velocity.
    if (inSource == null || inSource.myDamageType == DamageTaker.DamageType.none) {
      return;
    }
    ApplyNormalisedDamage(inSource.transform.position);
  }

  public void ApplyNormalisedDamage(Vector3 worldPositionSource) {
    // The first pass finds the smallest and largest squared distance from the source; with an
    // empty list both loops do nothing.
    float maxSqrDist = 0;
    float minSqrDist = 0;
    bool foundMax = false;
    bool foundMin = false;

    foreach (Rigidbody iterativeRb in myRigidBodies) {
      Vector3 dirOfImpact = (iterativeRb.transform.position - worldPositionSource);
      float sqrDist = dirOfImpact.sqrMagnitude;
      if (sqrDist < minSqrDist || foundMin == false) {
        foundMin = true;
        minSqrDist = sqrDist;
      }
      if (sqrDist > maxSqrDist || foundMax == false) {
        foundMax = true;
        maxSqrDist = sqrDist;
      }
    }

    // Zero when there is one body or all are equally far away, and the ternary below then gives
    // each body a percentToClosest of 0.
    float distRange = (maxSqrDist - minSqrDist);

    foreach (Rigidbody iterativeRb in myRigidBodies) {
      Vector3 dirOfImpact = (iterativeRb.transform.position - worldPositionSource);
      float sqrDist = dirOfImpact.sqrMagnitude;
      sqrDist = sqrDist - minSqrDist;
      // Example: squared distances 1, 5 and 9 give a range of 8 and percentages 1, 0.5 and 0, so
      // the speeds added are 11, 6 and 1 along each body's direction away from the source. The
      // scale runs on squared distance, not linear distance.
      float percentToClosest = distRange > 0 ? 1 - sqrDist / distRange : 0;

      iterativeRb.velocity += dirOfImpact.normalized * (1 + (10 * percentToClosest));
    }
  }
}
