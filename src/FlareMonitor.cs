/*
 * Watches one lens flare in a level. Appearing, it registers with the LevelBlob, which lights only
 * the first two registered flares; leaving, it tells the LevelBlob, which relights the next ones.
 */
using UnityEngine;

/// <summary>
/// One flare of a level; the LevelBlob keeps at most two of them lit.
/// </summary>
public class FlareMonitor : MonoBehaviour
{
    /// <summary>
    /// The flare shown while lit (a child object).
    /// </summary>
    [Header("Public Members")]
    public GameObject flare;

    /// <summary>
    /// Whether the flare is lit.
    /// </summary>
    [Header("Debug (Readonly)")]
    public bool isLit;

    /// <summary>
    /// Lights or darkens the flare.
    /// </summary>
    public void SetState(bool inState)
    {
        isLit = inState;
        flare.SetActive(inState);
    }

    void OnEnable()
    {
        SetState(false);
        if (LevelBlob.Instance != null)
        {
            LevelBlob.Instance.RegisterFlare(this);
        }
    }

    void OnDisable()
    {
        if (LevelBlob.Instance != null)
        {
            LevelBlob.Instance.UpdateFlares(this);
        }
    }
}
