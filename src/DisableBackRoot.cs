/*
 * Deactivates its GameObject at Start on every platform except the Windows editor, where it only
 * logs.
 */
using UnityEngine;

public class DisableBackRoot : MonoBehaviour {
    private void Start()
    {
        if (Application.platform == RuntimePlatform.WindowsEditor)
        {
            Debug.Log(" You left the WeaponSelect backroot enabled...");
        }
        else
        {
            gameObject.SetActive(false);
        }
    }
}
