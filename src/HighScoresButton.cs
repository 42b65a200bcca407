/*
 * Shows one sub-panel at a time and steps to the next about every 2.2 seconds while enabled. When
 * tapped, it offers a popup in which every button leads to the login popup.
 */
using UnityEngine;
using System.Collections.Generic;

public class HighScoresButton : MonoBehaviour {

	public UIWidget mainWidget;
	public UIWidget disabledWidget;
	[Header("Debug (ReadOnly)")]
	public int panelState = 0;
	public float panelStartTimeStamp = 0f;
	public List<UIWidget> subPanels = new List<UIWidget>();
	[Header("Public Members")]
	public float duration = 3f;

	public void Awake()
	{
		SetState(0);
	}

	public void OnEnable()
	{	
		// The first step comes 1.1 s after enabling and then one every 2.2 s, until OnDisable
		// cancels it.
		InvokeRepeating("Invoked_Update", 1.1f, 2.2f);
	}

	// Stops the panel rotation when disabled
	public void OnDisable()
	{
		CancelInvoke();
	}

	public void IncState()
	{
		SetState(this.panelState + 1);
	}

	/// <summary>
	/// An index at or past the panel count wraps to 0, so with three panels a state of 3 becomes 0.
	/// A negative state hides every sub-panel, shows disabledWidget and halves mainWidget's
	/// opacity.
	/// </summary>
	public void SetState(int inState)
	{
		panelState = inState;

		if (panelState >= this.subPanels.Count)
			panelState = 0;

		for (int i = 0; i < this.subPanels.Count; ++i)
		{
			subPanels[i].gameObject.SetActive(i == this.panelState);
		}

		disabledWidget.gameObject.SetActive( panelState < 0);
		mainWidget.alpha = (panelState < 0 ? 0.5f : 1f);
		
		panelStartTimeStamp = Time.unscaledTime;
	}

	public void Invoked_Update()
	{
		IncState();
	}

	public void OnClick()
	{
		// Ignores taps while PopupManager has clicks blocked.
		if (PopupManager.cancelClicks)
			return;
		// All three buttons share Callback_OpenLoginScreen, so any choice opens the login popup.
		PopupManager.ShowGenericPopup("Google Play", "Log in first!\n[ff6600]10 free gold[-] for logging in!", 
		                              true, Callback_OpenLoginScreen, 
		                              false, Callback_OpenLoginScreen, 
		                              true, Callback_OpenLoginScreen,
		                              Icon.none, Icon.gold, PopupEyeCandy.none);
	}

	public void Callback_OpenLoginScreen()
	{
		PopupManager.Instance.ShowPopup_Login(Callback_Null);
	}

	public void Callback_Null()
	{
	}

}
