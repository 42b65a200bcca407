/*
 * Makes a list of GameObjects follow this component's enabled state. Unity calls OnEnable and
 * OnDisable, so enabling the component or its object activates every listed object, and disabling
 * it deactivates them.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using Random = System.Random;

public class ActiveChain : MonoBehaviour
{
    #region Class Members

    #region Public Members
    [Header("Public Members")]
    public List<GameObject> targetObjects = new List<GameObject>();
    #endregion // Public Members

    #region Private Members
    #endregion // Private Members

    #endregion // Class Members

    #region Class Methods

    #region Public Methods

    public void OnEnable()
    {
        foreach (var targetObj in targetObjects)
        {
          targetObj.gameObject.SetActive(true);
        }

    }

    public void OnDisable()
    {
        // Unity also calls this before an enabled component is destroyed, so the listed objects
        // are switched off then as well.
        foreach (var targetObj in targetObjects)
        {
            targetObj.gameObject.SetActive(false);
        }
    }

    #endregion // Public Methods

    #region Private Methods
    #endregion // Private Methods

    #endregion // Class Methods
}
