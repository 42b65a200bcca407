/*
 * The bars over one soldier's head: the tagging bar fills while the player holds the crosshair on
 * an untagged soldier, the health bar shows once the soldier is tagged and until it dies. The
 * label follows the soldier's head on screen, fades its bars in and out, hides while the soldier
 * is away or off screen, and goes (leaving the IngameUI's list) when the soldier is destroyed.
 */
using UnityEngine;

/// <summary>
/// The tagging and health bars that follow one biped.
/// </summary>
public class HealthLabel : MonoBehaviour
{
    /// <summary>
    /// The biped's health (0-1).
    /// </summary>
    [Header("Public Members")]
    public UIProgressBar healthSlider;

    /// <summary>
    /// The biped's tagging progress (0-1).
    /// </summary>
    public UIProgressBar taggingSlider;

    /// <summary>
    /// World offset from the biped's head to the label.
    /// </summary>
    public Vector3 worldOffset = new Vector3(0, 0.5f, 0);

    /// <summary>
    /// Alpha change per unscaled second when the bars fade.
    /// </summary>
    public float fadeSpeed = 6f;

    /// <summary>
    /// The biped followed.
    /// </summary>
    [Header("Debug (Readonly)")]
    public BipedBase myBiped;

    /// <summary>
    /// Attaches the label to its biped.
    /// </summary>
    public void Init(BipedBase inBiped)
    {
        myBiped = inBiped;
        name = "HealthLabel_" + inBiped.name;
    }

    /// <summary>
    /// Makes both bars transparent, so they fade in.
    /// </summary>
    public void PreFade()
    {
        healthSlider.alpha = 0;
        taggingSlider.alpha = 0;
    }

    /// <summary>
    /// Shows the label again when the HUD reappears, or lets it go if its biped is gone.
    /// </summary>
    public void ReEnableOnParentShow()
    {
        if (myBiped == null)
        {
            Remove();
            return;
        }
        PreFade();
        gameObject.SetActive(true);
    }

    void Update()
    {
        if (myBiped == null)
        {
            Remove();
            return;
        }

        Vector3 screenPos = CameraManager.Instance.activeCamera.WorldToScreenPoint(myBiped.cameraTargetPos + worldOffset);
        bool visible = screenPos.z > 0 && myBiped.gameObject.activeInHierarchy && CameraManager.Instance.currentMode == CamMode.INGAME;
        transform.localPosition = new Vector3((screenPos.x / Screen.width - 0.5f) * 1280f, (screenPos.y / Screen.height - 0.5f) * 720f, 0);

        healthSlider.value = Mathf.Clamp01(myBiped.health / myBiped.startHealth);
        taggingSlider.value = myBiped.taggingPercent;

        float healthTarget = visible && myBiped.isTagged && myBiped.ShouldShowHealthBar ? 1f : 0f;
        float taggingTarget = visible && !myBiped.isTagged && myBiped.taggingPercent > 0 ? 1f : 0f;
        healthSlider.alpha = Mathf.MoveTowards(healthSlider.alpha, healthTarget, Time.unscaledDeltaTime * fadeSpeed);
        taggingSlider.alpha = Mathf.MoveTowards(taggingSlider.alpha, taggingTarget, Time.unscaledDeltaTime * fadeSpeed);
    }

    private void Remove()
    {
        IngameUI.Instance.RemoveHealthLabel(this);
        Destroy(gameObject);
    }
}
