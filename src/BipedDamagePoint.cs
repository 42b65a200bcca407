/*
 * Gives one hit point on a biped a damage multiplier, a damage label and a headshot flag, and
 * finds the BipedBase that owns it by walking up the transform hierarchy.
 */
using UnityEngine;

public class BipedDamagePoint : MonoBehaviour {
  public bool isHeadShot = false;

  [Header("Use Autofill")]
  public BipedBase myBiped;

  [Header("Public Members")]
  public float damageMultiplier = 1.0f;

  public string damageString = "Headshot";

  [ContextMenu("Get Parent Base")]
  public void GetParentBase() {
    myBiped = GetBipedFromHierarchy();
  }

  /// <summary>
  /// Checks this transform first, then each parent in turn, and stops after 50 levels or at the
  /// root; returns null if none of them has a BipedBase.
  /// </summary>
  public BipedBase GetBipedFromHierarchy() {
    Transform iterativeTransform = transform;
    for(int i = 0; i < 50 && iterativeTransform != null; i++) {
      BipedBase iterativeBase = iterativeTransform.GetComponent<BipedBase>();
      if(iterativeBase != null) {
        return iterativeBase;
      }
      iterativeTransform = iterativeTransform.parent;
    }
    return null;
  }
}
