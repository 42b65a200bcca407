/*
 * Floating damage numbers. Each hit clones the hidden prototype label at the screen point over
 * the hit, shows the damage (or a miss), lets it rise and fade, then destroys it.
 */
using System.Collections;
using UnityEngine;

/// <summary>
/// Shows a floating damage number for each hit.
/// </summary>
public class HitLabelManager : MonoBehaviour
{
    /// <summary>
    /// The one instance.
    /// </summary>
    public static HitLabelManager Instance;

    /// <summary>
    /// The hidden label cloned for each hit.
    /// </summary>
    [Header("Public Members")]
    public UILabel prototypeLabel;

    /// <summary>
    /// How far (UI units) a label rises over its life.
    /// </summary>
    public float riseDistance = 60f;

    /// <summary>
    /// How long (unscaled seconds) a label lives.
    /// </summary>
    public float lifeTime = 1f;

    /// <summary>
    /// The text shown for no damage.
    /// </summary>
    public string missText = "MISS";

    void Awake()
    {
        Instance = this;
        prototypeLabel.gameObject.SetActive(false);
    }

    /// <summary>
    /// Shows the damage dealt at a world position; 0 damage shows a miss.
    /// </summary>
    public void AddHitLabel(Vector3 worldPos, float damage)
    {
        UILabel label = GameObject.Instantiate(prototypeLabel.gameObject, prototypeLabel.transform.parent).GetComponent<UILabel>();
        label.text = damage > 0 ? Mathf.CeilToInt(damage).ToString() : missText;
        label.transform.localPosition = NGUIPosFromWorld3D(worldPos);
        label.alpha = 1f;
        label.gameObject.SetActive(true);
        StartCoroutine(Co_Float(label));
    }

    private IEnumerator Co_Float(UILabel label)
    {
        Vector3 startPosition = label.transform.localPosition;
        float startTime = Time.unscaledTime;
        float percent = 0f;
        while (percent < 1f)
        {
            yield return null;
            percent = Mathf.Clamp01((Time.unscaledTime - startTime) / lifeTime);
            label.transform.localPosition = startPosition + Vector3.up * riseDistance * percent;
            label.alpha = 1f - percent;
        }
        Destroy(label.gameObject);
    }

    // World position -> screen through the active game camera -> position on the 1280x720 UI, centred.
    private Vector3 NGUIPosFromWorld3D(Vector3 worldPos)
    {
        Vector3 screenPos = CameraManager.Instance.activeCamera.WorldToScreenPoint(worldPos);
        float myX = screenPos.x / Screen.width - 0.5f;
        float myY = screenPos.y / Screen.height - 0.5f;
        return new Vector3(myX * 1280f, myY * 720f, 0);
    }
}
