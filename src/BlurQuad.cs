/*
 * Each frame, shows subObject while a popup window is topmost or the camera is in intro mode, and
 * hides it otherwise.
 */
using UnityEngine;

public class BlurQuad : MonoBehaviour
{
    [Header("Public Members")]
    public GameObject subObject;

    void Update()
    {
        if (PopupManager.Instance != null)
        {
            bool isTopWindow = PopupManager.Instance.topmostWindow != null;
            
            bool introSpecial = CameraManager.Instance != null &&
                (CameraManager.Instance.currentMode == CamMode.INTRO);

            subObject.SetActive(isTopWindow || introSpecial);
        }
    }

}
