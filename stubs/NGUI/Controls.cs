// Stand-in for the NGUI UI library's controls: progress bars, sliders, scroll bars, toggles, and
// scroll views with centring. They hold their values and move transforms; nothing is drawn.
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A bar showing a value from 0 to 1.
/// </summary>
public class UIProgressBar : MonoBehaviour
{
    /// <summary>
    /// The bar's fill and background widgets; alpha passes to them.
    /// </summary>
    public UIWidget foregroundWidget;
    public UIWidget backgroundWidget;

    /// <summary>
    /// Run whenever value changes.
    /// </summary>
    public List<EventDelegate> onChange = new List<EventDelegate> ();

    protected float mValue = 1f;

    /// <summary>
    /// The value, clamped to 0..1.
    /// </summary>
    public virtual float value
    {
        get { return mValue; }
        set
        {
            float val = Mathf.Clamp01 (value);
            if (mValue != val)
            {
                mValue = val;
                EventDelegate.Execute (onChange);
            }
        }
    }

    /// <summary>
    /// Opacity of the bar: read from the foreground (else the background, else 1), written to both.
    /// </summary>
    public float alpha
    {
        get
        {
            if (foregroundWidget != null)
            {
                return foregroundWidget.alpha;
            }
            if (backgroundWidget != null)
            {
                return backgroundWidget.alpha;
            }
            return 1f;
        }
        set
        {
            if (foregroundWidget != null)
            {
                foregroundWidget.alpha = value;
            }
            if (backgroundWidget != null)
            {
                backgroundWidget.alpha = value;
            }
        }
    }
}

/// <summary>
/// A progress bar the player can drag.
/// </summary>
public class UISlider : UIProgressBar
{
}

/// <summary>
/// A slider that shows a scroll position.
/// </summary>
public class UIScrollBar : UISlider
{
}

/// <summary>
/// An on/off switch; a click flips it.
/// </summary>
public class UIToggle : MonoBehaviour
{
    /// <summary>
    /// Run whenever value changes.
    /// </summary>
    public List<EventDelegate> onChange = new List<EventDelegate> ();

    bool mIsActive = false;

    /// <summary>
    /// Whether the toggle is on.
    /// </summary>
    public bool value
    {
        get { return mIsActive; }
        set
        {
            if (mIsActive != value)
            {
                mIsActive = value;
                EventDelegate.Execute (onChange);
            }
        }
    }

    protected void OnClick ()
    {
        if (enabled)
        {
            value = !value;
        }
    }
}

/// <summary>
/// Scrolls its panel's contents: moves the panel one way and its clip region the other, so the view
/// stays in place while the children slide through it.
/// </summary>
public class UIScrollView : MonoBehaviour
{
    /// <summary>
    /// The centring component under this view, set when that component is enabled.
    /// </summary>
    public UICenterOnChild centerOnChild;

    /// <summary>
    /// The panel on this object.
    /// </summary>
    public UIPanel panel { get { return GetComponent<UIPanel> (); } }

    /// <summary>
    /// Slides the contents by relative, in the panel's local units.
    /// </summary>
    public void MoveRelative (Vector3 relative)
    {
        transform.localPosition += relative;
        UIPanel p = panel;
        p.clipOffset = new Vector2 (p.clipOffset.x - relative.x, p.clipOffset.y - relative.y);
    }
}

/// <summary>
/// Scrolls the enclosing scroll view so that a chosen child sits at the centre of its view.
/// </summary>
public class UICenterOnChild : MonoBehaviour
{
    GameObject mCenteredObject;

    /// <summary>
    /// The object last centred on.
    /// </summary>
    public GameObject centeredObject { get { return mCenteredObject; } }

    protected void OnEnable ()
    {
        UIScrollView view = FindScrollView ();
        if (view != null)
        {
            view.centerOnChild = this;
        }
    }

    /// <summary>
    /// Moves the scroll view at once so that target is at the centre of the view. Does nothing when
    /// there is no scroll view with a panel on this object or above it.
    /// </summary>
    public void CenterOn (Transform target)
    {
        UIScrollView view = FindScrollView ();
        if (view == null || view.panel == null)
        {
            return;
        }

        mCenteredObject = target.gameObject;

        UIPanel p = view.panel;
        Vector3 targetPos = p.cachedTransform.InverseTransformPoint (target.position);
        Vector2 center = p.viewCenter;
        Vector3 offset = new Vector3 (targetPos.x - center.x, targetPos.y - center.y, 0f);
        view.MoveRelative (-offset);
    }

    /// <summary>
    /// The scroll view on this object or its nearest ancestor with one.
    /// </summary>
    UIScrollView FindScrollView ()
    {
        for (Transform t = transform; t != null; t = t.parent)
        {
            UIScrollView view = t.GetComponent<UIScrollView> ();
            if (view != null)
            {
                return view;
            }
        }
        return null;
    }
}

/// <summary>
/// Centres the enclosing scroll view on this object when it is clicked.
/// </summary>
public class UICenterOnClick : MonoBehaviour
{
    protected void OnClick ()
    {
        for (Transform t = transform; t != null; t = t.parent)
        {
            UICenterOnChild center = t.GetComponent<UICenterOnChild> ();
            if (center != null)
            {
                if (center.enabled)
                {
                    center.CenterOn (transform);
                }
                return;
            }
        }
    }
}

/// <summary>
/// Marks an object as draggable while enabled. The drag messages (OnDragStart, OnDragOver,
/// OnDragOut, OnDragEnd, OnDrop) go to the object's own handlers.
/// </summary>
public class UIDragDropItem : MonoBehaviour
{
}

/// <summary>
/// Dragging this object scrolls the scroll view above it.
/// </summary>
public class UIDragScrollView : MonoBehaviour
{
    protected void OnDrag (Vector2 delta)
    {
        for (Transform t = transform; t != null; t = t.parent)
        {
            UIScrollView view = t.GetComponent<UIScrollView> ();
            if (view != null)
            {
                view.MoveRelative (delta);
                return;
            }
        }
    }
}
