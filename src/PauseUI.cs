/*
 * Runs the in-game pause screen and its message dialogs. Every entry point goes through
 * ManualStart, which refreshes the settings widgets and the icon, shows the requested panel and
 * plays the pause sound. ShowOK and ShowYesNo fill a generic panel and store callbacks; the button
 * handlers unpause first and then call the stored callback. The settings handlers write straight
 * to SettingsManager and the save data.
 */
using UnityEngine;
using System.Collections.Generic;

public class PauseUI : MonoBehaviour
{
	public static PauseUI Instance;
	
	[Header("Public Members")]
	public UIToggle leftHandToggle;
	public UILabel leftHandLabel;
	public UISlider sensitivitySlider;
	
	public UILabel dbg_currentLevelLabel;
	
	public IngameIAB IABWindow;
	
	// Various message panels
	[Header("Various Message types")]
	public GameObject panel_default;
	
	public List<GameObject> messageObjects;
	
	public List<UISprite> icons;
	
	[Header("Debug (ReadOnly)")]
	public bool gotoStoreOnExit;
	
	public void Awake()
	{
		// Each Awake overwrites Instance, so the most recently awakened PauseUI wins.
		Instance = this;
	}
	
	public void MusicCredit()
	{
		Application.OpenURL("http://www.incompetech.com");
	}
	
	
	[Header("Generic Panel Components")]
	public UILabel genericTitle;
	public UILabel genericBody;
	public UISprite genericIcon;
	public GameObject okButton;
	public GameObject yesButton;
	public GameObject noButton;
	

	public delegate void CallbackFunction();
	/// <summary>
	/// These callbacks stay stored after use, so one is replaced only when another Show call sets
	/// it.
	/// </summary>
	public CallbackFunction cachedOKFunction;
	public CallbackFunction cachedYesFunction;
	public CallbackFunction cachedNoFunction;

	
	/// <summary>
	/// An empty optionalIcon falls back to the exit icon. Callers that omit inGotoStoreOnExit reset
	/// the store flag to false.
	/// </summary>
	public void ManualStart(PausePanel inMessage = PausePanel.none, string optionalIcon = "", bool inGotoStoreOnExit = false)
	{
		if(QuickStats.isDebugBuild)
		{
			dbg_currentLevelLabel.text = LevelBlob.Instance.gameObject.name + "\n Use this when reporting level bugs!";
		}
		else
		{
			dbg_currentLevelLabel.text = string.Empty;
		}
		
		UpdateSettings();
		
		if(optionalIcon == string.Empty)
		{
			optionalIcon = IconEnumExtensions.spriteName(Icon.exit);
		}
		
		SetIcon(optionalIcon);
		
		EnablePanel(inMessage);
		
		gotoStoreOnExit = inGotoStoreOnExit;
			
		
		SoundManager.Instance.PlaySound(SoundID.paused);
	}
	
	public void ShowOK(string optionalIcon, string headerString, string bodyString, CallbackFunction okFunction)
	{
		ManualStart(PausePanel.generic, optionalIcon);
			
		okButton.SetActive(true);
		yesButton.SetActive(false);
		noButton.SetActive(false);
		
		genericTitle.text = headerString;
		genericBody.text = bodyString;
		
		cachedOKFunction = okFunction;
	}
	
	public void ShowYesNo(string optionalIcon, string headerString, string bodyString, CallbackFunction yesFunction, CallbackFunction noFunction)
	{
		ManualStart(PausePanel.generic, optionalIcon);
			
		okButton.SetActive(false);
		yesButton.SetActive(true);
		noButton.SetActive(true);
		
		genericTitle.text = headerString;
		genericBody.text = bodyString;
		
		cachedYesFunction = yesFunction;
		cachedNoFunction = noFunction;
	}
	
	public void ShowRatingMenu(CallbackFunction inOkFunction)
	{
		ManualStart(PausePanel.StarRating, string.Empty);
		cachedOKFunction = inOkFunction;
	}
	
	/// <summary>
	/// Unpauses before calling the callback, so the callback runs with the game already resumed.
	/// </summary>
	public void MessageOKFunction()
	{
		Debug.Log("CachedPause OK Function");
		UnPause();
		cachedOKFunction();
	}
	
	public void MessageYesFunction()
	{
		Debug.Log("CachedPause Yes Function");
		UnPause();
		cachedYesFunction();
	}
	
	public void MessageNoFunction()
	{
		Debug.Log("CachedPause No Function");
		UnPause();
		cachedNoFunction();
	}
	
	public void EnablePanel(PausePanel inMessage)
	{
		// The none value shows the default panel and hides every message panel.
		if(inMessage == PausePanel.none)
		{
			panel_default.gameObject.SetActive(true);
			
			foreach(GameObject g in messageObjects)
			{
				g.SetActive(false);
			}
			return;
		}
		
		panel_default.gameObject.SetActive(false);
		
		bool foundPanel = false;
		
		foreach(GameObject g in messageObjects)
		{
			// A panel matches when its GameObject name equals the enum name, ignoring case. Every
			// matching panel is shown and all others are hidden.
			if(g.name.ToLowerInvariant() == inMessage.ToString().ToLowerInvariant() || g.name == inMessage.ToString())
			{
				foundPanel = true;
				g.gameObject.SetActive(true);
			}
			else
			{
				g.SetActive(false);
			}
		}
		
		// If no panel matched, the default panel is shown, so the screen is never left empty.
		if(!foundPanel)
		{
			Debug.LogError("Couldn't find a panel with the name " + inMessage + "... Loading Default");
			panel_default.gameObject.SetActive(true);
		}
	}
	
	public void SetIcon(Icon inIcon)
	{
		string spriteName = IconEnumExtensions.spriteName(inIcon);
		SetIcon(spriteName);
	}
	
	public void SetIcon(string inString)
	{
		foreach(UISprite icon in icons)
		{
			icon.spriteName = inString;
		}
	}
	
	public void UpdateSettings()
	{
		leftHandToggle.value = SettingsManager.leftHanded;
		// The label names the opposite side: left-handed shows "Right", otherwise "Left".
		leftHandLabel.text = "Zoom Slider: " + (SettingsManager.leftHanded ? "Right" : "Left");
		sensitivitySlider.value = SaveDataManager.Instance.playerAnalytics.dragSensitivity;
	}
	
	public void OnToggleLeftHanded(UIToggle inToggle)
	{
		Debug.Log("Toggle Left Handed "+inToggle.value);
		
		if(inToggle.value)
		{
			SettingsManager.leftHanded = true;
		}
		else
		{
			SettingsManager.leftHanded = false;
		}
		
		Debug.Log("Updated Value "+SettingsManager.leftHanded);
	}
	
	public void OnUpdateSensitivity(UISlider inSlider)
	{
		SaveDataManager.Instance.playerAnalytics.dragSensitivity = inSlider.value;
	}
	
	public void UnPause()
	{
		CameraManager.Instance.UnPause();
		
		// Plays the same paused sound when resuming.
		SoundManager.Instance.PlaySound(SoundID.paused);
	}
	
	public void OnClickReallyExitYes()
	{
		if(gotoStoreOnExit)
		{
			// The shop request is queued only if a MenuManager exists; the return to the menu
			// happens either way.
			if(MenuManager.Instance != null)
				MenuManager.Instance.EnqueuePanelNextLoad(MenuPanel.PANEL_SHOP);
		}
		
		MenuManager.ReturnFromGame();
	}
	
	public void OnClickReallyExitNo()
	{
		UnPause();
	}
	
	public void OnClickPauseContinue()
	{
		UnPause();
	}
	
	public void OnClickDebugNo()
	{
		UnPause();
	}
	
	public void OnClickPauseExit()
	{
		ManualStart(PausePanel.reallyexit, IconEnumExtensions.spriteName(Icon.exit));
	}
}
