/*
 * Moves a biped to targetPosition with a NavMeshAgent and plays matching animations. ManualStart
 * resets turn tracking, re-enables the component and the agent, snaps onto the navmesh if needed,
 * and starts PlotCourseToTarget. That coroutine waits up to pathTimeout seconds for a complete
 * path before it enters the walking state. While walking, Update measures the turn rate each
 * frame, switches between turn and locomotion clips through GotoAction, and tells the BipedBase
 * once it is near the destination. SetRunMode and SetTargetPosition return this so they can be
 * chained before ManualStart.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.AI;

public class AI_WalkToPoint : AIBase
    {
    public WalkAction currentWalkAction;
    /// <summary>
    /// GotoAction changes animations only for walking; the other values just record the state.
    /// </summary>
    public enum WalkAction{defaultMode, waitingForNavMesh, walking, pathFinished}

    [Header("Debug (Readonly)")]
    public bool errorPause = false;

    public RunMode currentRunMode;
    public Vector3 lastForwardVector;
    public Vector3 lastPosition;
    /// <summary>
    /// Signed turn rate in degrees per second that Update computes, positive for right turns.
    /// </summary>
    public float angVel = 0;
    /// <summary>
    /// The previous frame's angVel. A turn animation starts only after two frames in a row above
    /// the threshold.
    /// </summary>
    public float lastAngVel = 0;
    public bool doingTurnAnimation = false;
    public bool debugNearDestination;

    [Header("Public Members")]
    public float pathTimeout = 2f;
    public Vector3 targetPosition = Vector3.zero;

    public float debugDistanceToDestination = 666;
    /// <summary>
    /// Fixed buffer for GetCornersNonAlloc, which copies at most as many corners as the array
    /// holds.
    /// </summary>
    public Vector3[] cachedCorners = new Vector3[500];
    int cachedCornerCount = 0;

    public bool isRunning
        {
        get
            {
            return currentRunMode == RunMode.run || currentRunMode == RunMode.limp;
            }
        }

    public bool isLimping
        {
        get
            {
            return currentRunMode == RunMode.limp;
            }
        }

    public float defaultNavmeshSpeed
        {
        get
            {
            // Run and limp share 3.5; walk uses 1.5.
            return (isRunning) ? 3.5f : 1.5f;
            }
        }

    /// <summary>
    /// Sets the agent speed straight away, so myNavMesh must be available when this is called.
    /// </summary>
    public AI_WalkToPoint SetRunMode(RunMode inMode)
        {
        currentRunMode = inMode;
        myNavMesh.speed = defaultNavmeshSpeed;
        return this;
        }

    public AI_WalkToPoint SetTargetPosition(Vector3 inPosition)
        {
        targetPosition = inPosition;
        return this;
        }

    public override void ManualStart(string inReason)
        {
        base.ManualStart(inReason);

        // Seeding the last heading with the current one makes the first walking frame measure zero
        // turn rather than a spike.
        lastForwardVector = transform.forward;
        lastPosition = transform.position;

        angVel = 0;
        lastAngVel = 0;
        doingTurnAnimation = false;

        // **                               
        // VERY IMPORTANT
        // This is ugly, and i hate it, but there doesn't
        // appear to be a clean way of doing this (it comes
        // from the AI_GotoWeapon / AI_GoToPickup scripts being
        // absolutely shit
        // **                                  
        enabled = true;
        // ManualStop disables the agent, so it is re-enabled here before the snap and the path
        // request below.
        myNavMesh.enabled = true;

        // Runs before the course is plotted, because SetDestination needs an agent that is placed
        // on the navmesh.
        MoveToNearestPointOnNavMesh();

        StartCoroutine(PlotCourseToTarget());
        }

    public void MoveToNearestPointOnNavMesh()
        {

        if (!myNavMesh.isOnNavMesh)
            {
            NavMeshHit nearestPoint;
            // Warps to the closest edge point found. If none is found the agent stays where it is
            // and only an error is logged.
            if (myNavMesh.FindClosestEdge(out nearestPoint))
                myNavMesh.Warp(nearestPoint.position);
            else
                Debug.LogError("Agent " + gameObject + " couldn't find a spot on the navmesh");
            }
        }

    public override void ManualStop()
        {
        // Disabling the agent stops its movement; ManualStart enables it again.
        myNavMesh.enabled = false;
        }


    /// <summary>
    /// Reached on path timeout. It reports completion with the reason "unset", whereas Update
    /// passes cachedLastReason.
    /// </summary>
    public void PathFinished(bool withErrors = false)
        {
        if (withErrors)
            Debug.LogError("Biped " + gameObject + " couldn't find a path after " + pathTimeout + " seconds.");

        Debug.Log("Path finished " + gameObject);
        // In the pathFinished state, Update skips turn tracking and the arrival check.
        GotoAction(WalkAction.pathFinished);

        bipedScript.OnAction_PathComplete("unset");
        }


    // tell our nav mesh agent where to go
    public IEnumerator PlotCourseToTarget()
        {
        GotoAction(WalkAction.waitingForNavMesh);
        // Unscaled time keeps the timeout in real seconds even when Time.timeScale is slowed or
        // zero.
        var courseStartTime = Time.unscaledTime;
        myNavMesh.SetDestination(targetPosition);
        // Only PathComplete ends the wait; a partial or invalid path keeps polling until the
        // timeout.
        while (myNavMesh.pathStatus != NavMeshPathStatus.PathComplete)
            {
            if (Time.unscaledTime > courseStartTime + pathTimeout)
                {
                // Wait at most pathTimeout secs
                PathFinished(withErrors: true);
                yield break;
                }

            yield return new WaitForEndOfFrame();
            }
        // Starts the locomotion animation. Update's per-frame turn and arrival logic only runs
        // from this state.
        GotoAction(WalkAction.walking);
        yield break;
        }


    public void GotoAction(WalkAction inAction)
        {
        if (errorPause)
            {
            Debug.LogError("Action called while paused... ");
            return;
            }

        currentWalkAction = inAction;

        switch (inAction)
            {
            case WalkAction.walking:
                // A turn clip plays on layer 0 only, and the agent drops to a tenth of its speed
                // (3.5 to 0.35 when running) while the body rotates.
                if (doingTurnAnimation)
                    {
                    if (angVel > 0)
                        {
                        myAnimator.CrossFadeInFixedTime("turn_right", TURN_TRANSITION_TIME, 0);
                        }
                    else
                        {
                        myAnimator.CrossFadeInFixedTime("turn_left", TURN_TRANSITION_TIME, 0);
                        }


                    myNavMesh.speed = defaultNavmeshSpeed * 0.1f;
                    }
                else
                    {
                    // Both branches give 1, so playback speed and the crossfade times below do not
                    // change with run mode.
                    var AnimationPlaybackSpeed = isRunning ? 1f : 1f;
                    myAnimator.SetFloat("PlaybackSpeed_Layer0", AnimationPlaybackSpeed);
                    myAnimator.SetFloat("PlaybackSpeed_Layer1", AnimationPlaybackSpeed);

                    string animationToPlay = RandomAnimationForRunMode(currentRunMode);

                    // If already within stopping distance, blend both layers to the next idle
                    // instead of a locomotion clip.
                    if (!nearDestination)
                        {
                        myAnimator.CrossFadeInFixedTime(animationToPlay, 0.5f * AnimationPlaybackSpeed, 1);
                        myAnimator.CrossFadeInFixedTime(animationToPlay, 0.5f * AnimationPlaybackSpeed, 0);

                        }
                    else
                        {
                        Debug.Log("Already near distanation, going to idle?");
                        var animationName = randomIdle();
                        bipedScript.myAnimator.CrossFadeInFixedTime(animationName, AIBase.IDLE_TRANSITION_TIME, 1);
                        bipedScript.myAnimator.CrossFadeInFixedTime(animationName, AIBase.IDLE_TRANSITION_TIME, 0);
                        }

                    // Restores full speed after a turn clip slowed the agent.
                    myNavMesh.speed = defaultNavmeshSpeed;
                    }

                break;
            }
        }



    // Draw a handy gizmo preview of our buffer zone etc
    public void DrawDebug()
        {
        // Draws with Gizmos, so it only has an effect during gizmo rendering. It returns early in
        // edit mode or when there is no agent.
        if (!Application.isPlaying || myNavMesh == null)
            {
            return;
            }

        var path = myNavMesh.path;
        var even = false;
        // Each consecutive corner pair is one segment, alternating red and white, turned black for
        // partial paths and grey for invalid ones.
        for (var i = 0; i < path.corners.Length - 1; i++)
            {
            Gizmos.color = even ? Color.red : Color.white;
            if (path.status == NavMeshPathStatus.PathPartial)
                {
                Gizmos.color = Color.black;
                }
            if (path.status == NavMeshPathStatus.PathInvalid)
                {
                Gizmos.color = Color.grey;
                }
            Gizmos.DrawLine(path.corners[i], path.corners[i + 1]);
            even = !even;
            }


        // Start at chest height
        var pos1 = transform.position + (Vector3.up * 1.6f);

        // Draw line to target
        var pos2 = targetPosition;
        // Green unless the path is invalid; the white twin line gives a two-tone line.
        DoubleLine(pos1, pos2, path.status == NavMeshPathStatus.PathInvalid ? Color.red : Color.green, Color.white);
        DoubleLine(pos2, pos2 + (Vector3.up * 3.5f), path.status == NavMeshPathStatus.PathInvalid ? Color.red : Color.green, Color.white);

        // Line to the nav mesh agents target (this is not always the same thing)
        pos2 = myNavMesh.destination;
        // The agent's destination can differ from targetPosition when the target lies off the
        // navmesh.
        DoubleLine(pos1, pos2, path.status == NavMeshPathStatus.PathInvalid ? Color.red : Color.green, Color.grey);
        DoubleLine(pos2 + (transform.forward * 1f), pos2 + (Vector3.up * 3.5f), path.status == NavMeshPathStatus.PathInvalid ? Color.red : Color.green, Color.grey);
        }

    void DoubleLine(Vector3 pos1, Vector3 pos2, Color color1, Color color2)
        {
        Gizmos.color = color1;
        Gizmos.DrawLine(pos1, pos2);
        Gizmos.color = color2;
        // The second line is lifted 0.01 so both colours stay visible.
        Gizmos.DrawLine(pos1 + (Vector3.up * 0.01f), pos2 + (Vector3.up * 0.01f));
        }

    /// <summary>
    /// Only logs problems and always returns true.
    /// </summary>
    public bool checkPathIsPossible()
        {
        if (myNavMesh.pathStatus == NavMeshPathStatus.PathInvalid)
            {
            Debug.LogError("WalkToPoint " + this + " Has generated an invalid path!");
            }


        var maxError = 5;
        // Compares squared distances to avoid a square root. An offset of (3, 4) gives 25, which
        // is not greater than 25, so it passes; anything over 5 units logs an error.
        var isBroken = (myNavMesh.destination - targetPosition).sqrMagnitude > (maxError * maxError);
        if (isBroken)
            {
            // Busted nav mesh?
            Debug.LogError("WalkToPoint " + this + " Can't quite reach the specified target");
            }
        return true;
        }

    public bool nearDestination
        {
        get
            {
            if (errorPause || !checkPathIsPossible())
                {
                return false;
                }

            // Each read also writes both debug fields and may log through checkPathIsPossible.
            debugDistanceToDestination = Vector3.Distance(transform.position, myNavMesh.destination);
            // The 0.1 margin counts arrival just outside stoppingDistance: with 0.5, anything
            // under 0.6 counts.
            debugNearDestination = debugDistanceToDestination < myNavMesh.stoppingDistance + 0.1f;
            return debugNearDestination;
            }
        }

    void Update()
        {
        if (errorPause)
            {
            return;
            }

        // While a path exists, the transform is set to the path's first corner, its start point.
        // updatePosition ends up true in every branch.
        if (myNavMesh.path.status == NavMeshPathStatus.PathComplete || myNavMesh.path.status == NavMeshPathStatus.PathPartial)
            {
            myNavMesh.updatePosition = false;
            cachedCornerCount = myNavMesh.path.GetCornersNonAlloc(cachedCorners);
            if (cachedCornerCount > 0)
                {
                myNavMesh.updatePosition = true;
                transform.position = cachedCorners[0];
                }
            else
                {
                myNavMesh.updatePosition = true;
                }
            }
        else
            {
            myNavMesh.updatePosition = true;
            }

        if (currentWalkAction == WalkAction.walking)
            {
            // Work out turn angle //

            // make a point 1 in front of us last frame
            var lastHeadingPos = lastPosition + lastForwardVector;

            // where is that point relative to our new heading //
            var newHeadingRelative = transform.InverseTransformPoint(lastHeadingPos);

            // use cinemachine style vel calcs rather than anything fancy
            angVel = Vector3.Angle(transform.forward, lastForwardVector) / Time.deltaTime;

            // Negative numbers for left in unity
            angVel *= Mathf.Sign(newHeadingRelative.x) * -1;

            // Hysteresis: turning starts above 110 on two frames in a row and stops below 80, so
            // the clip does not flicker around a single threshold.
            if (!doingTurnAnimation && Mathf.Abs(angVel) > 110f && Mathf.Abs(lastAngVel) > 110f)
                {
                doingTurnAnimation = true;
                // Re-entering walking picks either the turn clip or the locomotion clip for the
                // new flag.
                GotoAction(WalkAction.walking);
                }

            if (doingTurnAnimation && Mathf.Abs(angVel) < 80f)
                {
                doingTurnAnimation = false;
                GotoAction(WalkAction.walking);
                }


            lastForwardVector = transform.forward;
            lastPosition = transform.position;

            lastAngVel = angVel;
            // End work out turn angle //

            if (nearDestination)
                {
                // Leaving the walking state stops this block from running again, so the biped is
                // told once per trip.
                GotoAction(WalkAction.pathFinished);
                bipedScript.OnAction_PathComplete(cachedLastReason);
                }

            }
        }

    }
