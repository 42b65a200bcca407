/*
 * Base behaviour for biped AI states. It reads the animator and NavMesh agent through the owning
 * BipedBase, looks up its own transform once and reuses it, and builds animation state names. Idle
 * names come from a counter and a flag that are static, so one cycle is shared by every AI
 * instance. Subclasses override ManualStart, ManualStop and the run, walk and limp pickers.
 */
using UnityEngine;
using UnityEngine.AI;

public class AIBase : MonoBehaviour
    {
    /// <summary>
    /// Shared by all AI instances; randomIdle steps it through 1 to 5 and then wraps back to 1.
    /// </summary>
    public static int idleMod = 1;
    /// <summary>
    /// Shared by all instances; chooses between the two idle name sets. Nothing shown here changes
    /// it.
    /// </summary>
    public static bool flipFlop = true;

    public const float TURN_PLAYBACK_SPEED = 1f;

    public const float TURN_TRANSITION_TIME = 0.2f;
    public const float WALK_TRANSITION_TIME = 0.5f;
    public const float IDLE_TRANSITION_TIME = 2.5f;
    public const float AIM_TRANSITION_TIME = 0.5f;

    /// <summary>
    /// Reason passed to the most recent ManualStart, so a subclass can hand it back to the biped
    /// when it finishes.
    /// </summary>
    public string cachedLastReason;
    public BipedBase bipedScript;

    public Transform _cachedTransform;

    public string lastIdleAnimation = string.Empty;

    public virtual void ManualStart(string inReason)
        {
        cachedLastReason = inReason;
        }

    public virtual void ManualStop()
        {
        }

    /// <summary>
    /// Needs bipedScript to be assigned, or reading this throws a NullReferenceException.
    /// </summary>
    public Animator myAnimator
        {
        get
            {
            return bipedScript.myAnimator;
            }
        }

    public NavMeshAgent myNavMesh
        {
        get
            {
            return bipedScript.navAgent;
            }
        }

    public Transform cachedTransform
        {
        get
            {
            if (_cachedTransform == null)
                {
                _cachedTransform = transform;
                }
            return _cachedTransform;
            }
        }
    /// <summary>
    /// Not random. With idleMod at 5 and flipFlop true it returns "idle_05", then idleMod reaches 6
    /// and wraps, so the next call returns "idle_01".
    /// </summary>
    public string randomIdle()
        {

        var idlePrefix = flipFlop ? "idle_0" : "idle_b_0";
        string animationName =
            idlePrefix
            + idleMod;

        idleMod += 1;
        if (idleMod >= 6)
            {
            idleMod = 1;
            }


        lastIdleAnimation = animationName;

        return animationName;
        }

    public virtual string randomRun()
        {
        return "run_02";
        }
    public virtual string randomWalk()
        {
        // The int overload of Range excludes its upper bound, so this only yields "walk_01" or
        // "walk_02".
        return "walk_0" + UnityEngine.Random.Range(1, 3);
        }
    public virtual string randomLimp()
        {
        return "run_03_limp";
        }

    public virtual string RandomAnimationForRunMode(RunMode inMode)
        {
        if (inMode == RunMode.walk)
            {
            return randomWalk();
            }
        else if (inMode == RunMode.run)
            {
            return randomRun();
            }
        else if (inMode == RunMode.limp)
            {
            return randomLimp();
            }

        // Fallback for any RunMode other than walk, run or limp.
        return "disco";
        }
    }
