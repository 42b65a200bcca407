/*
 * Turns a soldier's head, after the animator has posed it, toward what it is looking at: the
 * player's camera, an interesting thing nearby (a selectable in front of it, found through the
 * SelectableManager) or a random point ahead. The point is picked again every few seconds; the
 * turn eases in and out, and only happens while the point is within reach of the body's facing.
 */
using UnityEngine;

/// <summary>
/// The head-look AI script of a biped.
/// </summary>
public class AI_HeadLookController : AIBase
{
    /// <summary>
    /// What the head looks at.
    /// </summary>
    public enum HeadLookMode
    {
        interestingThings,
        player,
        random
    }

    /// <summary>
    /// The head bone; when unset, the bone of the biped's headshot damage point.
    /// </summary>
    [Header("Public Members")]
    public Transform headBone;

    /// <summary>
    /// How far away an interesting thing may be.
    /// </summary>
    public float lookRange = 20f;

    /// <summary>
    /// Half-angle of the cone, around the body's facing, searched for interesting things.
    /// </summary>
    public float lookConeAngle = 60f;

    /// <summary>
    /// The head turns only toward points within this angle of the body's facing.
    /// </summary>
    public float maxHeadAngle = 70f;

    /// <summary>
    /// Seconds between picks of a new point to look at.
    /// </summary>
    public float retargetTime = 2.5f;

    /// <summary>
    /// How fast the turn eases in and out (weight per second).
    /// </summary>
    public float turnSpeed = 3f;

    /// <summary>
    /// The current mode.
    /// </summary>
    [Header("Debug (Readonly)")]
    public HeadLookMode currentMode;

    /// <summary>
    /// The point looked at in the interestingThings and random modes.
    /// </summary>
    public Vector3 lookPoint;

    /// <summary>
    /// When the next point is picked.
    /// </summary>
    public float nextRetargetTime;

    /// <summary>
    /// How much of the turn is applied (0-1).
    /// </summary>
    public float lookWeight;

    private Quaternion animatedLocalRotation = Quaternion.identity;
    private Quaternion appliedLocalRotation = Quaternion.identity;

    /// <summary>
    /// Chooses what to look at; returns this for chaining.
    /// </summary>
    public AI_HeadLookController SetCurrentTarget(HeadLookMode inMode)
    {
        currentMode = inMode;
        nextRetargetTime = 0;
        return this;
    }

    public override void ManualStart(string inReason)
    {
        base.ManualStart(inReason);
        if (headBone == null)
        {
            headBone = FindHeadBone();
        }
        nextRetargetTime = 0;
        enabled = true;
    }

    public override void ManualStop()
    {
        lookWeight = 0;
    }

    void LateUpdate()
    {
        if (!bipedScript.shouldTick || headBone == null)
        {
            return;
        }

        // An animator that did not pose the head this frame leaves last frame's turn on it: take it off first.
        if (headBone.localRotation == appliedLocalRotation)
        {
            headBone.localRotation = animatedLocalRotation;
        }
        animatedLocalRotation = headBone.localRotation;

        if (Time.time >= nextRetargetTime)
        {
            nextRetargetTime = Time.time + retargetTime;
            PickLookPoint();
        }

        Vector3 target = lookPoint;
        if (currentMode == HeadLookMode.player)
        {
            target = CameraManager.Instance.activeCamera.transform.position;
        }

        Vector3 facing = bipedScript.transform.forward;
        Vector3 toTarget = (target - headBone.position).normalized;
        float wantedWeight = Vector3.Angle(facing, toTarget) <= maxHeadAngle ? 1f : 0f;
        lookWeight = Mathf.MoveTowards(lookWeight, wantedWeight, Time.deltaTime * turnSpeed);

        Quaternion turn = Quaternion.Slerp(Quaternion.identity, Quaternion.FromToRotation(facing, toTarget), lookWeight);
        headBone.rotation = turn * headBone.rotation;
        appliedLocalRotation = headBone.localRotation;
    }

    private void PickLookPoint()
    {
        if (currentMode == HeadLookMode.interestingThings)
        {
            Selectable thing = SelectableManager.Instance.FindSelectableInRange(headBone.position, bipedScript.transform.forward, lookRange, lookConeAngle);
            if (thing != null && thing != bipedScript)
            {
                lookPoint = thing.transform.position + Vector3.up * 1.5f;
                return;
            }
        }

        // A random point a few metres ahead, within about 45 degrees of the body's facing.
        Vector3 localDirection = new Vector3(Random.Range(-1f, 1f), Random.Range(-0.3f, 0.2f), 1f);
        lookPoint = headBone.position + bipedScript.transform.rotation * localDirection * 5f;
    }

    private Transform FindHeadBone()
    {
        foreach (BipedDamagePoint point in bipedScript.GetComponentsInChildren<BipedDamagePoint>(true))
        {
            if (point.isHeadShot)
            {
                return point.transform;
            }
        }
        return null;
    }
}
