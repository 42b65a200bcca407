/*
 * Walks a character between the points of a patrol path, waits at each chosen point, and then
 * picks another. ManualStart copies the path's points, starts from the point nearest the character
 * and calls PickRandomPoint. PickRandomPoint chooses a random different destination and sets the
 * immediate target to the neighbouring index toward it. Update runs a state machine over
 * currentAction: turn toward the immediate target, walk to it, step the index one at a time until
 * the destination is reached, turn in place, idle, then pick again. The three target indices are
 * shared state read through properties, with -1 meaning unset.
 */
using UnityEngine;
using System.Collections.Generic;

public class AI_PatrolPoints : AIBase {
    [HeaderAttribute("Public Members")]
    public PatrolPath sourcePath;

    public float walkAnimationSpeed = 1.0f;
    public float walkSpeed = 0.8f;
    public float turnSpeed = 4.0f;
    public float standingTurnSpeed1 = 8.0f;

    public bool didFirstSelection = false;
    public bool isRunning = false;
    
    public float actionStartTime = 0.0f;

    [HeaderAttribute("Debug (Readonly)")]
    public int _lastTargetIndex = -1;
    public int _finalTargetIndex = -1;
    public int _immediateTargetIndex = -1;

    /// <summary>
    /// Rerolled to a value from 1.0 to 1.1 on each turn and walk; walking scales both animation
    /// speed and cross-fade time by it.
    /// </summary>
    public float walkSpeedRandomiser = 0.0f;

    public bool cachedStartInIdleAnimation = false;

    public bool inTransition = false;
    public bool lastInTransition = false;

    /// <summary>
    /// ManualStart fills this from sourcePath when it is empty, in the same order.
    /// WhichPointIsNearestUs relies on that order because it returns indices into sourcePath.
    /// </summary>
    public List<Transform> patrolPoints = new List<Transform>();

    public PatrolAction currentAction;
    public enum PatrolAction {
        nothing,

        turnBeforeWalking,
        walking,

        turnBeforeWaiting,
        waiting,
    };

    public AI_PatrolPoints() {
    }

    public Transform lastTarget {
        get {
            if (lastTargetIndex == -1) {
                return null;
            }
            return patrolPoints[lastTargetIndex];
        }
    }

    public Transform finalTarget {
        get {
            if (finalTargetIndex == -1) {
                return null;
            }
            return patrolPoints[finalTargetIndex];
        }
    }

    public Transform immediateTarget {
        get {
            if (immediateTargetIndex == -1) {
                return null;
            }
            return patrolPoints[immediateTargetIndex];
        }
    }

    public int lastTargetIndex {
        get {
            return _lastTargetIndex;
        }
        set {
            _lastTargetIndex = value;
        }
    }

    public int finalTargetIndex {
        get {
            return _finalTargetIndex;
        }
        set {
            _finalTargetIndex = value;
        }
    }

    public int immediateTargetIndex {
        get {
            return _immediateTargetIndex;
        }
        set {
            _immediateTargetIndex = value;
        }
    }

    /// <summary>
    /// Runs the normal start, which already enters turnBeforeWalking, then overrides it with
    /// waiting so an idle plays first. The actionStartTime set by that start is kept, so a new
    /// point is picked about 4.5 seconds later.
    /// </summary>
    public void ManualStart(string inCachedLastReason, bool inStartInIdleAnimation) {
        cachedStartInIdleAnimation = inStartInIdleAnimation;
        ManualStart(inCachedLastReason);
        GotoAction(PatrolAction.waiting);
    }

    public override void ManualStart(string inCachedLastReason) {
        base.ManualStart(inCachedLastReason);

        // Copies only when the list is empty, so calling ManualStart again does not duplicate
        // points.
        if (patrolPoints.Count == 0) {
            foreach (Transform aPoint in sourcePath.patrolPoints) {
                patrolPoints.Add(aPoint);
            }
        }

        int aNearestPointIndex = WhichPointIsNearestUs();

        // The nearest point becomes both last and final target because PickRandomPoint moves final
        // into last before choosing a new destination.
        lastTargetIndex = aNearestPointIndex;
        finalTargetIndex = aNearestPointIndex;

        this.enabled = true;
        PickRandomPoint();
    }

    /// <summary>
    /// Returns the index in sourcePath of the point closest to this transform, or -1 for an empty
    /// path. The null check always takes the first point; after that the stored distance is never
    /// -1, so only strictly closer points replace it and ties keep the earlier index.
    /// </summary>
    public int WhichPointIsNearestUs() {
        Transform aNearestPoint = null;
        float aNearestPointDistance = -1.0f;
        int aNearestPointIndex = -1;

        // find out which point we are closest to
        for (int i = 0; i < sourcePath.patrolPoints.Count; i++) {
            Transform aPoint = sourcePath.patrolPoints[i];
            float aPointDistance = Vector3.Distance(transform.position, aPoint.position);
            if (aNearestPoint == null || (aNearestPointDistance != -1 && aPointDistance < aNearestPointDistance)) {
                aNearestPointDistance = aPointDistance;
                aNearestPoint = aPoint;
                aNearestPointIndex = i;
            }
        }
        return aNearestPointIndex;
    }

    public void PickRandomPoint() {
        List<int> aRandomPointOptions = new List<int>();

        // The point just reached becomes the start of the new leg and is excluded from the
        // choices. The path needs at least two points: with one, the option list is empty and
        // indexing it throws.
        lastTargetIndex = finalTargetIndex;
        for (int i = 0; i < patrolPoints.Count; i++) {
            if (i != lastTargetIndex) {
                aRandomPointOptions.Add(i);
            }
        }
        finalTargetIndex = aRandomPointOptions[Random.Range(0, aRandomPointOptions.Count)];

        // The immediate target is one index toward the destination, so the walk passes every point
        // in between in list order. Example: going from 1 to 4, the character heads for 2, then 3,
        // then 4.
        if (finalTargetIndex < lastTargetIndex) {
            immediateTargetIndex = lastTargetIndex - 1;
        }
        else if (finalTargetIndex > lastTargetIndex) {
            immediateTargetIndex = lastTargetIndex + 1;
        }
        else {
            immediateTargetIndex = lastTargetIndex;
        }

        isRunning = true;
        GotoAction(PatrolAction.turnBeforeWalking);
    }

    /// <summary>
    /// Prepares a turn in place. It resets both layer playback speeds to 1, rerolls
    /// walkSpeedRandomiser, and cross-fades layer 0 to the turn clip for the side lookPos is on,
    /// with positive local x meaning right.
    /// </summary>
    public void PreTurn() {
        myAnimator.SetFloat("PlaybackSpeed_Layer0", 1.0f);
        myAnimator.SetFloat("PlaybackSpeed_Layer1", 1.0f);

        walkSpeedRandomiser = 1.0f + (Random.value * 0.1f);

        if (myAnimator.transform.InverseTransformPoint(lookPos).x > 0.0f) {
            myAnimator.CrossFadeInFixedTime("turn_right", TURN_TRANSITION_TIME, 0);
        }
        else {
            myAnimator.CrossFadeInFixedTime("turn_left", TURN_TRANSITION_TIME, 0);
        }
    }

    /// <summary>
    /// Switches state and starts the matching animations. The two turning states record
    /// actionStartTime; if already within 30 degrees they recurse straight into their follow-up
    /// state, and otherwise they start a turn clip and Update finishes the rotation.
    /// </summary>
    public void GotoAction(PatrolAction inAction) {

        if (inAction == PatrolAction.turnBeforeWalking) {
            currentAction = inAction;
            actionStartTime = Time.time;
            if (facingTarget) {
                GotoAction(PatrolAction.walking);
            }
            else {
                PreTurn();
            }
        }

        if (inAction == PatrolAction.walking) {
            currentAction = inAction;

            // Random.value is 0 to 1, so playback runs at 0.5 to 0.55 and the cross-fade lasts
            // that many seconds.
            walkSpeedRandomiser = 1.0f + (Random.value * 0.1f);

            myAnimator.SetFloat("PlaybackSpeed_Layer0", 0.5f * walkSpeedRandomiser);
            myAnimator.SetFloat("PlaybackSpeed_Layer1", 0.5f * walkSpeedRandomiser);

            string aTargetName = randomWalk();
            myAnimator.CrossFadeInFixedTime(aTargetName, 0.5f * walkSpeedRandomiser, 1);
            myAnimator.CrossFadeInFixedTime(aTargetName, 0.5f * walkSpeedRandomiser, 0);
        }

        if (inAction == PatrolAction.turnBeforeWaiting) {
            currentAction = inAction;
            actionStartTime = Time.time;
            if (facingTarget) {
                GotoAction(PatrolAction.waiting);
            }
            else {
                PreTurn();
            }
        }

        // Entering waiting does not reset actionStartTime, so the 4.5-second wait in Update counts
        // from when turnBeforeWaiting began, turning time included.
        if (inAction == PatrolAction.waiting) {
            currentAction = inAction;

            string aAnimationName = randomIdle();

            myAnimator.CrossFadeInFixedTime(aAnimationName, 0.25f, 1);
            myAnimator.CrossFadeInFixedTime(aAnimationName, 0.25f, 0);
        }
    }

    public override void ManualStop() {
        base.ManualStop();
    }

    /// <summary>
    /// Full vector from the character to the immediate target, height included. Walking therefore
    /// follows height differences, and the arrival check uses 3D distance.
    /// </summary>
    public Vector3 targetDelta {
        get {
            return targetPos - myAnimator.transform.position;
        }
    }

    public Vector3 targetDeltaNormal {
        get {
            return this.targetDelta.normalized;
        }
    }

    /// <summary>
    /// targetPos and lookPos both read the immediate target, so both need immediateTargetIndex to
    /// be set; at -1 the Transform property is null.
    /// </summary>
    public Vector3 targetPos {
        get {
            return immediateTarget.transform.position;
        }
    }

    public Vector3 lookPos {
        get {
            return immediateTarget.transform.position;
        }
    }

    /// <summary>
    /// Reads the yaw the character would have when facing lookPos by briefly applying LookAt and
    /// then restoring the cached rotation, so the transform is left unchanged. The result lies in 0
    /// to 360.
    /// </summary>
    public float targetAngle {
        get {
            Vector3 aTargetDeltaLookPos = lookPos;
            Quaternion aCachedRotation = myAnimator.transform.rotation;
            myAnimator.transform.LookAt(lookPos);
            float aLookAngle = myAnimator.transform.localEulerAngles.y;
            myAnimator.transform.rotation = aCachedRotation;
            return aLookAngle;
        }
    }

    /// <summary>
    /// Mathf.DeltaAngle gives the signed shortest difference: a local yaw of 350 and a target of 10
    /// give 20, not -340.
    /// </summary>
    public float angleToImmediateTarget {
        get {
            float aTargetAngle = this.targetAngle;    
            float aLocalAngle = myAnimator.transform.localEulerAngles.y;
            return Mathf.DeltaAngle(aLocalAngle, aTargetAngle);
        }
    }

    /// <summary>
    /// Facing means within 30 degrees either way; both turning states use this test to move on.
    /// </summary>
    public bool facingTarget {
        get {
            return Mathf.Abs(this.angleToImmediateTarget) < 30.0f;
        }
    }

    /// <summary>
    /// Eases yaw toward lookPos by a fraction deltaTime*inspeed of the remaining rotation, with
    /// pitch and roll zeroed. LookAt sets the rotation only so the goal can be read.
    /// </summary>
    public void lerpToTarget(float inspeed) {
        Quaternion aStartRotation = myAnimator.transform.rotation;
        myAnimator.transform.LookAt(lookPos);
        myAnimator.transform.localEulerAngles = new Vector3(0, myAnimator.transform.localEulerAngles.y, 0);
        Quaternion aTargetRotation = myAnimator.transform.rotation;
        Quaternion aNewRotation = Quaternion.Lerp(aStartRotation, aTargetRotation, Time.deltaTime * inspeed);

        myAnimator.transform.rotation = aNewRotation;
    }

    void Update() {
        if (!bipedScript.shouldTick) {
            return;
        }
        inTransition = myAnimator.IsInTransition(0);
        if (inTransition && !lastInTransition) {
        }

        lastInTransition = inTransition;

        if (isRunning) {
            bipedScript.sel_laserForward();

            // get a target, turn towards it, walk towards it, after a certain time, pick a new spot
            if (currentAction == PatrolAction.turnBeforeWalking || currentAction == PatrolAction.walking) {
                // In turnBeforeWalking the character rotates but stays in place; position changes
                // only while walking.
                lerpToTarget(turnSpeed);

                if (facingTarget && currentAction == PatrolAction.turnBeforeWalking) {
                    GotoAction(PatrolAction.walking);
                }
                if (currentAction == PatrolAction.walking) {
                    // move towards target
                    myAnimator.transform.position += this.targetDeltaNormal * Time.deltaTime * walkSpeed;
                }

                // Within 0.5 units of the immediate point, one of two things happens. If that
                // point is the destination, the character turns and waits; otherwise the index
                // steps once more toward the destination.
                if (this.targetDelta.magnitude < 0.5f) {
                    if (finalTarget == immediateTarget) {
                        GotoAction(PatrolAction.turnBeforeWaiting);
                    }
                    else {
                        if (finalTargetIndex < immediateTargetIndex) {
                            immediateTargetIndex -= 1;
                        }
                        else {
                            immediateTargetIndex += 1;
                        }
                    }
                }
            }
            if (currentAction == PatrolAction.turnBeforeWaiting || currentAction == PatrolAction.waiting) {
                // Standing turns use the faster standingTurnSpeed1 and keep correcting toward the
                // reached point while idling.
                lerpToTarget(standingTurnSpeed1);

                if (facingTarget && currentAction == PatrolAction.turnBeforeWaiting) {
                    GotoAction(PatrolAction.waiting);
                }
                if (currentAction == PatrolAction.waiting) {
                    // After 4.5 seconds a new leg starts from the current point.
                    if (Time.time > actionStartTime + 4.5f) {
                        PickRandomPoint();
                    }
                }
            }
        }
    }
}
