/*
 * Singleton that switches the shared camera between modes (random, intro, ingame, bullet, won,
 * lost). It does this by enabling each mode's CameraBase and UI panel and disabling the rest.
 * SetMode is the single path for mode changes, and most public methods call into it. Win and loss
 * are requested through pending flags, which Update applies only while in INGAME mode. Pause and
 * UnPause detach the active camera and later restore its parent and local pose from stored fields,
 * so they must be called in pairs.
 */
using UnityEngine;
using UnityEngine.Rendering;

public class CameraManager : MonoBehaviour 
{
    public CamMode currentMode;
	public static CameraManager Instance;
    public bool hasAlertStarted = false;
    /// <summary>
    /// The timer music replaces the sunny-day music only on the first call; later calls change
    /// nothing until Cleanup clears hasAlertStarted.
    /// </summary>
    public void StartAlert()
    {
        if (!TutorialManager.AtLeast(TutState.doneFirstLevel))
        {
        }
        if (!hasAlertStarted)
        {
            SoundManager.Instance.StopAll(SoundID.music_sunnyday);
            SoundManager.Instance.PlaySound(SoundID.music_timer);
        }
        hasAlertStarted = true;
    }
    [Header("Public Members")]
    public GameObject myUIRoot;
	public Camera myCamera;

    public RandomFocusCamera cam_random;
    public IntroCamera cam_intro;
    public IngameCamera cam_ingame;
	public BulletCamera cam_bullet;

    public UIPanel panel_notpaused;
    public UIPanel panel_paused;

	public UIPanel panel_shared;
	public UIPanel panel_random;
    public UIPanel panel_intro;
    public UIPanel panel_ingame;
	public UIPanel panel_bullet;
	public UIPanel panel_won;
	public UIPanel panel_lost;

	[Header("Debug (ReadOnly)")]
	public bool pendingSwitchToFailMode = false;
	public bool pendingSwitchToCompletionMode = false;

	
	/// <summary>
	/// SetMode runs here, so every camera and panel reference must already be assigned in the scene
	/// before Awake.
	/// </summary>
	public void Awake()
	{
		Instance = this;
		SetMode (CamMode.UNSET);
	}

	/// <summary>
	/// Null until some CameraBase has run ManualStart; after that it is the shared myCamera.
	/// </summary>
	public Camera activeCamera
	{
		get{
            if (activeCameraBase == null)
            {
                return null;
            }
			return activeCameraBase.myCamera;
		}
	}
	public CameraBase activeCameraBase;
	public void Update()
	{
		// In game the camera is always on. In menus it follows the panel's ShouldShowcamera,
		// except on the weapon panel with Tier1 graphics, where it is off. With no MenuManager it
		// stays on.
		if (GameState.anyInGame)
		{
			myCamera.enabled = true;

			if (this.currentMode == CamMode.INGAME)
			{
				CheckPendingFailOrCompletion();
			}
		}
        else if(MenuManager.Instance)
        {
            MenuPanel currentPanel = MenuManager.Instance.GetPanel();

            bool shouldenable = currentPanel.ShouldShowcamera();
            if (currentPanel == MenuPanel.PANEL_WEAPON)
            {
                if (Graphics.activeTier == GraphicsTier.Tier1)
                {
                    shouldenable = false;
                }
            }


            myCamera.enabled = shouldenable;
        }
        else
        {
            myCamera.enabled = true;
        }
	}

	public void SetActiveCameraBase(CameraBase inBase)
	{
        activeCameraBase = inBase;
		// The camera follows the controller's transform, so deactivating that controller's object
		// also deactivates the camera.
		myCamera.transform.parent = inBase.GetCameraParent();
	}

	public void SetMode(CamMode inMode)
	{
        currentMode = inMode;
        // UI root is hidden only for UNSET and RANDOM.
        myUIRoot.gameObject.SetActive(inMode != CamMode.UNSET & inMode != CamMode.RANDOM);
        if (MenuManager.Instance != null && (GameState.anyInGame))
        {
            MenuManager.Instance.SetPanel(MenuPanel.PANEL_INGAME);
        }
		if (inMode == CamMode.RANDOM)
		{
			// ManualStart runs before SetActive, so the camera is reparented and registered before
			// the controller's object wakes. The same order holds for the intro, ingame and bullet
			// cameras.
			cam_random.ManualStart().gameObject.SetActive (true);
			panel_random.gameObject.SetActive (true);
		} 
		else 
		{
			cam_random.gameObject.SetActive (false);
			panel_random.gameObject.SetActive (false);
		}

		if (inMode == CamMode.INTRO)
		{
			cam_intro.ManualStart().gameObject.SetActive (true);
			panel_intro.gameObject.SetActive (true);
		} 
		else 
		{
			cam_intro.gameObject.SetActive (false);
			panel_intro.gameObject.SetActive (false);
		}


		if (inMode == CamMode.INGAME)
		{
			cam_ingame.ManualStart().gameObject.SetActive (true);
			panel_ingame.gameObject.SetActive (true);
            // Each entry into INGAME, including the return from bullet time, clears MotionManager.
            MotionManager.Instance.ClearAll();
		} 
		else 
		{
			cam_ingame.gameObject.SetActive (false);
			panel_ingame.gameObject.SetActive (false);
		}

        if (inMode == CamMode.BULLET)
		{
			cam_bullet.ManualStart().gameObject.SetActive (true);
			panel_bullet.gameObject.SetActive (true);
		} 
		else 
		{
			cam_bullet.gameObject.SetActive (false);
			panel_bullet.gameObject.SetActive (false);
		}

		if (inMode == CamMode.WON)
		{
			panel_won.GetComponent<WinLosePanel> ().ManualSetup (true);
			panel_won.gameObject.SetActive (true);
            // The ingame camera object was deactivated above, and the camera may be its child.
            // Moving the camera under the manager takes it out of that inactive hierarchy. LOST
            // does the same.
            myCamera.transform.parent = this.transform;
        } 
		else 
		{
		}

		if (inMode == CamMode.LOST)
		{
			panel_lost.GetComponent<WinLosePanel> ().ManualSetup (true);
			panel_lost.gameObject.SetActive (true);
            myCamera.transform.parent = this.transform;
        } 
		else 
		{
		}



		// WON and LOST panels are never hidden when switching between each other; only other modes
		// hide both.
		if ( (inMode != CamMode.WON) && (inMode != CamMode.LOST))
		{
			panel_won.gameObject.SetActive (false);
			panel_lost.gameObject.SetActive (false);
		}

        // The shared panel is shown in INGAME and BULLET only. Every SetMode also resets to the
        // not-paused panels, so a mode change while paused hides the pause UI.
        panel_shared.gameObject.SetActive(inMode == CamMode.INGAME || inMode == CamMode.BULLET);
        panel_notpaused.gameObject.SetActive(true);
        panel_paused.gameObject.SetActive(false);
    }


	public void DoBulletTime(DamageTaker source, DamageTaker target, Vector3 sourcePoint, Vector3 targetPoint, Transform muzzleForward, bool inHeadshot, float whichSide)
	{
		// The mode is set first, so cam_bullet is started and active before it receives the shot.
		SetMode (CamMode.BULLET);
		cam_bullet.DoBulletTime (source, target, sourcePoint, targetPoint, muzzleForward, inHeadshot, whichSide);
	}

	/// <summary>
	/// A flag set during bullet time waits until the mode is INGAME again. If both flags are set,
	/// both run in this call, WON then LOST, ending in LOST.
	/// </summary>
	public void CheckPendingFailOrCompletion()
	{
        if (this.currentMode == CamMode.INGAME)
        {
            if (pendingSwitchToCompletionMode)
            {
                pendingSwitchToCompletionMode = false;
                SetMode(CamMode.WON);
            }


            if (pendingSwitchToFailMode)
            {
                pendingSwitchToFailMode = false;
                SetMode(CamMode.LOST);
            }
        }
    }

	public void BulletTimeFinished()
	{
        Instance.SetMode(CamMode.INGAME);
	}

	public void LevelExit()
	{
        SetMode(CamMode.RETURNINGTOMENUFROMINGAME);
	}

    public void CheckExistingStates()
    {
    }

	/// <summary>
	/// Flags are only consumed by CheckPendingFailOrCompletion, which runs each frame from Update
	/// while in game.
	/// </summary>
	public void SetPendingFail()
	{
        CheckExistingStates();
        pendingSwitchToFailMode = true;
		
	}

	public void SetPendingCompletion()
	{
        CheckExistingStates();
        pendingSwitchToCompletionMode = true;
		
	}

	public void sel_DoIngameBehaviour()
	{
		// A preview-only intro biped is hidden when play begins, and the instruction text is
		// marked for refresh.
		if (LevelBlob.Instance.introBiped != null)
		{
			LevelBlob.Instance.instructionStringDirty = true;
            if (LevelBlob.Instance.introBiped.myPreviewType == PreviewType.previewOnly)
            {
                LevelBlob.Instance.introBiped.gameObject.SetActive(false);
            }
		}
		SetMode (CamMode.INGAME);
	}

	public void sel_DoRandomBehaviour()
	{
		SetMode (CamMode.RANDOM);
	}

	public void sel_DoIntroBehaviour()
	{
		SetMode (CamMode.INTRO);
	}

	/// <summary>
	/// Per-level stats and challenge data are reset first. Menus get the random camera. A finished
	/// first level gets the intro camera. The first level skips the intro and starts play with the
	/// drag tutorial step.
	/// </summary>
	public void LoadingComplete()
	{
        Stats.Instance.didLevelUpAlready = false;
        ChallengeManager.Instance.ClearPerLevelChallengeData();
        Debug.Log("CameraManager.LoadingComplete()");
		if (GameState.isMenu )
		{
			sel_DoRandomBehaviour ();
		} 
		else 
		{
			if (TutorialManager.AtLeast(TutState.doneFirstLevel))
			{
				sel_DoIntroBehaviour ();
			} 
			else 
			{
				SoundManager.Instance.PlaySound(SoundID.music_sunnyday);
				TutorialManager.currentState = TutState.howTodrag;
				IngameUI.mustUpdateLeftHandedness = true;
				sel_DoIngameBehaviour ();
			}
		}
	}

	public void SwitchWeapon()
	{
        if (cam_ingame != null)
        {
            cam_ingame.SwitchWeapon();
        }
    }

	/// <summary>
	/// Returns the manager to its start state: weapon slots reset, the alert can play again, and
	/// the mode is UNSET.
	/// </summary>
	public void Cleanup()
	{
        if (cam_ingame != null)
        {
            cam_ingame.ResetWeaponSlots();
        }
        Instance.hasAlertStarted = false;
		SetMode ( CamMode.UNSET	);
	}

    public void Pause(PausePanel inMessage = PausePanel.none, string optionalIcon = "")
    {
        // An empty optionalIcon, which is the default, becomes the exit icon.
        if (optionalIcon == string.Empty)
            optionalIcon = Icon.exit.spriteName();
        GameState.Pause(true);


        // Needs an active camera, or activeCamera is null and this throws. The camera's parent and
        // local pose are saved, then it is detached to world space. UnPause restores them, so the
        // two calls must pair.
        lastCameraParent = activeCamera.transform.parent;
        lastCameraPos = activeCamera.transform.localPosition;
        lastCameraRot = activeCamera.transform.localRotation;
        activeCamera.transform.parent = null;



        panel_notpaused.gameObject.SetActive(false);
        panel_paused.gameObject.SetActive(true);

        PauseUI.Instance.ManualStart(inMessage, optionalIcon);
    }
    public Transform lastCameraParent;
    public Vector3 lastCameraPos;
    public Quaternion lastCameraRot;
    public void UnPause()
    {
        activeCamera.transform.parent = lastCameraParent;
        activeCamera.transform.localPosition = lastCameraPos;
        activeCamera.transform.localRotation = lastCameraRot;


        GameState.Pause(false);
        panel_paused.gameObject.SetActive(false);
        panel_notpaused.gameObject.SetActive(true);
        
    }
}
