/*
 * Drives a soldier Animator to face a fixed world point and then aim at it. ManualStart enables
 * the component and enters the turning state. Update then eases the soldier's yaw toward the point
 * until it is within about 32 degrees, switches to the aiming clip, and each ticked frame feeds
 * signed horizontal and vertical aim angles to the Animator. If the point falls more than about 63
 * degrees off the soldier's forward, it goes back to turning. Four seconds after ManualStart it
 * reports completion to bipedScript.
 */
using UnityEngine;

public class AI_LookingAbout : AIBase {
    [HeaderAttribute("Public Members")]
    public static bool enableTurning = true;

    public float turnSpeed = 4.0f;
    public float xSpread = 45.0f;
    public float xAddition = 15.0f;
    public float ySpread = 45.0f;

    [HeaderAttribute("Debug (Readonly)")]
    public bool isRunning = false;
    public bool isCrouching = false;
    public bool inTransition = false;
    public bool lastInTransition = false;

    public Animator soldier;
    public float startTime;

    public Vector3 aimTarget;

    public AimAction currentAction;
    public enum AimAction {
        nothing,
        turning,
        aiming,
    }

    public AI_LookingAbout() {
    }

    /// <summary>
    /// Returns this so the call can be chained; GotoAction and Update read the point, so set it
    /// before ManualStart.
    /// </summary>
    public AI_LookingAbout SetTarget(Vector3 inTargetPoint) {
        aimTarget = inTargetPoint;
        return this;
    }

    public override void ManualStart(string inReason) {
        base.ManualStart(inReason);
        this.enabled = true;
        AimAtPlayer();
        // Start of the four-second window checked in Update. In this class it is set only here, so
        // once the window passes the completion call repeats on every ticked frame.
        startTime = Time.time;
    }

    public override void ManualStop() {
    }

    public void AimAtPlayer() {
        isRunning = true;
        GotoAction(AimAction.turning);
    }

    public void GotoAction(AimAction inAction) {

        if (inAction == AimAction.aiming) {
            currentAction = inAction;
        }

        if (inAction == AimAction.turning) {
            // InverseTransformPoint gives the point in the soldier's local space, so a positive x
            // means it lies to the soldier's right.
            if (this.soldier.transform.InverseTransformPoint(aimTarget).x > 0.0f) {
                soldier.CrossFadeInFixedTime("turn_right", TURN_TRANSITION_TIME, 0);
            }
            else {
                soldier.CrossFadeInFixedTime("turn_left", TURN_TRANSITION_TIME, 0);
            }
            currentAction = inAction;
            bipedScript.sel_DisableLaser();
        }

        // Layers 0 and 1 both fade to the same aiming clip, and isCrouching picks which one.
        if (inAction == AimAction.aiming) {
            string aAnimationName = isCrouching ? "aiming_crouching" : "aiming_standing";

            soldier.CrossFadeInFixedTime(aAnimationName, TURN_TRANSITION_TIME, 0);
            soldier.CrossFadeInFixedTime(aAnimationName, TURN_TRANSITION_TIME, 1);
        }
    }

    void Update() {
        if (!bipedScript.shouldTick) {
            return;
        }

        if (Time.time > (startTime + 4.0f)) {
            bipedScript.OnAction_PathComplete("unset");
        }

        inTransition = soldier.IsInTransition(0);
        if (inTransition && !lastInTransition) {
        }

        lastInTransition = inTransition;

        if (isRunning) {
            Vector3 aTargetDelta = aimTarget - soldier.transform.position;
            // Height is dropped so the facing test and the vertical angle below use only the
            // horizontal offset.
            aTargetDelta.y = 0.0f;
            Vector3 aTargetDeltaNormal = aTargetDelta.normalized;

            // The dot of two unit vectors is the cosine of the angle between them: above 0.85
            // means within about 32 degrees, and below 0.45 means beyond about 63 degrees.
            float aForwardDot = Vector3.Dot(aTargetDeltaNormal, soldier.transform.forward);

            if (currentAction == AimAction.turning) {
                bool shouldGoToAim = (aForwardDot > 0.85f);


                Quaternion startRotation = soldier.transform.rotation;
                // LookAt is applied only to read the goal rotation. Pitch and roll are then zeroed
                // so the soldier only yaws, and the saved start rotation is used for the blend.
                soldier.transform.LookAt(aimTarget);
                soldier.transform.localEulerAngles = new Vector3(0, soldier.transform.localEulerAngles.y, 0);
                Quaternion targetRotation = soldier.transform.rotation;

                // Lerp closes a fraction deltaTime*turnSpeed of the remaining gap each frame, so
                // the turn eases out; at 60 fps with turnSpeed 4 that is about 6.7 percent per
                // frame.
                soldier.transform.rotation = Quaternion.Lerp(startRotation, targetRotation, Time.deltaTime * turnSpeed);

                // With turning disabled, the soldier goes straight to aiming without waiting to
                // face the point.
                if(shouldGoToAim || !enableTurning) {
                    if (currentAction == AimAction.turning) {
                        GotoAction(AimAction.aiming);
                    }
                }
            }

            if (currentAction == AimAction.aiming) {

                // The laser is pointed 1.5 units above the ground-level aim point.
                bipedScript.LaserTarget(this.aimTarget + (Vector3.up * 1.5f));

                float aAttempt_x = Mathf.Atan2(
                    aimTarget.z - soldier.transform.position.z,
                    aimTarget.x - soldier.transform.position.x
                );
                // Converts radians to degrees (57.29578 is 180/π) and flips the sign; adding 90
                // turns atan2's counter-clockwise-from-x angle into a clockwise-from-z heading.
                // Example: a point straight along +z gives 90 degrees, so -90 + 90 = 0 before this
                // object's yaw is subtracted.
                aAttempt_x *= -57.29578f;
                aAttempt_x -= transform.eulerAngles.y;
                aAttempt_x += 90.0f;
                aAttempt_x = fixAngle(aAttempt_x);

                // Takes atan2 of minus the horizontal distance against the height difference. A
                // level point gives -90, plus 90 is 0; a point as high as it is far gives -45,
                // plus 90 is 45, so positive means above.
                float aAttempt_y = Mathf.Atan2(
                    -aTargetDelta.magnitude,
                    aimTarget.y - soldier.transform.position.y
                );

                aAttempt_y *= 57.29578f;
                aAttempt_y -= transform.localEulerAngles.x;
                aAttempt_y += 90.0f;
                aAttempt_y = fixAngle(aAttempt_y);

                if(isCrouching) {
                    aAttempt_y -= 16.0f;
                }


                // Shake from bipedScript.myWobbler adds 4 degrees per unit, applied after
                // wrapping.
                aAttempt_x += (bipedScript.myWobbler.shakeVal.x * 4.0f);
                aAttempt_y += (bipedScript.myWobbler.shakeVal.y * 4.0f);

                // Dividing by the spread normalises the angle; for example, 22.5 degrees with
                // xSpread 45 gives 0.5.
                soldier.SetFloat("aim_x", aAttempt_x / xSpread);
                soldier.SetFloat("aim_y", aAttempt_y / ySpread);

                bool shouldTurnAround = aForwardDot < 0.45f;
                if(shouldTurnAround && enableTurning && currentAction == AimAction.aiming) {
                    GotoAction(AimAction.turning);
                }
            }
        }
    }

    /// <summary>
    /// Wraps an angle into -180 to 180. Example: 370 becomes 10; -30 becomes 330 and then -30; 200
    /// becomes -160. Exactly 360 passes the first loop unchanged and then becomes 0.
    /// </summary>
    public float fixAngle(float inAngle) {
        float aAngle = inAngle;
        while (aAngle > 360) {
            aAngle -= 360;
        }
        while (aAngle < 0) {
            aAngle += 360;
        }

        if (aAngle > 180) {
            aAngle -= 360.0f;
        }
        return aAngle;
    }
}
