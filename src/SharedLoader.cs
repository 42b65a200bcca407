/*
 * The boot overlay shared by the intro scene and the menu scene. It survives the scene change,
 * shows a progress bar that runs from 0 to 100 (the intro fills the first half while the menu
 * scene loads, Bootstrap the second half while saves, time and the backdrop get ready), and fades
 * itself out and hides once Bootstrap is done.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// Cross-scene loading overlay with a 0-100 progress bar.
/// </summary>
public class SharedLoader : MonoBehaviour
{
    /// <summary>
    /// A progress bar read and written in percent (0-100) over an NGUI bar that runs 0-1.
    /// </summary>
    [System.Serializable]
    public class PercentBar
    {
        public UIProgressBar bar;

        public float value
        {
            get { return bar.value * 100f; }
            set { bar.value = value / 100f; }
        }
    }

    public static SharedLoader Instance;

    /// <summary>
    /// The boot progress bar; its value runs from 0 to 100.
    /// </summary>
    [Header("Public Members")]
    public PercentBar progressBar = new PercentBar();

    /// <summary>
    /// The widget whose alpha fades the whole overlay out.
    /// </summary>
    public UIWidget fadeWidget;

    public float fadeTime = 0.5f;

    /// <summary>
    /// The newest overlay takes over, so a fresh intro scene shows a visible one again.
    /// </summary>
    public void Awake()
    {
        if (Instance != null && Instance != this)
        {
            Destroy(Instance.gameObject);
        }
        Instance = this;
        DontDestroyOnLoad(gameObject);
    }

    /// <summary>
    /// Sets the bar from a fraction of the whole boot: 0.5 fills half of it. Does nothing when
    /// no overlay came along (a scene started directly).
    /// </summary>
    public static void SetPreloadPercent(float inFraction)
    {
        if (Instance == null)
        {
            return;
        }
        Instance.progressBar.value = inFraction * 100f;
    }

    /// <summary>
    /// Fades the overlay out and then hides it.
    /// </summary>
    public static void FadeOut()
    {
        if (Instance == null || !Instance.gameObject.activeInHierarchy)
        {
            return;
        }
        Instance.StartCoroutine(Instance.CoFadeOut());
    }

    public IEnumerator CoFadeOut()
    {
        while (fadeWidget.alpha > 0f)
        {
            fadeWidget.alpha = Mathf.MoveTowards(fadeWidget.alpha, 0f, Time.unscaledDeltaTime / fadeTime);
            yield return null;
        }
        gameObject.SetActive(false);
    }
}
