/*
 * Places this widget just to the right of previousWidget once, in the first LateUpdate after each
 * enable; for example a previous widget at x = 100 with width 50 puts this one at x = 150.
 */
using UnityEngine;

public class SnapToPrevious : MonoBehaviour
{
    [Header("Public Members")]
    public UIWidget previousWidget;
    public UIWidget selfWidget;

    [Header("Debug (ReadOnly)")]
    public bool mustApply;
	
    public void OnEnable()
    {
        mustApply = true;
    }

    public void OnDisable()
    {
        mustApply = false;
    }
    public void LateUpdate()
    {
        if (mustApply)
        {
            mustApply = false;
            transform.localPosition = previousWidget.transform.localPosition + (Vector3.right * previousWidget.width);
        }
    }
}
