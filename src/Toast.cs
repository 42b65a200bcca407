/*
 * One toast notification (title, body, icon). CloneAndSetup copies the hidden prototype, fills it
 * and queues it with the Toaster, which starts it when its turn comes. Started, it fades in, stays
 * a while, fades out, leaves the Toaster and destroys itself; while up it slides to the slot of its
 * place in the Toaster's list (oldest on top). ForceClose skips to the fade-out; Replay refills a
 * toast and shows it again for its full time.
 */
using UnityEngine;

/// <summary>
/// A toast notification shown through the Toaster.
/// </summary>
public class Toast : MonoBehaviour
{
    /// <summary>
    /// The title.
    /// </summary>
    [Header("Public Members")]
    public UILabel topLabel;

    /// <summary>
    /// The body text.
    /// </summary>
    public UILabel bodyLabel;

    /// <summary>
    /// The icon.
    /// </summary>
    public UISprite iconSprite;

    /// <summary>
    /// The widget faded in and out (its children follow its alpha).
    /// </summary>
    public UIWidget myWidget;

    /// <summary>
    /// Seconds (unscaled) of each fade.
    /// </summary>
    public float fadeTime = 0.25f;

    /// <summary>
    /// Seconds (unscaled) shown between the fades.
    /// </summary>
    public float showTime = 2f;

    /// <summary>
    /// UI units between two toasts' slots.
    /// </summary>
    public float spacing = 100f;

    /// <summary>
    /// Where the toast is in its life.
    /// </summary>
    [Header("Debug (Readonly)")]
    public ToastState myState = ToastState.none;

    /// <summary>
    /// Seconds (unscaled) in the current state.
    /// </summary>
    public float stateTime;

    /// <summary>
    /// Local position of the first slot (the prototype's).
    /// </summary>
    public Vector3 basePosition;

    private bool placed;

    /// <summary>
    /// Clones the hidden prototype, fills it and queues it with the Toaster.
    /// </summary>
    public static Toast CloneAndSetup(Toast proto, string inTitle, string inBody, string inSprite)
    {
        Toast toast = GameObject.Instantiate(proto.gameObject, proto.transform.parent).GetComponent<Toast>();
        toast.basePosition = proto.transform.localPosition;
        toast.Fill(inTitle, inBody, inSprite);
        Toaster.Instance.RegisterToast(toast);
        return toast;
    }

    /// <summary>
    /// Refills the toast; one already up shows again for its full time.
    /// </summary>
    public void Replay(string inTitle, string inBody, string inSprite)
    {
        Fill(inTitle, inBody, inSprite);
        if (myState == ToastState.showing || myState == ToastState.fadeout)
        {
            float alpha = myWidget.alpha;
            SetState(ToastState.fadein);
            stateTime = alpha * fadeTime;
        }
    }

    /// <summary>
    /// Shows the toast (called by the Toaster when its turn comes): starts the fade-in.
    /// </summary>
    public void ManualStart()
    {
        gameObject.SetActive(true);
        myWidget.alpha = 0f;
        SetState(ToastState.fadein);
    }

    /// <summary>
    /// Starts the fade-out now.
    /// </summary>
    public void ForceClose()
    {
        if (myState == ToastState.fadein || myState == ToastState.showing)
        {
            float alpha = myWidget.alpha;
            SetState(ToastState.fadeout);
            stateTime = (1f - alpha) * fadeTime;
        }
    }

    void Update()
    {
        if (myState == ToastState.none || myState == ToastState.finished)
        {
            return;
        }

        stateTime += Time.unscaledDeltaTime;

        if (myState == ToastState.fadein)
        {
            myWidget.alpha = Mathf.Clamp01(stateTime / fadeTime);
            if (stateTime >= fadeTime)
            {
                SetState(ToastState.showing);
            }
        }
        else if (myState == ToastState.showing)
        {
            if (stateTime >= showTime)
            {
                SetState(ToastState.fadeout);
            }
        }
        else if (myState == ToastState.fadeout)
        {
            myWidget.alpha = 1f - Mathf.Clamp01(stateTime / fadeTime);
            if (stateTime >= fadeTime)
            {
                SetState(ToastState.finished);
                Toaster.Instance.RemoveToast(this);
                Destroy(gameObject);
                return;
            }
        }

        Vector3 slot = basePosition + Vector3.down * spacing * Toaster.Instance.GetIndex(this);
        if (!placed)
        {
            placed = true;
            transform.localPosition = slot;
        }
        transform.localPosition = Vector3.Lerp(transform.localPosition, slot, Mathf.Clamp01(Time.unscaledDeltaTime * 10f));
    }

    private void Fill(string inTitle, string inBody, string inSprite)
    {
        topLabel.text = inTitle;
        bodyLabel.text = inBody;
        iconSprite.spriteName = inSprite;
    }

    private void SetState(ToastState inState)
    {
        myState = inState;
        stateTime = 0f;
    }
}
