/*
 * Shows how far one world group has got in a level type, as a label and an eased progress bar, and
 * passes clicks to the level select. refreshProgress resets the bar to zero and reads progress
 * from LevelManager. Update then eases the bar toward progress divided by maxProgress.
 */
using UnityEngine;

public class LevelButton : MonoBehaviour {
	[Header("Public Members")]
	public int myWorldGroup;
	public LevelType myType = LevelType.main;
	public int maxProgress = 20;
	public UILabel debugLabel;
	public UIProgressBar myProgressBar;
	public UIWidget selectionWidget;
	public UISprite icon;
	[Header("Debug (ReadOnly)")]
	public int cachedProgress;
	public void OnEnable(){
		refreshProgress ();
	}
	public void Select(bool inVal){
		selectionWidget.gameObject.SetActive (inVal);
	}
	public void refreshProgress(){
		myProgressBar.value = 0;
		cachedProgress = LevelManager.Instance.GetCompletionProgress (myWorldGroup, myType);
		// A maxProgress of zero or less means no cap, so the label shows the raw count and the
		// bar's target stays 0.
		if (maxProgress > 0) {
			debugLabel.text = Mathf.Clamp(cachedProgress, 0, maxProgress) + "/" + maxProgress;
		} else {
			debugLabel.text = cachedProgress + "/ :infinity:";
		}
	}

	public void Update(){
		float targetValue = maxProgress > 0 ? (float)cachedProgress / (float)maxProgress : 0f;
		// Each frame closes six times deltaTime of the remaining gap, so the bar slows as it nears
		// the target.
		myProgressBar.value += (targetValue - myProgressBar.value) * Time.deltaTime * 6f;
	}

	public void OnClick(){
		MenuManager.Instance.PreloadInterstitial ();
		SoundManager.Instance.PlaySound (SoundID.assrifle_empty);
		LevelSelect.Instance.LevelSelectButtonClicked (this);
	}
}
