/*
 * Eases the attached scrollbar from 0 toward 1 each time it is enabled, closing 0.33 of the
 * remaining gap per second of scaled time, so the value approaches 1 without reaching it.
 */
using UnityEngine;

public class TweenScrollbar : MonoBehaviour 
{
    [Header("Debug (ReadOnly)")]
    public float currentPercent;

    public UIScrollBar myScrollbar;
    public void OnEnable()
    {
        currentPercent = 0f;
        myScrollbar = GetComponent<UIScrollBar>();
    }

    public void Update()
    {
        currentPercent += (1f - currentPercent ) * Time.deltaTime * 0.33f;
        myScrollbar.value = currentPercent;
    }
}
