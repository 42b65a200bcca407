using UnityEngine;

// this script clears a render texture before the camera renders
public class ClearRT : MonoBehaviour
{
    // The camera that will render to textures
    public Camera myCamera;

    //The render texture that will display what the new scene is looking at.
    public RenderTexture weaponRT;

    void OnPreRender()
    {
        // Remember the currently active render texture
        RenderTexture previousActive = RenderTexture.active;

        // Set the active render texture
        RenderTexture.active = weaponRT;
        Graphics.SetRenderTarget(weaponRT);

        GL.Clear(true, true, Color.clear);

        GL.Flush();

        // Restore the previously active render texture
        RenderTexture.active = previousActive;
    }
}
