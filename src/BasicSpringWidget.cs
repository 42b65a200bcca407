/*
 * Pops a widget in and out through the states down, poppingUp, up, poppingDown and back to down.
 * ManualStart activates the object and runs a coroutine; on the first run it waits a frame so
 * insidePos can be captured from the laid-out position, then starts popping up. ManualStop either
 * pops down or jumps straight to down, which deactivates the object. While popping, Update
 * advances statePosition in unscaled time, moving along animCurve2 between the inside and outside
 * positions and fading alpha, until OnTweenComplete settles the end state. A duration of 0
 * completes every transition at once.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class BasicSpringWidget : MonoBehaviour
{
    [Header("Debug (ReadOnly)")]
    public PopState _myState;
    public bool hasPoppedOnce;
    public float statePosition;

    public PopState myState { get { return _myState; } set { _myState = value; } }

    [Header("Public Members")]

    public AnimationCurve animCurve2 = new AnimationCurve(new[] { new Keyframe(0, 0, 0, 1), new Keyframe(1, 1, 1, 0) });
    public float duration = 1;
    public bool instant { get { return duration == 0.0f; } }

    [Space(8)]
    public Vector3 insidePos;
    [Tooltip("The 'inside' pos will be set to wherever NGUI sets us after 1 frame")]
    public bool useInitialPosForInsidePos;

    [Space(8)]
    public Vector3 outsidePos;
    [Tooltip("Set if you want the outsidePos to be relative to the insidePos")]
    public bool relativeOutsidePos;

    public bool changeAnchorTypeOnComplete;

    [Header("Optional)")]
    public UIWidget mainWidget;

    public bool firstRun = true;


    public virtual void ManualStart(Weapon inWeapon)
    {
        if (mainWidget == null)
        {
            mainWidget = GetComponent<UIWidget>();
        }

        if (mainWidget != null)
        {
            // Anchors are applied only on enable, so NGUI does not overwrite the tweened position
            // every frame. changeAnchorTypeOnComplete restores per-frame updates once a tween
            // finishes.
            mainWidget.updateAnchors = UIRect.AnchorUpdate.OnEnable;
        }



        if (firstRun)
        {
            // Starts invisible so the widget does not show during the frame spent capturing its
            // layout position.
            SetAlpha(0.0f);
        }

        this.gameObject.SetActive(true);

        StartCoroutine(Co_ManualStart(inWeapon));
    }

    public IEnumerator Co_ManualStart(Weapon inWeapon)
    {
        if (firstRun)
        {
            firstRun = false;
            yield return new WaitForEndOfFrame();
            if (useInitialPosForInsidePos)
            {
                insidePos = this.transform.localPosition;
            }
        }

        // When the widget is already up, it snaps straight to the up pose. Otherwise it starts
        // from the outside position and pops up unless it is already doing so.
        if (myState == PopState.up)
        {
            SetState(PopState.poppingUp);
            OnTweenComplete();
        }
        else
        {
            SetToPosition(1);
            if (myState != PopState.poppingUp && myState != PopState.up)
            {
                SetState(PopState.poppingUp);

            }
        }
        Started();
    }

    public virtual void Started()
    {

    }


    public void ManualStop(bool instant = false)
    {
        // Cancels a pending Co_ManualStart. Popping down is not restarted if it is already under
        // way.
        StopAllCoroutines();
        if (instant)
        {
            SetState(PopState.down);
        }
        else
        {
            if (myState != PopState.poppingDown)
            {
                SetState(PopState.poppingDown);
            }
        }
    }

    public void OnDisable()
    {
        StopAllCoroutines();
        // Assigned directly rather than through SetState, which would call SetActive(false) on an
        // object that is already disabling. The widget only snaps inside once it has popped,
        // meaning insidePos has been settled.
        myState = PopState.down;
        if (hasPoppedOnce)
        {
            SetToPosition(0);
        }
    }

    public virtual void SetState(PopState inState)
    {
        myState = inState;
        switch (inState)
        {
            case PopState.down:
                this.gameObject.SetActive(false);

                break;
            case PopState.poppingUp:
                // Resets the timer for the new tween; with duration 0 the tween completes
                // immediately.
                statePosition = 0;
                if (instant)
                {
                    OnTweenComplete();
                }

                break;
            case PopState.up:
                break;
            case PopState.poppingDown:
                statePosition = 0;
                if (instant)
                {
                    OnTweenComplete();
                }
                break;

        }
    }

    public void OnTweenComplete()
    {
        // Forcing statePosition to duration makes statePercent equal 1, so SetToCurrentValues
        // snaps to the end pose of the current direction.
        statePosition = duration;

        SetToCurrentValues();

        if (mainWidget != null && changeAnchorTypeOnComplete)
        {
            mainWidget.updateAnchors = UIRect.AnchorUpdate.OnUpdate;
        }


        if (myState == PopState.poppingDown)
        {
            SetState(PopState.down);
        }
        if (myState == PopState.poppingUp)
        {
            SetState(PopState.up);
            hasPoppedOnce = true;
        }

    }



    public virtual Vector3 GetInsidePos()
    {
        return insidePos;
    }

    /// <summary>
    /// With relativeOutsidePos set, outsidePos is an offset: an inside position of (0,-200,0) and
    /// an outside of (0,-500,0) give (0,-700,0).
    /// </summary>
    public Vector3 defactoOutsidePos
    {
        get
        {
            return relativeOutsidePos ? GetInsidePos() + outsidePos : outsidePos;
        }
    }

    public float statePercent
    {
        get
        {
            // When duration is 0 this returns 1 instead of dividing by zero.
            return (instant ? 1.0f : (Mathf.Clamp01(statePosition / duration)));
        }
    }

    public float defactoStatePercent
    {
        get
        {
            // Inverted while going up, so 0 always means inside. For example, with duration 1 and
            // poppingUp at statePosition 0.25, the position uses curve(0.75) and the alpha is
            // 0.25.
            return ((myState == PopState.poppingUp || myState == PopState.up) ? 1.0f - statePercent : statePercent);
        }
    }

    public void SetToCurrentValues()
    {
        SetToPosition(defactoStatePercent);
        SetAlpha(1 - defactoStatePercent);
    }

    public void SetToPosition(float inPosition)
    {
        Vector3 diff = defactoOutsidePos - GetInsidePos();
        transform.localPosition = GetInsidePos() + diff * animCurve2.Evaluate(inPosition);
    }

    public void SetAlpha(float inAlpha)
    {
        if (mainWidget != null)
        {
            mainWidget.alpha = inAlpha;
        }
    }

    public void Update()
    {
        if (myState == PopState.poppingUp || myState == PopState.poppingDown)
        {
            // Unscaled time keeps the tween running while timeScale is 0. Clamp01 returns exactly
            // 1 once statePosition reaches duration, which is what makes the equality check below
            // work.
            statePosition += Time.unscaledDeltaTime;

            SetToCurrentValues();

            if (statePercent == 1.0f)
            {
                OnTweenComplete();
            }

        }
    }

    [ContextMenu("Debug Tween Out")]
    public void debug_TweenOut()
    {
        ManualStop();
    }

    [ContextMenu("Debug Tween In")]
    public void debug_TweenIn()
    {
        ManualStart(null);
    }

    [ContextMenu("Inside From Current")]
    public void InsideFromCurrent()
    {
        insidePos = transform.localPosition;
    }


    [ContextMenu("Outside From Current")]
    public void OutsideFromCurrent()
    {
        outsidePos = transform.localPosition;
    }

    /// <summary>
    /// Uses the raw outsidePos and ignores relativeOutsidePos.
    /// </summary>
    [ContextMenu("Goto Outside Pos")]
    public void GotoOutsidePos()
    {
        transform.localPosition = outsidePos;
    }

    [ContextMenu("Goto Inside Pos")]
    public void GotoInsidePos()
    {
        transform.localPosition = insidePos;
    }

    public enum PopState
    {
        down,
        poppingUp,
        up,
        poppingDown
    }
}
