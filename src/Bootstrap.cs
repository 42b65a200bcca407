/*
 * Coordinates startup. The first Bootstrap becomes Instance and any later one deactivates itself.
 * A normal boot waits for the managers, may preload the last level as a backdrop, and polls for
 * save data, secure time and level readiness while driving the preload bar from 50% to 100%. It
 * then fades the loader, waits for the GDPR screen, starts rewards, sets BootstrapFinished and
 * returns to the menu. With autoLoad set, Co_MiniLoad instead loads that level or the tutorial
 * directly after readiness.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class Bootstrap : MonoBehaviour
{
    public static bool TimeAndLevelFinished;
    public static bool BootstrapFinished = false;

    public static Bootstrap Instance;
    public static Bootstrap testInstance;

    [Header("Public Members (test only)")]
    public LevelBlob autoLoad;

    public LevelType autoLoadType = LevelType.main;

    [Header("Debug(ReadOnly)")]

    public bool savesready;
    public bool secureTimeReady;
    public bool levelLoadingReady;

    /// <summary>
    /// Reading this property also refreshes the three debug fields. The level counts as ready
    /// before doneFirstLevel, on a quick boot, or once a CameraManager exists.
    /// </summary>
    public bool levelAndSecureTimeReady
    {
        get
        {
            savesready = SaveDataManager.dataHasLoaded;
            secureTimeReady = TimeManager.secureTimeManagerReady;
            bool quickBootLevelReady = (!TutorialManager.AtLeast(TutState.doneFirstLevel)) || QuickStats.quickBoot || CameraManager.Instance != null;

            levelLoadingReady = quickBootLevelReady;

            return savesready && secureTimeReady && levelLoadingReady;
        }
    }



    // Use this for initialization
    void Awake()
    {
        // A test load does not claim Instance.
        if (autoLoad != null && Instance == null)
        {
            testInstance = this;
            StartCoroutine(Co_MiniLoad());
            return;
        }

        if (Instance == null)
        {
            Instance = this;
        }
        else
        {
            gameObject.SetActive(false);
            return;
        }

        Application.targetFrameRate = 60;

        SharedLoader.SetPreloadPercent(0.5f);

        StartCoroutine(WaitForLoading());
    }

    public IEnumerator WaitForLoading()
    {
        if (!QuickStats.quickBoot)
        {
            while (LevelManager.Instance == null || TutorialManager.Instance == null)
            {
                yield return new WaitForEndOfFrame();
            }

            // Only players past the first level get the last played level as a backdrop.
            if (TutorialManager.AtLeast(TutState.doneFirstLevel))
            {
                LevelManager.Instance.PreloadLastPlayedLevelAsBackdrop();
            }
        }


        while (!levelAndSecureTimeReady)
        {
            yield return new WaitForEndOfFrame();
            // Maps scene load into the second half of the bar: 40% loaded gives 0.5 + 0.4 × 0.5 =
            // 0.7.
            SharedLoader.SetPreloadPercent(0.5f + SceneLoader.Instance.currentLoadedPercent / 100f * 0.5f);
        }

        // Waits three frames and then 0.2 s of real time, which is unaffected by timeScale, before
        // fading the loader.
        yield return new WaitForEndOfFrame();
        yield return new WaitForEndOfFrame();
        yield return new WaitForEndOfFrame();

        yield return new WaitForSecondsRealtime(0.2f);

        SharedLoader.FadeOut();

        MenuManager.Instance.gdprWindow.ManualStartIfRequired();

        // Boot stalls here until the GDPR screen reports it has shown.
        while (!GDPRScreen.hasShown)
        {
            yield return new WaitForEndOfFrame();
        }

        RewardManager.Instance.ManualStart();

        BootstrapFinished = true;

        MenuManager.ReturnFromGame();

        // The incremented count is sent as the event value, so the third load logs 3.
        SaveDataManager.Instance.playerAnalytics.numTimesLoaded++;
        GoogleAnalytics.Instance.LogEvent("Stats", "TimesLoaded", string.Empty, SaveDataManager.Instance.playerAnalytics.numTimesLoaded);

    }

    public IEnumerator Co_MiniLoad()
    {
        while (!levelAndSecureTimeReady)
        {
            yield return new WaitForEndOfFrame();
            SharedLoader.SetPreloadPercent(0.5f + SceneLoader.Instance.currentLoadedPercent / 100f * 0.5f);
        }

        yield return new WaitForEndOfFrame();
        yield return new WaitForEndOfFrame();
        yield return new WaitForEndOfFrame();

        BootstrapFinished = true;

        if (autoLoadType == LevelType.tutorial)
        {
            TutorialManager.Instance.ManualStart();
        }
        else
        {
            LevelManager.Instance.LoadLevelPrefab(autoLoad, autoLoadType);
        }



        //waiting for levelblob to init
        while (LevelBlob.Instance == null)
        {
            yield return new WaitForEndOfFrame();
        }
    }

    void OnApplicationFocus(bool focus)
    {
        // OnApplicationFocus fires on both gaining and losing focus; saving happens in either
        // case, but only after boot has finished.
        if (BootstrapFinished)
        {
            SaveDataManager.Instance.SaveData();
            PlayerPrefs.Save();
        }

    }
}
