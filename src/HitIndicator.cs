/*
 * One directional hit flash of the in-game HUD. IngameUI points it at the soldier who fired and
 * calls Go: it lights up and fades over the given time, then goes dark and is free again.
 */
using UnityEngine;

/// <summary>
/// A flash on the HUD showing the direction a shot came from.
/// </summary>
public class HitIndicator : MonoBehaviour
{
    /// <summary>
    /// The flash; when unset, the widget on this object.
    /// </summary>
    [Header("Public Members")]
    public UIWidget myWidget;

    /// <summary>
    /// True while flashing.
    /// </summary>
    [Header("Debug (Readonly)")]
    public bool isBusy;

    /// <summary>
    /// How far through the flash (0-1).
    /// </summary>
    public float timePercent;

    /// <summary>
    /// Unscaled seconds the flash lasts.
    /// </summary>
    public float duration = 1f;

    /// <summary>
    /// When the flash started (unscaled).
    /// </summary>
    public float startTime;

    /// <summary>
    /// The biped whose shot it shows.
    /// </summary>
    public BipedBase source;

    void Awake()
    {
        if (myWidget == null)
        {
            myWidget = GetComponent<UIWidget>();
        }
    }

    /// <summary>
    /// Flashes for the given unscaled seconds, for a shot by the given biped.
    /// </summary>
    public void Go(float inDuration, BipedBase inSource)
    {
        duration = inDuration;
        source = inSource;
        startTime = Time.unscaledTime;
        timePercent = 0;
        isBusy = true;
        gameObject.SetActive(true);
        myWidget.alpha = 1f;
    }

    /// <summary>
    /// Ends the flash and hides the indicator.
    /// </summary>
    public void LightsOut()
    {
        isBusy = false;
        timePercent = 1f;
        gameObject.SetActive(false);
    }

    void Update()
    {
        if (!isBusy)
        {
            return;
        }
        timePercent = Mathf.Clamp01((Time.unscaledTime - startTime) / duration);
        myWidget.alpha = 1f - timePercent;
        if (timePercent >= 1f)
        {
            LightsOut();
        }
    }
}
