/*
 * A UI line: every frame it stretches its widget (centre pivot) between two points in UI world
 * space, targetPos1 and targetPos2. SetPos takes the first point from a UI component and the second
 * from a point of the 3D scene, seen through the world camera and placed on the UI camera.
 */
using UnityEngine;

/// <summary>
/// A widget stretched between two points of the UI.
/// </summary>
public class NGUILINE : MonoBehaviour
{
    /// <summary>
    /// The widget stretched into the line.
    /// </summary>
    [Header("Public Members")]
    public UIWidget myWidget;

    /// <summary>
    /// The camera that sees the 3D points given to SetPos; Camera.main when unset.
    /// </summary>
    public Camera worldCamera;

    /// <summary>
    /// The camera that draws this UI; the last UI camera when unset.
    /// </summary>
    public Camera uiCamera;

    /// <summary>
    /// The line's start, in UI world space.
    /// </summary>
    [Header("Debug (Readonly)")]
    public Vector3 targetPos1;

    /// <summary>
    /// The line's end, in UI world space.
    /// </summary>
    public Vector3 targetPos2;

    /// <summary>
    /// Runs the line from a UI component to the UI point over a point of the 3D scene.
    /// </summary>
    public void SetPos(Component from, Vector3 worldTarget)
    {
        if (worldCamera == null)
        {
            worldCamera = Camera.main;
        }
        if (uiCamera == null)
        {
            uiCamera = LastUICam.Instance.myCamera;
        }

        targetPos1 = from.transform.position;
        Vector3 screenPos = worldCamera.WorldToScreenPoint(worldTarget);
        screenPos.z = 0;
        targetPos2 = uiCamera.ScreenToWorldPoint(screenPos);
        targetPos2.z = targetPos1.z;
    }

    void LateUpdate()
    {
        Transform parent = myWidget.transform.parent;
        Vector3 p1 = parent.InverseTransformPoint(targetPos1);
        Vector3 p2 = parent.InverseTransformPoint(targetPos2);
        Vector3 delta = p2 - p1;

        myWidget.transform.localPosition = (p1 + p2) * 0.5f;
        myWidget.transform.localEulerAngles = new Vector3(0, 0, Mathf.Atan2(delta.y, delta.x) * Mathf.Rad2Deg);
        myWidget.width = Mathf.Max(2, Mathf.RoundToInt(new Vector2(delta.x, delta.y).magnitude));
    }
}
