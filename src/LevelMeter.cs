/*
 * Each frame shows the player's fractional progress through the current level on an eased bar, and
 * refreshes the level and XP labels only when they change.
 */
using UnityEngine;

public class LevelMeter : MonoBehaviour {
	[Header("Public Members")]
	public UIProgressBar myProgressBar;
	public UILabel myLabel;
	public bool openOnClick;
	public UILabel XPLabel;
	[Header("Debug (ReadOnly)")]
	public int lastKnownLevel = -1;
	public int lastKnownXP = -1;

	void Update () {
		float prevXPreq = Stats.XPRequiredForLevel( Stats.Instance.playerLevel );
		float nextXPreq = Stats.XPRequiredForLevel( Stats.Instance.playerLevel + 1 );
		float levelXPSpan = nextXPreq - prevXPreq;
		// For example, requirements of 100 and 300 with 200 XP give (200-100)/200 = 0.5.
		float levelProgress = (Stats.Instance.XP - prevXPreq) / levelXPSpan;

		// A drop in progress, as after a level-up, restarts the bar from empty instead of easing
		// it backwards.
		if (levelProgress < myProgressBar.value) {
			myProgressBar.value = 0;
		}
		myProgressBar.value += (levelProgress - myProgressBar.value) * Time.deltaTime * 2;

		if(Stats.Instance.playerLevel != lastKnownLevel){
			myLabel.text = "Lvl "+Stats.Instance.playerLevel;
		}
		if (XPLabel != null && Stats.Instance.XP != lastKnownXP) {
			XPLabel.text = string.Format("{0:#,##0}", Stats.Instance.XP);
		}

		// The -1 starting values force both labels to update on the first frame.
		lastKnownLevel = Stats.Instance.playerLevel;
		lastKnownXP = Stats.Instance.XP;
	}
}
