/*
 * Runs the menu UI as a singleton. SetPanel turns on the one panel object whose list index equals
 * the MenuPanel value and turns off the others, then sets the back button, top bar, weapon stage
 * and scene lighting to match. LevelManager callbacks switch between the loading and in-game
 * panels. ReturnFromGame unloads the level, steps GameState through LEVEL_RESET to MENU, shows the
 * queued panel, and then either preloads a backdrop level or starts the tutorial. The class also
 * keeps a list of ItemIcons that it ticks every frame and prunes when their objects are destroyed.
 */
using UnityEngine;
using System.Collections;
using System;
using TMPro;
using Com.Belbenix.GoogleAdsXPromoAndroid;
using System.Collections.Generic;
using Com.Belbenix.GameUtil;


public class MenuManager : MonoBehaviour {

	/// <summary>
	/// Awake assigns this without checking for an existing instance, so the MenuManager that wakes
	/// last becomes the instance.
	/// </summary>
	public static MenuManager Instance;
	public const float blinky_button_update_rate = 2.2f;

	public MenuPanel currentPanel;
	/// <summary>
	/// Each entry is indexed by the integer value of a MenuPanel. Null entries, a list shorter than
	/// NUM_PANELS, and entries past NUM_PANELS are all skipped.
	/// </summary>
	public List<GameObject> panels = new List<GameObject>();
	[Header("Public Members")]
	public Transform weaponStage;
	public UIRoot menuRoot;
	public UIWidget backdropPanel;
	public GameObject topBar;
	public UIWidget backButton;
	public bool testLoadBackdrop3ToFail = false;
	public GameObject interstitialWaitScreen;

	public GDPRScreen gdprWindow;
	public ShopScreen shopWindow;

	[Header("Debug (Readonly)")]
	public bool backdropHasAlreadyFailedOnce = false;
	public bool isFirstInst = true;
	public bool isFirstRun = true;

	/// <summary>
	/// The static ReturnFromGame reads this, and EnqueuePanelNextLoad writes it, so the panel
	/// chosen before a level starts is the one shown on return.
	/// </summary>
	public MenuPanel returnToThisPanel = MenuPanel.PANEL_INTRO;

	public GameObject tempLoadingPanel;

	private void FailSafe()
	{
		Debug.Log(AdMob_Manager.Instance.dependencyFailsafe);
		Debug.Log(AdMob_Manager.Instance.dependencyFailsafe2);
	}


	private void Awake()
	{
		// Sets the state to MENU and hides the GDPR window and every panel, so nothing is shown
		// until the first SetPanel call.
		Instance = this;
		GameState.SetState(GameMode.MENU);
		gdprWindow.gameObject.SetActive(false);
		DisableAllPanels();
	}


	public void ShowBackScreen()
	{
		Instance.SetPanel(MenuPanel.PANEL_BACKSCREEN);
	}


	public void CompileAdMobChanges()
	{
		String dependencycatcher = AdMob_Manager.Instance.dependencyFailsafe + AdMob_Manager.Instance.dependencyFailsafe2;
	}

	/// <summary>
	/// Called by levelmanager, to display loading screen
	/// </summary>
	/// <param name="inBlob"></param>
	public void OnLevelLoadingStarted(LevelBlob inBlob)
	{
		SetPanel(MenuPanel.PANEL_LOADING);
	}

	/// <summary>
	/// Called by levelmanager when load is successfully completed. Called by menu_testload, if initiated directly.
	/// </summary>
	public void OnLevelLoaded()
	{
		SetPanel(MenuPanel.PANEL_INGAME);
	}

	/// <summary>
	/// Called by levelmanager when load fails, or menu_testload, if initiated directly.
	/// </summary>
	/// <param name="failReason"></param>
	public void OnLevelLoadingFailed(String failReason)
	{
	}

	public void OnBackdropLoadingStarted(LevelBlob inBlob)
	{
	}

	[ContextMenu("BDL")]
	public void OnBackdropLoaded()
	{
		// The fade runs only while in menu mode and while the backdrop panel is active; otherwise
		// the backdrop stays as it is.
		if (GameState.isMenu)
		{
			if (backdropPanel.gameObject.activeSelf)
			{
				StartCoroutine(FadeBackdrop());
			}
		}
		else
		{
			Debug.Log("BackdropLoadingCallback - Current Mode is not menu - Backdrop Won't hide.");
		}
	}

	public void OnBackdropLoadingFailed(String failReason)
	{
		// On the first failure this resets the last played world to 0, saves analytics and
		// requests the backdrop preload again; later failures are ignored.
		if (!backdropHasAlreadyFailedOnce)
		{
			MenuManager.Instance.testLoadBackdrop3ToFail = false;
			backdropHasAlreadyFailedOnce = true;
			SaveDataManager.Instance.playerAnalytics.lastPlayedWorldID = 0;
			SaveDataManager.SaveAnalytics();
			LevelManager.Instance.PreloadLastPlayedLevelAsBackdrop();
		}
	}

	/// <summary>
	/// This is static so it can be called while no MenuManager exists. In that case it unloads the
	/// level, sets Time.timeScale back to 1 (slow motion or pause may have changed it) and reloads
	/// scene 0.
	/// </summary>
	public static void ReturnFromGame()
	{
		if (Instance != null)
		{
			Instance.inst_ReturnFromGame(Instance.returnToThisPanel);
		}
		else
		{
			LevelManager.Instance.UnloadCurrentLevelAndCleanup();
			Time.timeScale = 1.0f;
			UnityEngine.SceneManagement.SceneManager.LoadScene(0);
		}

	}

	public void EnqueuePanelNextLoad(MenuPanel inPanel)
	{
		returnToThisPanel = inPanel;
	}

	/// <summary>
	/// With the default NUM_PANELS, no panel index matches in SetPanel, so every panel is turned
	/// off.
	/// </summary>
	void inst_ReturnFromGame(MenuPanel inPanel = MenuPanel.NUM_PANELS)
	{
		LevelManager.StopIngameMusic();
		EnqueuePanelNextLoad(inPanel);

		LevelManager.Instance.UnloadCurrentLevelAndCleanup();		
		menuRoot.gameObject.SetActive(true);
		// The state goes through LEVEL_RESET and ends at MENU. CameraManager.LevelExit runs while
		// the state is still LEVEL_RESET.
		GameState.SetState(GameMode.LEVEL_RESET);
		if (CameraManager.Instance != null)
		{
			CameraManager.Instance.LevelExit();
		}


		GameState.SetState(GameMode.MENU);

		// quickBoot replaces the requested panel with QuickStats.overridePanel and skips the
		// backdrop preload.
		if (QuickStats.quickBoot == true)
		{
			SetPanel(QuickStats.overridePanel);
		}
		else
		{
			SetPanel(inPanel);
			// The backdrop preload is skipped while the SceneLoader is busy or while the
			// tutorial's first level is not yet done.
			if (SceneLoader.Instance.isLoading || !TutorialManager.AtLeast(TutState.doneFirstLevel))
			{
				Debug.Log("MenuManager.inst_ReturnFromGame: Already preloading, or about to load tutorial");
			}
			else
			{
				LevelManager.Instance.PreloadLastPlayedLevelAsBackdrop();
			}
		}

		// Players past the first tutorial level get the popup nag chain and the main music; other
		// players restart the tutorial.
		if (TutorialManager.AtLeast(TutState.doneFirstLevel))
		{
			InitNagChain();
			SoundManager.Instance.PlaySound(SoundID.music_main);
		}
		else
		{
			TutorialManager.Instance.ManualStart();
		}
		isFirstInst = false;
	}

	public void InitNagChain()
	{
		PopupChain.lastInstance.Nag();
	}

	public void ShowOrPreloadInterstitial()
	{
		// The wait screen is shown only when an interstitial is shown, and the next SetPanel call
		// hides it. When no ad is ready, this call only starts loading one.
		if (InterstitialReady) 
		{
			AdMob_Manager.Instance.ShowInterstitial(true);
			interstitialWaitScreen.gameObject.SetActive(true);
		}
		else
		{
			PreloadInterstitial();
		}
	}

	public void PreloadInterstitial()
	{
		if (!InterstitialReady)
		{
			AdMob_Manager.Instance.LoadInterstitial(false,false);
		}
	}

	public bool InterstitialReady
	{
		get
		{
			return AdMob_Manager.Instance.IntIsReady;
		}
	}

	public void Update()
	{
		// Destroyed icons are pruned before the loop below, so TweenUpdate is never called on a
		// destroyed icon.
		DeleteIcons(true);
		// Escape opens the back screen only on the intro panel, which is the one panel where
		// SetPanel hides the back button.
		if (!backButton.gameObject.activeSelf)
		{
			if (currentPanel == MenuPanel.PANEL_INTRO && Input.GetKeyDown(KeyCode.Escape))
			{
				ShowBackScreen();
			}
		}

		foreach (ItemIcon itm in iconsRequestingUpdates)
		{
			itm.TweenUpdate();
		}
	}

	public MenuPanel GetPanel()
	{
		return currentPanel;
	}

	public void DisableAllPanels()
	{
		for (int i = 0; i < (int)MenuPanel.NUM_PANELS; i++)
		{
			if (i < panels.Count && panels[i] != null)
			{
				panels[i].SetActive(false);
			}
		}
	}

	public void SetPanel(MenuPanel newPanel)
	{
		// Example: PANEL_WEAPON turns on the weapon stage and the panel at index
		// (int)PANEL_WEAPON, shows the back button and top bar, and turns the scene lighting off.
		GoogleAnalytics.Instance.LogScreen(newPanel.ToString());
		weaponStage.gameObject.SetActive(newPanel == MenuPanel.PANEL_WEAPON);
		interstitialWaitScreen.gameObject.SetActive(false);
		if (SceneLighting.lastInstance != null)
		{
			// Scene lighting is on only for the loading, intro and in-game panels.
			SceneLighting.lastInstance.gameObject.SetActive(newPanel == MenuPanel.PANEL_LOADING || newPanel == MenuPanel.PANEL_INTRO || newPanel == MenuPanel.PANEL_INGAME);
		}

		for (int i = 0; i < (int)MenuPanel.NUM_PANELS; i++)
		{
			if (i < panels.Count && panels[i] != null)
			{
				if ((int)newPanel == i)
				{
					panels[i].SetActive(true);
				}
				else
				{
					panels[i].SetActive(false);
				}
			}
		}

		currentPanel = newPanel;
		if (currentPanel == MenuPanel.PANEL_INTRO)
		{
			backButton.gameObject.SetActive(false);
		}
		else
		{
			backButton.gameObject.SetActive(true);
		}

		if (currentPanel == MenuPanel.PANEL_LOADING || currentPanel == MenuPanel.PANEL_INTRO)
		{
			topBar.gameObject.SetActive(false);
		}
		else
		{
			topBar.gameObject.SetActive(true);
		}

		// On the in-game panel, the menu root stays visible only in the INGAME or RANDOM camera
		// modes. This branch reads CameraManager.Instance without a null check.
		if (currentPanel == MenuPanel.PANEL_INGAME)
		{
			CamMode currentMode = CameraManager.Instance.currentMode;
			if (currentMode == CamMode.INGAME || currentMode == CamMode.RANDOM)
			{
				MenuManager.Instance.menuRoot.gameObject.SetActive(true);
			}
			else
			{
				MenuManager.Instance.menuRoot.gameObject.SetActive(false);
			}
		}
	}

	public IEnumerator FadeBackdrop()
	{
		// The alpha decays exponentially, losing a fraction 2·deltaTime each frame. For example,
		// at 60 fps alpha is multiplied by about 0.967 per frame, and going from 1 to 0.01 takes
		// about ln(100)/2 ≈ 2.3 s. Because the fade uses scaled time, it stalls while
		// Time.timeScale is 0.
		while (backdropPanel.alpha > 0.01f)
		{
			backdropPanel.alpha += (0 - backdropPanel.alpha) * Time.deltaTime * 2.0f;
			yield return new WaitForEndOfFrame();
		}
		backdropPanel.gameObject.SetActive(false);
		yield return null;
	}

	public void DeleteIcons(bool onlyMissing)
	{
		// The loop walks backwards so that RemoveAt does not shift entries that are still
		// unvisited. With onlyMissing true, it drops only destroyed (Unity-null) entries. With
		// onlyMissing false, it also destroys every live icon's object and empties the list.
		for (int i = iconsRequestingUpdates.Count-1; i >= 0; i--)
		{
			// The bound is checked again on each pass so the index stays in range if the list
			// shrinks during the loop.
			if (i < iconsRequestingUpdates.Count)
			{
				if (iconsRequestingUpdates[i] == null)
				{
					iconsRequestingUpdates.RemoveAt(i);
				}
				else
				{
					if (!onlyMissing)
					{
						DestroyImmediate(iconsRequestingUpdates[i].gameObject);
						iconsRequestingUpdates.RemoveAt(i);
					}
				}
			}
		}
	}

	public void RequestUpdates(ItemIcon inIcon)
	{
		// Duplicate registrations are rejected with an error, so each icon is ticked at most once
		// per frame.
		if (iconsRequestingUpdates.Contains(inIcon))
		{
			Debug.LogError("Icon " + inIcon.gameObject + " attempting to register for ticks one more more times.");
		}
		else
		{
			iconsRequestingUpdates.Add(inIcon);
		}
	}

	public List<ItemIcon> iconsRequestingUpdates = new List<ItemIcon>();
	public delegate void ButtonCallback();

	public void OnDisable()
	{
		// Disabling the manager destroys every registered icon object and clears the list.
		DeleteIcons(false);
	}
}
