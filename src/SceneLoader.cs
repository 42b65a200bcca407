/*
 * Loads a level for LevelManager. For a world kept in an asset bundle it waits for the bundle
 * version info, then has AssetBundleLoadManager load the bundle, and reports a failed bundle through
 * the fail callback. It then unloads the previous world's scene when the world changes, loads the
 * new world's scene by name when it is not loaded yet, instantiates the level prefab and starts
 * it, and reports success through the ok callback. Each step shows in currentState, and
 * currentLoadedPercent follows targLoadPercent for the loading screen, the loading bullet and the
 * boot bar.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using System.Collections;

/// <summary>
/// Loads worlds and their levels, one at a time, and reports progress and errors to the loading
/// screens.
/// </summary>
public class SceneLoader : MonoBehaviour
{
    /// <summary>
    /// Called once the level has been instantiated and started.
    /// </summary>
    public delegate void CallbackFunction();

    /// <summary>
    /// Called with a readable reason when the level's asset bundle could not be loaded.
    /// </summary>
    public delegate void FailFunction(string inReason);

    public static SceneLoader Instance;

    /// <summary>
    /// How fast currentLoadedPercent moves toward targLoadPercent, in percent per unscaled second.
    /// </summary>
    [Header("Public Members")]
    public float percentPerSecond = 200f;

    [Header("Debug (ReadOnly)")]
    public bool isLoading;
    public LoadState currentState = LoadState.none;

    /// <summary>
    /// The shown progress, 0 to 100; it follows targLoadPercent a little behind.
    /// </summary>
    public float currentLoadedPercent;

    /// <summary>
    /// The progress reached by the load, 0 to 100.
    /// </summary>
    public float targLoadPercent;

    /// <summary>
    /// The prefab of the level being loaded or loaded last; the loading screen reads its bundle.
    /// </summary>
    public LevelBlob lastLoadedPrefab;

    /// <summary>
    /// The world scene this loader loaded last, and that world's bundle when it came from one.
    /// </summary>
    public string loadedSceneString = string.Empty;
    public string loadedBundleString = string.Empty;

    public void Awake()
    {
        if (Instance == null)
        {
            Instance = this;
        }
        else
        {
            gameObject.SetActive(false);
            return;
        }
    }

    public void Update()
    {
        currentLoadedPercent = Mathf.MoveTowards(currentLoadedPercent, targLoadPercent, percentPerSecond * Time.unscaledDeltaTime);
    }

    /// <summary>
    /// A message for the loading screen's error panel that explains why the bundle failed.
    /// </summary>
    public string GetErrorString(BundleState inState, string inBundleName)
    {
        switch (inState)
        {
            case BundleState.FAILED_NO_CONNECTION:
                return "No internet connection!\nConnect to the internet to download " + inBundleName + ".";
            case BundleState.FAILED_MOBILE_CONNECTION:
                return "Connect to Wi-Fi to download " + inBundleName + ".";
            case BundleState.FAILED_STORAGE_ERROR:
                return "Not enough free space to store " + inBundleName + ".\nFree some space and try again.";
            case BundleState.FAILED_INVALID_REQUEST:
                return "The download of " + inBundleName + " is unavailable or damaged.\nTry again later.";
            case BundleState.FAILED_DOWNLOAD_ERROR:
                return "The download of " + inBundleName + " failed.\nTry again.";
            default:
                return "Something went wrong while loading " + inBundleName + ".\nTry again later.";
        }
    }

    /// <summary>
    /// Runs the whole load of one level. A failed bundle ends the load in BUNDLE_LOADING_FAILED
    /// (the loading screen shows its error) and calls inFailFunction; otherwise the level is
    /// started, inCallFunction is called and the state returns to none.
    /// </summary>
    public IEnumerator CoLoadScene(LevelBlob inBlobPrefab, CallbackFunction inCallFunction, FailFunction inFailFunction)
    {
        isLoading = true;
        lastLoadedPrefab = inBlobPrefab;
        currentLoadedPercent = 0;
        targLoadPercent = 0;

        if (MenuManager.Instance != null)
        {
            if (inBlobPrefab.isDemo)
            {
                MenuManager.Instance.OnBackdropLoadingStarted(inBlobPrefab);
            }
            else
            {
                MenuManager.Instance.OnLevelLoadingStarted(inBlobPrefab);
            }
        }

        string sceneString = inBlobPrefab.GetSceneString;
        string bundleString = inBlobPrefab.GetBundleString;
        bool isAssetBundle = inBlobPrefab.GetIsAssetBundle;

        if (isAssetBundle)
        {
            currentState = LoadState.UPDATING_BUNDLES;
            targLoadPercent = 10;
            while (AssetBundleLoadManager.instance.GetBundleVersionStatus() == BundleVersionState.PENDING)
            {
                yield return null;
            }

            currentState = LoadState.LOADING_BUNDLE;
            Coroutine bundleLoad = StartCoroutine(AssetBundleLoadManager.instance.LoadAssetBundle(bundleString));
            while (AssetBundleLoadManager.instance.GetAssetBundleState(bundleString) == BundleState.PENDING)
            {
                targLoadPercent = 10 + 40 * Mathf.Clamp01(AssetBundleLoadManager.instance.GetAssetBundleDownloadProgress(bundleString));
                yield return null;
            }
            yield return bundleLoad;

            BundleState bundleState = AssetBundleLoadManager.instance.GetAssetBundleState(bundleString);
            if (bundleState != BundleState.SUCCESS)
            {
                currentState = LoadState.BUNDLE_LOADING_FAILED;
                isLoading = false;
                inFailFunction(GetErrorString(bundleState, bundleString));
                yield break;
            }

            currentState = LoadState.BUNDLE_LOADING_COMPLETE;
            targLoadPercent = 50;
            yield return null;
        }

        // A different world's scene (and its bundle) goes before the new one comes in.
        currentState = LoadState.UNLOADING_LEVEL;
        targLoadPercent = Mathf.Max(targLoadPercent, 55);
        if (loadedSceneString != string.Empty && loadedSceneString != sceneString)
        {
            if (SceneManager.GetSceneByName(loadedSceneString).isLoaded)
            {
                AsyncOperation unload = SceneManager.UnloadSceneAsync(loadedSceneString);
                while (!unload.isDone)
                {
                    yield return null;
                }
            }
            if (loadedBundleString != string.Empty && loadedBundleString != bundleString)
            {
                AssetBundleLoadManager.instance.CleanupAssetBundle(loadedBundleString, true);
            }
            loadedSceneString = string.Empty;
            loadedBundleString = string.Empty;
        }

        if (!SceneManager.GetSceneByName(sceneString).isLoaded)
        {
            AsyncOperation load = SceneManager.LoadSceneAsync(sceneString, LoadSceneMode.Additive);
            while (!load.isDone)
            {
                targLoadPercent = 60 + 30 * Mathf.Clamp01(load.progress / 0.9f);
                yield return null;
            }
        }
        loadedSceneString = sceneString;
        loadedBundleString = isAssetBundle ? bundleString : string.Empty;

        // The bar is allowed to catch up before the level starts.
        currentState = LoadState.LAUNCHING_LEVEL;
        targLoadPercent = 100;
        while (currentLoadedPercent < targLoadPercent)
        {
            yield return null;
        }

        inBlobPrefab.InstantiateIntoScene();

        inCallFunction();

        currentState = LoadState.none;
        isLoading = false;
    }
}
