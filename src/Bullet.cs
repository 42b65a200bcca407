/*
 * Drives a pooled bullet's mesh, physics and collider through the BulletState stages and spawns
 * particles along the way. SetState switches the stage, and the trigger events count overlaps with
 * NoProjector-layer colliders. While the bullet is entering a body, Update uses that count to emit
 * gouging particles at the interval given by the bullet camera's cached target. Every frame it
 * also writes its position to the global shader vector _BulletPos, which goes back to zero on
 * disable.
 */
using UnityEngine.UI;

using UnityEngine;

public class Bullet : MonoBehaviour {
  [Header("Public Members")]
  public BulletState currentState;

  public Mesh meshCrumpled;
  public Mesh meshNormal;

  public Rigidbody myRigidbody;
  public BoxCollider myBoxCollider;
  [Header("Debug (ReadOnly)")]
  public MeshFilter myMeshFilter;

  public bool allowFinalSparks = false;
  public bool allowBodySplatter = false;
  public float lastGougingTime = 0;

  /// <summary>
  /// Number of NoProjector-layer colliders overlapped right now: raised on enter, lowered on exit,
  /// and reset in OnEnable.
  /// </summary>
  public int numTriggers = 0;
  int projectorLayer;

  public void Start() {
    myMeshFilter = GetComponent<MeshFilter>();
    projectorLayer = LayerMask.NameToLayer("NoProjector");
  }


  /// <summary>
  /// Only the four listed states change anything else; any other value is just stored. Crumpled
  /// hands the bullet to physics and arms one spark for its next contact.
  /// </summary>
  public void SetState(BulletState inState) {
    currentState = inState;
    if (currentState == BulletState.leavingGun) {
      myMeshFilter.sharedMesh = meshNormal;
      myRigidbody.isKinematic = true;
      myRigidbody.useGravity = false;
      myBoxCollider.enabled = false;
      allowFinalSparks = false;
    }

    if (currentState == BulletState.shooting) {
      myBoxCollider.enabled = true;
    }

    if (currentState == BulletState.enteringBody) {
      lastGougingTime = Time.unscaledTime;
      myMeshFilter.sharedMesh = meshCrumpled;
      allowBodySplatter = true;
    }

    if (currentState == BulletState.crumpled) {
      myRigidbody.isKinematic = false;
      myRigidbody.useGravity = true;
      myBoxCollider.enabled = true;

      allowFinalSparks = true;
      allowBodySplatter = false;
    }
  }

  public void OnTriggerEnter(Collider c) {
    if (c.gameObject.layer == projectorLayer) {
      numTriggers++;
    }
    // The spark is used up by the first trigger of any layer after crumpling, but it only appears
    // if that collider is not on the NoProjector layer.
    if (allowFinalSparks == true) {
      allowFinalSparks = false;

      //on the ground
      if (c.gameObject.layer != projectorLayer) {
        ParticleBase newParticle = ParticleManager.Instance.SpawnParticle(ExplosionGraphics.SparkBullet, transform.position);
        // Turns the spark to face back toward the active camera.
        newParticle.transform.forward = CameraManager.Instance.activeCamera.transform.forward * -1;
      }
    }
  }

  public void OnTriggerExit(Collider c) {
    if (c.gameObject.layer == projectorLayer) {
      numTriggers--;
    }
  }

  void Update() {
    Shader.SetGlobalVector("_BulletPos", transform.position);

    if (currentState == BulletState.enteringBody) {
      if (allowBodySplatter == true && numTriggers > 0) {
        // Example: if GetGougingParticleSpeed returns 0.1, particles spawn at most once per 0.1
        // unscaled seconds while overlapping, because each spawn resets lastGougingTime.
        float currentGougeDeltaTime = Time.unscaledTime - lastGougingTime;
        if (currentGougeDeltaTime > CameraManager.Instance.cam_bullet.cachedTarget.GetGougingParticleSpeed()) {
          if (CameraManager.Instance.cam_bullet.cachedTarget.bulletGougingParticle1 != ExplosionGraphics.none) {
            ParticleManager.Instance.SpawnParticle(CameraManager.Instance.cam_bullet.cachedTarget.bulletGougingParticle1, transform.position);
            lastGougingTime = Time.unscaledTime;
          }

          if (CameraManager.Instance.cam_bullet.cachedTarget.bulletGougingParticle2 != ExplosionGraphics.none) {
            ParticleManager.Instance.SpawnParticle(CameraManager.Instance.cam_bullet.cachedTarget.bulletGougingParticle2, transform.position);
            lastGougingTime = Time.unscaledTime;
          }

        }
      }
    }
  }

  // This is a pooled prefab, so it gets enabled / disabled all the time
  public void OnEnable() {
    // SetState(enteringBody) overwrites this with the current time, so the first gouge still waits
    // one full interval.
    lastGougingTime = -1;
    allowFinalSparks = false;
    allowBodySplatter = false;
    numTriggers = 0;
  }

  public void OnDisable() {
    Shader.SetGlobalVector("_BulletPos", Vector3.zero);
  }
}
