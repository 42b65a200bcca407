/*
 * Loads scene build index 1 in the background from the intro scene. LateUpdate starts CoLoad once.
 * The coroutine holds activation back, feeds SharedLoader's progress bar until loading reaches
 * 0.9, waits a second, then activates the scene and makes it active. Awake also marks
 * LoadedFromIntro, clears QuickStats and lowers the background loading priority.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.SceneManagement;

public class IntroLoader : MonoBehaviour
{
    public static IntroLoader Instance = null;
    public static bool LoadedFromIntro = false;

    [Header("Public Members")]
    [Header("Debug (Readonly)")]
    public bool isLoading;
    public bool doingOutro, isFinished;

    public bool dbgIsDone;

    public float dbgProgress;

    public AsyncOperation async_menu;

    void Awake()
    {
        Instance = this;
        LoadedFromIntro = true;

        QuickStats.Clear();
        Application.backgroundLoadingPriority = ThreadPriority.BelowNormal;
    }

    void LateUpdate()
    {
        if (!isLoading)
        {
            isLoading = true;
            StartCoroutine(CoLoad());
        }

        if (async_menu != null)
        {
            dbgIsDone = async_menu.isDone;
            dbgProgress = async_menu.progress;
        }
    }

    public IEnumerator CoLoad()
    {
        async_menu = SceneManager.LoadSceneAsync(1, LoadSceneMode.Single);
        // With activation held back, Unity's progress stops at 0.9 until activation is allowed,
        // which is why the loop below ends there.
        async_menu.allowSceneActivation = false;

        isLoading = true;

        // Waits until SharedLoader exists before touching its bar.
        while (SharedLoader.Instance == null)
        {
            Debug.Log("IntroLoader waiting on the SharedLoader instance");
            yield return new WaitForEndOfFrame();
        }

        if (async_menu != null)
        {
            while (async_menu.progress < 0.9f)
            {
                // For example, progress 0.456 gives a bar value of 46.
                float barTarget = Mathf.CeilToInt(async_menu.progress * 100f);
                SharedLoader.Instance.progressBar.value = barTarget;
                yield return new WaitForEndOfFrame();
            }
        }

        yield return new WaitForSeconds(1f);
        async_menu.allowSceneActivation = true;

        Scene newScene = SceneManager.GetSceneByBuildIndex(1);
        
        // Waits until the scene reports itself loaded before making it the active scene.
        while(!newScene.isLoaded)
        {
            yield return new WaitForEndOfFrame();
        }
        SceneManager.SetActiveScene(newScene);
    }
}
