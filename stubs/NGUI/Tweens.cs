// Stand-in for the NGUI UI library's tweens: components that move a value from `from` to `to` over
// `duration` seconds in Update (linear), then disable themselves and run onFinished.
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Base tween. The factor runs 0 to 1 forward (or 1 to 0 in reverse) over duration seconds, after
/// delay seconds, and each frame OnUpdate applies it.
/// </summary>
public abstract class UITweener : MonoBehaviour
{
    /// <summary>
    /// Once: stop and finish at the end. Loop: start over. PingPong: turn round at each end.
    /// </summary>
    public enum Style
    {
        Once,
        Loop,
        PingPong,
    }

    /// <summary>
    /// The tween whose onFinished is running.
    /// </summary>
    public static UITweener current;

    /// <summary>
    /// What happens at the end.
    /// </summary>
    public Style style = Style.Once;

    /// <summary>
    /// Run on Time.unscaledDeltaTime, so the tween plays while the game is paused.
    /// </summary>
    public bool ignoreTimeScale = true;

    /// <summary>
    /// Seconds to wait after starting before the factor moves.
    /// </summary>
    public float delay = 0f;

    /// <summary>
    /// Seconds from one end to the other; 0 jumps to the end.
    /// </summary>
    public float duration = 1f;

    /// <summary>
    /// Run when a Once tween reaches its end.
    /// </summary>
    public List<EventDelegate> onFinished = new List<EventDelegate> ();

    bool mStarted = false;
    float mDelayLeft = 0f;
    float mAmountPerDelta = 1000f;
    float mFactor = 0f;

    /// <summary>
    /// Factor change per second; negative while playing in reverse.
    /// </summary>
    public float amountPerDelta
    {
        get
        {
            float amount = (duration == 0f) ? 1000f : Mathf.Abs (1f / duration);
            return mAmountPerDelta < 0f ? -amount : amount;
        }
    }

    /// <summary>
    /// Position of the tween, 0 (from) to 1 (to).
    /// </summary>
    public float tweenFactor
    {
        get { return mFactor; }
        set { mFactor = Mathf.Clamp01 (value); }
    }

    protected void Update ()
    {
        float delta = ignoreTimeScale ? Time.unscaledDeltaTime : Time.deltaTime;

        if (!mStarted)
        {
            delta = 0f;
            mStarted = true;
            mDelayLeft = delay;
        }

        if (mDelayLeft > 0f)
        {
            mDelayLeft -= delta;
            if (mDelayLeft > 0f)
            {
                return;
            }
        }

        float amount = amountPerDelta;
        mAmountPerDelta = amount;
        mFactor += (duration == 0f) ? (amount > 0f ? 1f : -1f) : amount * delta;

        if (style == Style.Loop)
        {
            if (mFactor > 1f)
            {
                mFactor -= Mathf.Floor (mFactor);
            }
        }
        else if (style == Style.PingPong)
        {
            if (mFactor > 1f)
            {
                mFactor = 1f - (mFactor - Mathf.Floor (mFactor));
                mAmountPerDelta = -mAmountPerDelta;
            }
            else if (mFactor < 0f)
            {
                mFactor = -mFactor;
                mFactor -= Mathf.Floor (mFactor);
                mAmountPerDelta = -mAmountPerDelta;
            }
        }

        if (style == Style.Once && (duration == 0f || mFactor > 1f || mFactor < 0f))
        {
            mFactor = Mathf.Clamp01 (mFactor);
            Sample (mFactor, true);
            enabled = false;

            current = this;
            EventDelegate.Execute (new List<EventDelegate> (onFinished));
            current = null;
        }
        else
        {
            Sample (mFactor, false);
        }
    }

    protected void OnDisable ()
    {
        mStarted = false;
    }

    /// <summary>
    /// Applies the value at factor (clamped to 0..1).
    /// </summary>
    public void Sample (float factor, bool isFinished)
    {
        OnUpdate (Mathf.Clamp01 (factor), isFinished);
    }

    /// <summary>
    /// Plays forward (to `to`) or in reverse (to `from`) from the current factor, enabling the tween.
    /// </summary>
    public void Play (bool forward)
    {
        mAmountPerDelta = Mathf.Abs (amountPerDelta);
        if (!forward)
        {
            mAmountPerDelta = -mAmountPerDelta;
        }

        if (!enabled)
        {
            enabled = true;
            mStarted = false;
        }
        Update ();
    }

    public void PlayForward ()
    {
        Play (true);
    }

    public void PlayReverse ()
    {
        Play (false);
    }

    /// <summary>
    /// Goes back to the start of the current direction (factor 0 forward, 1 in reverse), restarts
    /// the delay and applies that value.
    /// </summary>
    public void ResetToBeginning ()
    {
        mStarted = false;
        mFactor = (amountPerDelta < 0f) ? 1f : 0f;
        Sample (mFactor, false);
    }

    /// <summary>
    /// Applies the tween's value at factor (0..1).
    /// </summary>
    protected abstract void OnUpdate (float factor, bool isFinished);
}

/// <summary>
/// Tweens the alpha of the UIRect on this object.
/// </summary>
public class TweenAlpha : UITweener
{
    /// <summary>
    /// Alpha at factor 0 (from) and 1 (to).
    /// </summary>
    public float from = 1f;
    public float to = 1f;

    protected override void OnUpdate (float factor, bool isFinished)
    {
        GetComponent<UIRect> ().alpha = Mathf.Lerp (from, to, factor);
    }
}

/// <summary>
/// Tweens the colour of the UIWidget on this object.
/// </summary>
public class TweenColor : UITweener
{
    /// <summary>
    /// Colour at factor 0 (from) and 1 (to).
    /// </summary>
    public Color from = Color.white;
    public Color to = Color.white;

    protected override void OnUpdate (float factor, bool isFinished)
    {
        GetComponent<UIWidget> ().color = Color.Lerp (from, to, factor);
    }
}

/// <summary>
/// Tweens the local rotation, lerping each Euler angle.
/// </summary>
public class TweenRotation : UITweener
{
    /// <summary>
    /// Euler angles at factor 0 (from) and 1 (to).
    /// </summary>
    public Vector3 from;
    public Vector3 to;

    protected override void OnUpdate (float factor, bool isFinished)
    {
        transform.localRotation = Quaternion.Euler (new Vector3 (
            Mathf.Lerp (from.x, to.x, factor),
            Mathf.Lerp (from.y, to.y, factor),
            Mathf.Lerp (from.z, to.z, factor)));
    }
}

/// <summary>
/// Tweens the local scale.
/// </summary>
public class TweenScale : UITweener
{
    /// <summary>
    /// Scale at factor 0 (from) and 1 (to).
    /// </summary>
    public Vector3 from = Vector3.one;
    public Vector3 to = Vector3.one;

    protected override void OnUpdate (float factor, bool isFinished)
    {
        transform.localScale = from * (1f - factor) + to * factor;
    }
}

/// <summary>
/// Tweens the fill amount of the UISprite on this object.
/// </summary>
public class TweenFill : UITweener
{
    /// <summary>
    /// Fill amount at factor 0 (from) and 1 (to).
    /// </summary>
    public float from = 1f;
    public float to = 1f;

    protected override void OnUpdate (float factor, bool isFinished)
    {
        GetComponent<UISprite> ().fillAmount = Mathf.Lerp (from, to, factor);
    }
}
