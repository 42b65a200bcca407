// Stand-in for the NGUI UI library's rects, widgets and panels: they hold their values, and anchored
// rects place themselves between their targets' edges. Nothing is drawn. Pivots are always centred.
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Base of widgets and panels: a rectangle with four optional edge anchors.
/// </summary>
public abstract class UIRect : MonoBehaviour
{
    /// <summary>
    /// When anchored rects recompute their rectangle: once on enable, or every frame.
    /// </summary>
    public enum AnchorUpdate
    {
        OnEnable,
        OnUpdate,
    }

    /// <summary>
    /// One edge's anchor: the target transform, a fraction along the target's edges (0 = left or
    /// bottom, 1 = right or top) and a pixel offset from there.
    /// </summary>
    public class AnchorPoint
    {
        /// <summary>
        /// What the edge follows; null leaves the edge free.
        /// </summary>
        public Transform target;

        /// <summary>
        /// Fraction along the target, 0 = its left or bottom edge, 1 = its right or top edge.
        /// </summary>
        public float relative = 0f;

        /// <summary>
        /// Pixel offset added after the fraction.
        /// </summary>
        public int absolute = 0;

        public AnchorPoint ()
        {
        }

        public AnchorPoint (float relative)
        {
            this.relative = relative;
        }

        /// <summary>
        /// Anchors to a target with the given fraction and pixel offset (rounded to whole pixels).
        /// </summary>
        public void Set (Transform target, float relative, float absolute)
        {
            this.target = target;
            this.relative = relative;
            this.absolute = Mathf.FloorToInt (absolute + 0.5f);
        }

        /// <summary>
        /// Changes the fraction and pixel offset, keeping the target.
        /// </summary>
        public void Set (float relative, float absolute)
        {
            this.relative = relative;
            this.absolute = Mathf.FloorToInt (absolute + 0.5f);
        }
    }

    /// <summary>
    /// The four edge anchors. By default each sits on the same edge of its target.
    /// </summary>
    public AnchorPoint leftAnchor = new AnchorPoint ();
    public AnchorPoint rightAnchor = new AnchorPoint (1f);
    public AnchorPoint bottomAnchor = new AnchorPoint ();
    public AnchorPoint topAnchor = new AnchorPoint (1f);

    /// <summary>
    /// When the anchors are applied.
    /// </summary>
    public AnchorUpdate updateAnchors = AnchorUpdate.OnUpdate;

    /// <summary>
    /// Same as transform.
    /// </summary>
    public Transform cachedTransform { get { return transform; } }

    /// <summary>
    /// Opacity, 0 to 1.
    /// </summary>
    public abstract float alpha { get; set; }

    /// <summary>
    /// Corners in world space: bottom-left, top-left, top-right, bottom-right.
    /// </summary>
    public abstract Vector3[] worldCorners { get; }

    /// <summary>
    /// Points all four anchors at t (null removes the anchors), then applies them.
    /// </summary>
    public void SetAnchor (Transform t)
    {
        leftAnchor.target = t;
        rightAnchor.target = t;
        bottomAnchor.target = t;
        topAnchor.target = t;
        UpdateAnchors ();
    }

    /// <summary>
    /// Applies the anchors at once. (Anchors are read fresh each time, so there is nothing to reset.)
    /// </summary>
    public void ResetAndUpdateAnchors ()
    {
        UpdateAnchors ();
    }

    /// <summary>
    /// Moves and resizes the rect so that each anchored edge sits at its anchor; edges without a
    /// target stay where they are. Works in the parent's space.
    /// </summary>
    public void UpdateAnchors ()
    {
        if (leftAnchor.target == null && rightAnchor.target == null && bottomAnchor.target == null && topAnchor.target == null)
        {
            return;
        }

        Transform parent = transform.parent;
        Vector3[] own = SidesOf (worldCorners, parent);

        float left = own[0].x;
        float right = own[2].x;
        float bottom = own[3].y;
        float top = own[1].y;

        if (leftAnchor.target != null)
        {
            Vector3[] sides = GetTargetSides (leftAnchor.target, parent);
            left = Mathf.Lerp (sides[0].x, sides[2].x, leftAnchor.relative) + leftAnchor.absolute;
        }
        if (rightAnchor.target != null)
        {
            Vector3[] sides = GetTargetSides (rightAnchor.target, parent);
            right = Mathf.Lerp (sides[0].x, sides[2].x, rightAnchor.relative) + rightAnchor.absolute;
        }
        if (bottomAnchor.target != null)
        {
            Vector3[] sides = GetTargetSides (bottomAnchor.target, parent);
            bottom = Mathf.Lerp (sides[3].y, sides[1].y, bottomAnchor.relative) + bottomAnchor.absolute;
        }
        if (topAnchor.target != null)
        {
            Vector3[] sides = GetTargetSides (topAnchor.target, parent);
            top = Mathf.Lerp (sides[3].y, sides[1].y, topAnchor.relative) + topAnchor.absolute;
        }

        OnAnchor (left, bottom, right, top);
    }

    /// <summary>
    /// Takes the edges the anchors give, in the parent's space.
    /// </summary>
    protected abstract void OnAnchor (float left, float bottom, float right, float top);

    /// <summary>
    /// Middles of the target's left, top, right and bottom edges in relativeTo's space (world space
    /// when null). A target with no rect is a point.
    /// </summary>
    protected static Vector3[] GetTargetSides (Transform target, Transform relativeTo)
    {
        UIRect rect = target.GetComponent<UIRect> ();

        if (rect != null)
        {
            return SidesOf (rect.worldCorners, relativeTo);
        }

        Vector3 p = target.position;
        return SidesOf (new Vector3[] { p, p, p, p }, relativeTo);
    }

    /// <summary>
    /// Middles of the left, top, right and bottom edges of the world corners c, in relativeTo's
    /// space (world space when null).
    /// </summary>
    static Vector3[] SidesOf (Vector3[] c, Transform relativeTo)
    {
        Vector3[] sides = new Vector3[]
        {
            Vector3.Lerp (c[0], c[1], 0.5f),
            Vector3.Lerp (c[1], c[2], 0.5f),
            Vector3.Lerp (c[2], c[3], 0.5f),
            Vector3.Lerp (c[3], c[0], 0.5f),
        };

        if (relativeTo != null)
        {
            for (int i = 0; i < 4; i++)
            {
                sides[i] = relativeTo.InverseTransformPoint (sides[i]);
            }
        }
        return sides;
    }

    /// <summary>
    /// Size of the rect of t in relativeTo's space (zero when t has no rect).
    /// </summary>
    protected static Vector2 GetTargetSize (Transform t, Transform relativeTo)
    {
        Vector3[] sides = GetTargetSides (t, relativeTo);
        return new Vector2 (sides[2].x - sides[0].x, sides[1].y - sides[3].y);
    }

    protected virtual void OnEnable ()
    {
        if (updateAnchors == AnchorUpdate.OnEnable)
        {
            UpdateAnchors ();
        }
    }

    protected virtual void Update ()
    {
        if (updateAnchors == AnchorUpdate.OnUpdate)
        {
            UpdateAnchors ();
        }
    }
}

/// <summary>
/// A rectangle with a colour, a size in pixels and a draw depth.
/// </summary>
public class UIWidget : UIRect
{
    /// <summary>
    /// Which side, if any, follows the other to keep aspectRatio.
    /// </summary>
    public enum AspectRatioSource
    {
        Free,
        BasedOnWidth,
        BasedOnHeight,
    }

    protected Color mColor = Color.white;
    protected int mWidth = 100;
    protected int mHeight = 100;
    protected int mDepth = 0;

    /// <summary>
    /// Which side follows the other. While Free, aspectRatio tracks the current size.
    /// </summary>
    public AspectRatioSource keepAspectRatio = AspectRatioSource.Free;

    /// <summary>
    /// Width divided by height.
    /// </summary>
    public float aspectRatio = 1f;

    /// <summary>
    /// Whether the game asks ResizeCollider to fit the collider to the widget.
    /// </summary>
    public bool autoResizeBoxCollider = false;

    /// <summary>
    /// Tint; its alpha is the widget's alpha.
    /// </summary>
    public Color color
    {
        get { return mColor; }
        set { mColor = value; }
    }

    public override float alpha
    {
        get { return mColor.a; }
        set { mColor.a = value; }
    }

    /// <summary>
    /// Width in pixels.
    /// </summary>
    public int width
    {
        get { return mWidth; }
        set { SetDimensions (value, mHeight); }
    }

    /// <summary>
    /// Height in pixels.
    /// </summary>
    public int height
    {
        get { return mHeight; }
        set { SetDimensions (mWidth, value); }
    }

    /// <summary>
    /// Draw order; higher draws on top.
    /// </summary>
    public int depth
    {
        get { return mDepth; }
        set { mDepth = value; }
    }

    public override Vector3[] worldCorners
    {
        get
        {
            float x = mWidth * 0.5f;
            float y = mHeight * 0.5f;
            return new Vector3[]
            {
                transform.TransformPoint (new Vector3 (-x, -y, 0f)),
                transform.TransformPoint (new Vector3 (-x, y, 0f)),
                transform.TransformPoint (new Vector3 (x, y, 0f)),
                transform.TransformPoint (new Vector3 (x, -y, 0f)),
            };
        }
    }

    protected override void OnAnchor (float left, float bottom, float right, float top)
    {
        Vector3 pos = transform.localPosition;
        transform.localPosition = new Vector3 ((left + right) * 0.5f, (bottom + top) * 0.5f, pos.z);
        SetDimensions (Mathf.RoundToInt (right - left), Mathf.RoundToInt (top - bottom));
    }

    /// <summary>
    /// Sets the size; a side that follows the other is recomputed from it, and while Free the
    /// aspect ratio is taken from the new size.
    /// </summary>
    void SetDimensions (int w, int h)
    {
        mWidth = w;
        mHeight = h;

        if (keepAspectRatio == AspectRatioSource.BasedOnWidth)
        {
            mHeight = Mathf.RoundToInt (mWidth / aspectRatio);
        }
        else if (keepAspectRatio == AspectRatioSource.BasedOnHeight)
        {
            mWidth = Mathf.RoundToInt (mHeight * aspectRatio);
        }
        else if (mHeight != 0)
        {
            aspectRatio = mWidth / (float) mHeight;
        }
    }

    /// <summary>
    /// Turns the anchors' pixel padding into fractions of their targets' sizes, so the inset scales
    /// with the target: each anchored side moves inward by padding / target size, and its pixel
    /// offset becomes 0.
    /// </summary>
    public void SwitchToPercentBased (int padding)
    {
        Transform parent = transform.parent;

        if (leftAnchor.target != null)
        {
            float w = GetTargetSize (leftAnchor.target, parent).x;
            leftAnchor.Set (leftAnchor.relative + (w != 0f ? padding / w : 0f), 0f);
        }
        if (rightAnchor.target != null)
        {
            float w = GetTargetSize (rightAnchor.target, parent).x;
            rightAnchor.Set (rightAnchor.relative - (w != 0f ? padding / w : 0f), 0f);
        }
        if (bottomAnchor.target != null)
        {
            float h = GetTargetSize (bottomAnchor.target, parent).y;
            bottomAnchor.Set (bottomAnchor.relative + (h != 0f ? padding / h : 0f), 0f);
        }
        if (topAnchor.target != null)
        {
            float h = GetTargetSize (topAnchor.target, parent).y;
            topAnchor.Set (topAnchor.relative - (h != 0f ? padding / h : 0f), 0f);
        }
    }

    /// <summary>
    /// Bounds of the widget's corners in relativeParent's space.
    /// </summary>
    public Bounds CalculateBounds (Transform relativeParent)
    {
        Vector3[] c = worldCorners;
        Bounds b = new Bounds (relativeParent.InverseTransformPoint (c[0]), Vector3.zero);
        for (int i = 1; i < 4; i++)
        {
            b.Encapsulate (relativeParent.InverseTransformPoint (c[i]));
        }
        return b;
    }

    /// <summary>
    /// Fits the object's BoxCollider or BoxCollider2D to the widget's size.
    /// </summary>
    public void ResizeCollider ()
    {
        BoxCollider box = GetComponent<BoxCollider> ();
        if (box != null)
        {
            box.center = Vector3.zero;
            box.size = new Vector3 (mWidth, mHeight, box.size.z);
            return;
        }

        BoxCollider2D box2d = GetComponent<BoxCollider2D> ();
        if (box2d != null)
        {
            box2d.offset = Vector2.zero;
            box2d.size = new Vector2 (mWidth, mHeight);
        }
    }
}

/// <summary>
/// A text widget. The text is kept, not typeset.
/// </summary>
public class UILabel : UIWidget
{
    /// <summary>
    /// Text effect drawn behind the glyphs.
    /// </summary>
    public enum Effect
    {
        None,
        Shadow,
        Outline,
        Outline8,
    }

    /// <summary>
    /// The text, which may hold NGUI colour markup.
    /// </summary>
    public string text = "";

    /// <summary>
    /// Font size in pixels.
    /// </summary>
    public int fontSize = 16;

    /// <summary>
    /// Effect drawn behind the text.
    /// </summary>
    public Effect effectStyle = Effect.None;

    /// <summary>
    /// Loads this label's settings into NGUIText for the next CalculatePrintedSize.
    /// </summary>
    public void UpdateNGUIText ()
    {
        NGUIText.fontSize = fontSize;
    }
}

/// <summary>
/// A sprite widget: a sprite name and a fill amount.
/// </summary>
public class UISprite : UIWidget
{
    float mFillAmount = 1f;

    /// <summary>
    /// Name of the atlas sprite shown.
    /// </summary>
    public string spriteName;

    /// <summary>
    /// Part of the sprite shown, clamped to 0..1.
    /// </summary>
    public float fillAmount
    {
        get { return mFillAmount; }
        set { mFillAmount = Mathf.Clamp01 (value); }
    }
}

/// <summary>
/// A widget showing a texture.
/// </summary>
public class UITexture : UIWidget
{
    /// <summary>
    /// The texture shown.
    /// </summary>
    public Texture mainTexture;

    /// <summary>
    /// Part of the texture shown, in UV units.
    /// </summary>
    public Rect uvRect = new Rect (0f, 0f, 1f, 1f);
}

/// <summary>
/// A panel: groups widgets and may clip them to a region.
/// </summary>
public class UIPanel : UIRect
{
    float mAlpha = 1f;

    /// <summary>
    /// Clip region: centre (x, y) and size (z, w) in local pixels. A zero size means no clipping:
    /// the panel sees the whole screen.
    /// </summary>
    public Vector4 baseClipRegion = Vector4.zero;

    /// <summary>
    /// Offset of the clip region, moved against the panel by UIScrollView so the view stays put.
    /// </summary>
    public Vector2 clipOffset = Vector2.zero;

    public override float alpha
    {
        get { return mAlpha; }
        set { mAlpha = Mathf.Clamp01 (value); }
    }

    /// <summary>
    /// Width of the visible region in pixels.
    /// </summary>
    public float width
    {
        get { return baseClipRegion.z > 0f ? baseClipRegion.z : Screen.width; }
    }

    /// <summary>
    /// Height of the visible region in pixels.
    /// </summary>
    public float height
    {
        get { return baseClipRegion.w > 0f ? baseClipRegion.w : Screen.height; }
    }

    /// <summary>
    /// Centre of the visible region in the panel's local space.
    /// </summary>
    public Vector2 viewCenter
    {
        get { return new Vector2 (baseClipRegion.x + clipOffset.x, baseClipRegion.y + clipOffset.y); }
    }

    public override Vector3[] worldCorners
    {
        get
        {
            Vector2 c = viewCenter;
            float x = width * 0.5f;
            float y = height * 0.5f;
            return new Vector3[]
            {
                transform.TransformPoint (new Vector3 (c.x - x, c.y - y, 0f)),
                transform.TransformPoint (new Vector3 (c.x - x, c.y + y, 0f)),
                transform.TransformPoint (new Vector3 (c.x + x, c.y + y, 0f)),
                transform.TransformPoint (new Vector3 (c.x + x, c.y - y, 0f)),
            };
        }
    }

    protected override void OnAnchor (float left, float bottom, float right, float top)
    {
        Vector2 c = viewCenter;
        Vector3 pos = transform.localPosition;
        transform.localPosition = new Vector3 ((left + right) * 0.5f - c.x, (bottom + top) * 0.5f - c.y, pos.z);
        baseClipRegion = new Vector4 (baseClipRegion.x, baseClipRegion.y, right - left, top - bottom);
    }
}

/// <summary>
/// Root of a UI hierarchy.
/// </summary>
public class UIRoot : MonoBehaviour
{
    /// <summary>
    /// Every enabled root.
    /// </summary>
    public static List<UIRoot> list = new List<UIRoot> ();

    protected void OnEnable ()
    {
        list.Add (this);
    }

    protected void OnDisable ()
    {
        list.Remove (this);
    }
}
