/*
 * World and level picker built on a horizontally scrolling row of world panels. The current world
 * is kept in sync from both sides. Buttons call SelectWorld and then centre the scroll view on
 * that panel, while Update watches the centred panel and calls SelectWorld when it changes.
 * SelectWorld clamps the index, toggles the previous and next buttons and the selection boxes, and
 * refreshes button progress. Clicking a level button looks up the level for that button's saved
 * progress through LevelManager and shows it in the info widget.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class LevelSelect : MonoBehaviour
{
	public static LevelSelect Instance;
	[Header("Public Members")]
	public GameObject prevButton;
	public GameObject nextButton;
	public UIScrollView myScrollView;
	public List<GameObject> availablePanels;
	public List<UIWidget> selectionBoxes;
	public UIPanel debugPanel;
	public List<LevelButton> levelButtons0;
	public LevelInfoWidget levelInfoWidget;
	[Header("Debug (ReadOnly)")]
	public int currentWorld;
	public GameObject currentCentred;
	public GameObject lastCentred;
	public LevelButton lastSelectedButton;
	private bool fixedPositions;

	public LevelSelect ()
	{
	}

	public int maxWorlds {
		get {
			return LevelDetails.Instance.maxWorlds;
		}
	}
		
	private bool atMinimum {
		get {
			return this.currentWorld == 0;
		}
	}

	private bool atMaximum {
		get {
			return this.currentWorld == this.maxWorlds - 1;
		}
	}

	public void Awake ()
	{
		LevelSelect.Instance = this;
	}

	/// <summary>
	/// Reopening the screen reactivates every world panel, replays the last selected level button
	/// to refill the info widget, and jumps to the last played world. Clearing fixedPositions makes
	/// LateUpdate lay the panels out again.
	/// </summary>
	public void OnEnable ()
	{
		foreach (GameObject current in this.availablePanels) {
			current.SetActive (true);
		}
		if (this.lastSelectedButton != null) {
			this.lastSelectedButton.OnClick ();
		} else {
			// On first open the second button is used, so levelButtons0 needs at least two
			// entries.
			this.levelButtons0 [1].OnClick ();
		}
		this.currentWorld = SaveDataManager.Instance.playerAnalytics.lastPlayedWorldID;
		this.fixedPositions = false;
		this.SelectWorld (this.currentWorld);
		this.myScrollView.GetComponent<UICenterOnChild> ().CenterOn (this.availablePanels [this.currentWorld].transform);
	}

	public void OnDisable ()
	{
		this.fixedPositions = false;
	}

	public void OnClickWorldNext ()
	{
		this.SelectWorld (this.currentWorld + 1);
		this.myScrollView.centerOnChild.CenterOn (this.availablePanels [this.currentWorld].transform);
	}

	public void OnClickWorldPrevious ()
	{
		this.SelectWorld (this.currentWorld - 1);
		this.myScrollView.centerOnChild.CenterOn (this.availablePanels [this.currentWorld].transform);
	}

	public void SelectWorld (int inWorld)
	{
		this.currentWorld = inWorld;
		// Clamps into range: with maxWorlds 3, input 5 becomes 2 and -1 becomes 0.
		if (this.currentWorld < 0) {
			this.currentWorld = 0;
		}
		if (this.currentWorld >= this.maxWorlds) {
			this.currentWorld = this.maxWorlds - 1;
		}
		this.RefreshButtons ();
		// DebugLevelSelect.Instance is used unchecked and must exist.
		DebugLevelSelect.Instance.Refresh ();
		for (int i = 0; i < this.selectionBoxes.Count; i++) {
			this.selectionBoxes [i].enabled = (i == this.currentWorld);
		}
		foreach (LevelButton current in this.levelButtons0) {
			current.refreshProgress ();
		}
	}

	public void RefreshButtons ()
	{
		this.prevButton.gameObject.SetActive (!this.atMinimum);
		this.nextButton.gameObject.SetActive (!this.atMaximum);
	}

	public void LevelSelectButtonClicked (LevelButton inButton)
	{
		// Highlights only the clicked button, then shows the level its group and type would load
		// at current progress, with minimum stats cached for that progress.
		this.lastSelectedButton = inButton;
		foreach (LevelButton current in this.levelButtons0) {
			current.selectionWidget.gameObject.SetActive (current == inButton);
		}
		int completionProgress = LevelManager.Instance.GetCompletionProgress (inButton.myWorldGroup, inButton.myType);
		LevelBlob levelForProgress = LevelManager.Instance.GetLevelForProgress (inButton.myWorldGroup, inButton.myType, completionProgress);
		levelForProgress.CacheDefactoMinStats (inButton.myType, completionProgress);
		this.levelInfoWidget.ManualStart (inButton, levelForProgress, inButton.myType);
	}

	public void LevelDebug ()
	{
		this.debugPanel.gameObject.SetActive (!this.debugPanel.gameObject.activeSelf);
	}

	public void SelectWorld0 ()
	{
		this.SelectWorld (0);
		this.myScrollView.centerOnChild.CenterOn (this.availablePanels [0].transform);
	}

	public void SelectWorld1 ()
	{
		this.SelectWorld (1);
		this.myScrollView.centerOnChild.CenterOn (this.availablePanels [1].transform);
	}

	public void SelectWorld2 ()
	{
		this.SelectWorld (2);
		this.myScrollView.centerOnChild.CenterOn (this.availablePanels [2].transform);
	}

	public void LateUpdate ()
	{
		if (!this.fixedPositions) {
			this.fixedPositions = true;
			for (int i = 1; i < this.availablePanels.Count; i++) {
				// Runs once per enable and places each panel one panel width right of the previous
				// one; with width 1024, panel 2 sits 2048 right of panel 0.
				this.availablePanels [i].transform.localPosition = this.availablePanels [i - 1].transform.localPosition + Vector3.right * (float)this.availablePanels [0].GetComponent<UIWidget> ().width;
			}
		}
	}

	public void Update ()
	{
		// Swiping changes the centred panel, and the world follows it; a centred object not found
		// in availablePanels selects world 0.
		this.currentCentred = this.myScrollView.centerOnChild.centeredObject;
		if (this.currentCentred != this.lastCentred && this.currentCentred != null) {
			int centredWorld = this.availablePanels.IndexOf (this.currentCentred);
			if (centredWorld < 0) {
				centredWorld = 0;
			}
			this.SelectWorld (centredWorld);
		}
		this.lastCentred = this.currentCentred;
	}
}
