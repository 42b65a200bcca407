/*
 * Keeps a static reference to whichever instance was enabled last.
 */
using UnityEngine;

public class SceneLighting : MonoBehaviour {

    public static SceneLighting lastInstance;

    public void OnEnable()
    {
        lastInstance = this;
    }
}
