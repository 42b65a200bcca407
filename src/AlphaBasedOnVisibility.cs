/*
 * Fades a UI widget toward full opacity while a target GameObject is active, and toward zero while
 * it is not. Awake falls back to a UIWidget on the same object when none is assigned, and Update
 * eases the alpha every frame.
 */
using System;
using UnityEngine;
using Random = System.Random;

public class AlphaBasedOnVisibility : MonoBehaviour
{
    #region Class Members

    #region Public Members
    [Header("Public Members")]
    public UIWidget myWidget;
    public GameObject targetObject;
    #endregion // Public Members

    #region Private Members
    #endregion // Private Members

    #endregion // Class Members

    #region Class Methods

    #region Public Methods

    //To do initialization in Awake()
    public void Awake()
    {
        if (myWidget==null)
        {
            myWidget = GetComponent<UIWidget>();
        }

    }


    public void Update()
    {
        // activeSelf reads only the target's own flag, so an inactive parent does not count.
        float tAlphaTarget = (float)(targetObject.activeSelf ? 1 : 0 );
        float tCurrentAlpha = myWidget.alpha;
        // Each frame closes deltaTime*12 of the remaining gap. At 60 fps that is 0.2, so a fade-in
        // from 0 goes 0.2, then 0.36, then 0.488.
        tCurrentAlpha += (tAlphaTarget-tCurrentAlpha) *Time.deltaTime*12.0f;
        myWidget.alpha = tCurrentAlpha;

    }

    #endregion // Public Methods

    #region Private Methods
    #endregion // Private Methods

    #endregion // Class Methods
}
