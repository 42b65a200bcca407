/*
 * Offsets the scroll view 800 units to the right, then waits for the end of the frame before
 * centering on targetTransform.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class AutoCenter : MonoBehaviour
{
    public UIScrollView view;
    public UICenterOnChild center;
    public Transform targetTransform;
    public void Start()
    {
        Debug.Log("view is " + view);

        view.MoveRelative(Vector3.right * 800);
        StartCoroutine(waitABit());
    }

    public IEnumerator waitABit()
    {
        yield return new WaitForEndOfFrame();
        center.CenterOn(targetTransform);
    }
}
