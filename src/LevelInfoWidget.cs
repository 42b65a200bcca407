/*
 * Fills a level detail panel for a chosen button, blob and level type, then launches the level.
 * ManualStart caches those three inputs, and play, play_upgrade and playUnrestricted read them
 * later, so it must run first. It checks the two active weapons against the blob's minimum stats,
 * tints and labels each stat, and picks which of the play, play-anyway, disabled and upgrade
 * buttons to show. play checks energy and may show a replay popup before playUnrestricted spends
 * energy, loads the level and logs analytics events.
 */
using UnityEngine;

public class LevelInfoWidget : MonoBehaviour {
	[Header("Public Members")]
	public UISprite mySprite;
	public UILabel titleLabel;
	public UILabel progressLabel;
	public UILabel XPLabel;

	public GameObject playButton;
	public UISprite playButtonIcon;
	public GameObject playAnywayButton;
	public GameObject playDisabledButton;
	public GameObject upgradeButton;

	public UIWidget warningArea;
	public UILabel warningLabel;

	public UISprite damageSprite;
	public UISprite speedSprite;
	public UISprite rangeSprite;
	public UILabel damageLabel;
	public UILabel speedLabel;
	public UILabel rangeLabel;

	[Header("Debug (ReadOnly)")]
	public LevelButton cachedButton;
	public LevelBlob cachedBlob;
	public LevelType cachedType;

	public bool didShowLevelRepeatWarning = false;
	/// <summary>
	/// Truncates each weapon's actual stat to int and returns the larger; ties return that shared
	/// value.
	/// </summary>
	public int highest( Weapon weap0, Weapon weap1, WeaponStat inStat ){
		int stat0 = (int)weap0.ValueForStat (inStat, StatType.ACTUAL);
		int stat1 = (int)weap1.ValueForStat (inStat, StatType.ACTUAL);
		return (stat0 > stat1 ? stat0 : stat1);
	}

	public void ManualStart( LevelButton inButton, LevelBlob inBlob, LevelType inType ){
		cachedButton = inButton;
		cachedBlob = inBlob;
		cachedType = inType;
		// Progress is read for the passed type, which may differ from the button's own myType.
		int prog = LevelManager.Instance.GetCompletionProgress(cachedButton.myWorldGroup, inType);
		int maxProg = cachedButton.maxProgress;
		switch (inType) {
		case LevelType.main :{
				titleLabel.text = "Main Mission";
				progressLabel.text = prog + " of " + maxProg;
				// Main and boss show progress against the button's cap, training types against an
				// infinity marker, and boss uses XP reward tier 3 instead of 1.
				mySprite.spriteName = Icon.silver.spriteName();
				XPLabel.text = string.Empty + Stats.XPRewardTier(1);
			}break;
		case LevelType.sniper:{
				titleLabel.text = "Sniper Training";
				progressLabel.text = prog + " of :infinity:";
				mySprite.spriteName = Icon.sniper.spriteName();
				XPLabel.text = string.Empty + Stats.XPRewardTier(1);
			}break;
		case LevelType.rifle:{
				titleLabel.text = "Assault Training";
				progressLabel.text = prog + " of :infinity:";
				mySprite.spriteName = Icon.rifle.spriteName();
				XPLabel.text = string.Empty + Stats.XPRewardTier(1);
			}break;
		case LevelType.boss:{
				titleLabel.text = "Boss Missions";
				progressLabel.text = prog + " of " + maxProg;
				mySprite.spriteName = Icon.skullCrossed.spriteName();
				XPLabel.text = string.Empty + Stats.XPRewardTier(3);
			}break;
		default:{
				titleLabel.text = "unknown mission type!";
			}break;
		}
		// Both equipped weapons are checked. A stat counts as met when either weapon reaches the
		// blob's minimum using its actual values.
		Weapon weap0 = WeaponDetails.Instance.activeWeaponPrefab (0);
		Weapon weap1 = WeaponDetails.Instance.activeWeaponPrefab (1);

		//getting min stat assessments
		bool dmg = cachedBlob.cachedMinStats.isStatSatisfied( weap0, WeaponStat.damage, StatType.ACTUAL ) || cachedBlob.cachedMinStats.isStatSatisfied( weap1, WeaponStat.damage, StatType.ACTUAL );
		bool spd = cachedBlob.cachedMinStats.isStatSatisfied( weap0, WeaponStat.speed, StatType.ACTUAL ) || cachedBlob.cachedMinStats.isStatSatisfied( weap1, WeaponStat.speed, StatType.ACTUAL );
		bool rng = cachedBlob.cachedMinStats.isStatSatisfied( weap0, WeaponStat.range, StatType.ACTUAL ) || cachedBlob.cachedMinStats.isStatSatisfied( weap1, WeaponStat.range, StatType.ACTUAL );

		//color stats accordingly
		damageSprite.color = dmg ? Color.black : Color.red;
		speedSprite.color = spd ? Color.black : Color.red;
		rangeSprite.color = rng ? Color.black : Color.red;

		//update labels
		float dmgStatCache = highest ( weap0, weap1, WeaponStat.damage );
		// Shows best value over minimum, with an NGUI colour tag when unmet, for example best
		// damage 40 against minimum 55 gives a red "40 / 55".
		damageLabel.text = (dmg ? string.Empty : "[FF2200]" ) + dmgStatCache + " / "+cachedBlob.cachedMinStats.minDamage;
		float rngStatCache = highest ( weap0, weap1, WeaponStat.range );
		rangeLabel.text = (rng ? string.Empty : "[FF2200]")+rngStatCache+" /  "+cachedBlob.cachedMinStats.minRange;
		float spdStatCache = highest ( weap0, weap1, WeaponStat.speed );
		speedLabel.text = (spd ? string.Empty : "[FF2200]") +spdStatCache + " / "+cachedBlob.cachedMinStats.minSpeed;
		
		// Unless LeftShift is held, met stats swap their numbers for the :halftick: marker, so
		// holding it keeps the raw figures visible.
		if (!Input.GetKey(KeyCode.LeftShift)) {
			if(dmg){ damageLabel.text = ":halftick:"; }
			if(rng){ rangeLabel.text = ":halftick:"; }
			if(spd){ speedLabel.text = ":halftick:"; }
		}
		
		//pass themed button icon
		playButtonIcon.spriteName = cachedButton.icon.spriteName;

		// The overall gate comes from CacheDefactoMinStats for this type and progress, checked
		// against both weapons together, not from the three per-stat flags above.
		bool meetsStat = cachedBlob.CacheDefactoMinStats(cachedType, prog).isSatisfied(weap0, weap1, StatType.ACTUAL);

		//set button states
		if (meetsStat) {
			playButton.gameObject.SetActive(true);
			playAnywayButton.gameObject.SetActive(false);
			playDisabledButton.gameObject.SetActive(false);
			upgradeButton.gameObject.SetActive(false);

			warningLabel.gameObject.SetActive(false);
			warningArea.gameObject.SetActive(false);
			// When the gate passes, the red tints set above are reset to black.
			damageSprite.color = Color.black;
			speedSprite.color = Color.black;
			rangeSprite.color = Color.black;
			warningLabel.text = string.Empty;
		} else {

			// Boss levels block play: only the first unmet stat, in damage, speed, range order, is
			// named as required. If none of the three flags is false, the label keeps its previous
			// text.
			if(cachedType == LevelType.boss){
				if(!dmg){ warningLabel.text = ("[ff6600]A weapon with at least [ffffff]"+cachedBlob.cachedMinStats.minDamage+"[-] damage is required!"); }
				else if(!spd){ warningLabel.text = ("[ff6600]A weapon with at least [ffffff]"+cachedBlob.cachedMinStats.minSpeed+"[-] speed is required!"); }
				else if(!rng){ warningLabel.text = ("[ff6600]A weapon with at least [ffffff]"+cachedBlob.cachedMinStats.minRange+"[-] range is required!"); }

				playButton.gameObject.SetActive(false);
				playAnywayButton.gameObject.SetActive(false);
				playDisabledButton.gameObject.SetActive(true);
				upgradeButton.gameObject.SetActive(true);
			}
			// Main and training levels only suggest the stat and offer play anyway alongside
			// upgrade.
			if(cachedType == LevelType.main || cachedType == LevelType.rifle || cachedType == LevelType.sniper){
				if(!dmg){ warningLabel.text = ("[ff6600]A weapon with at least [ffffff]"+cachedBlob.cachedMinStats.minDamage+"[-] damage is suggested!"); }
				else if(!spd){ warningLabel.text = ("[ff6600]A weapon with at least [ffffff]"+cachedBlob.cachedMinStats.minSpeed+"[-] speed is suggested!"); }
				else if(!rng){ warningLabel.text = ("[ff6600]A weapon with at least [ffffff]"+cachedBlob.cachedMinStats.minRange+"[-] range is suggested!"); }

				playButton.gameObject.SetActive(false);
				playAnywayButton.gameObject.SetActive(true);
				playDisabledButton.gameObject.SetActive(false);
				upgradeButton.gameObject.SetActive(true);
			}
			// For a type matched by neither branch, the buttons keep their earlier states but the
			// warning area is still shown.
			warningArea.gameObject.SetActive(true);
			warningLabel.gameObject.SetActive(true);
		}
		
	}
	/// <summary>
	/// With no energy, this defers to EnergyClicked. For main or boss at or past the cap, the first
	/// call shows a replay popup and later calls play straight away. Progress here uses the
	/// button's myType while the check uses cachedType.
	/// </summary>
	public void play(){
		if (Stats.Instance.energy > 0) {

			int maxProg = cachedButton.maxProgress;
			int prog = LevelManager.Instance.GetCompletionProgress(cachedButton.myWorldGroup, cachedButton.myType);

			if( prog >= maxProg && (cachedType == LevelType.boss || cachedType == LevelType.main) ){
				// The flag is per instance and nothing in this class clears it, so the popup
				// appears once per widget.
				if (didShowLevelRepeatWarning == false) {
					didShowLevelRepeatWarning = true;
					PopupManager.ShowGenericPopup ("All done!",
					                              "You've finished all the missions in this category!\nWould you like to replay a random one?\n\n Hint: training missions are always available!",
					                              true,
					                              CB_PlayRepeatMission,
					                              true,
					                              CB_DontPlayRepeatMission,
					                              true,
					                              CB_DontPlayRepeatMission,
					                              Icon.none,
					                              Icon.sniper,
					                              PopupEyeCandy.none);
				} else {
					playUnrestricted();
				}
			} else {
				playUnrestricted();
			}
		} else {
			Stats.Instance.EnergyClicked();
		}
	}
	public void play_anyway(){
		play ();
	}
	/// <summary>
	/// Uses MAXED stat values, so the popup appears only when even fully upgraded weapons miss some
	/// minimum. Every popup button, or the no-popup path, leads to CB_WeaponMessage.
	/// </summary>
	public void play_upgrade(){
		Weapon weap0 = WeaponDetails.Instance.activeWeaponPrefab (0);
		Weapon weap1 = WeaponDetails.Instance.activeWeaponPrefab (1);
		
		//getting min stat assessments
		bool dmg = cachedBlob.cachedMinStats.isStatSatisfied( weap0, WeaponStat.damage, StatType.MAXED ) || cachedBlob.cachedMinStats.isStatSatisfied( weap1, WeaponStat.damage, StatType.MAXED );
		bool spd = cachedBlob.cachedMinStats.isStatSatisfied( weap0, WeaponStat.speed, StatType.MAXED ) || cachedBlob.cachedMinStats.isStatSatisfied( weap1, WeaponStat.speed, StatType.MAXED );
		bool rng = cachedBlob.cachedMinStats.isStatSatisfied( weap0, WeaponStat.range, StatType.MAXED ) || cachedBlob.cachedMinStats.isStatSatisfied( weap1, WeaponStat.range, StatType.MAXED );

		if (!(dmg && spd && rng)) {
			WeapSelect.pendingUpgradeMessage = true;
			PopupManager.ShowGenericPopup ("Upgrade!", "Neither of these weapons are good enough!\n\nTime for an upgrade!", true, CB_WeaponMessage, false, CB_WeaponMessage,true, CB_WeaponMessage, AugType.upgrade, AugType.none, PopupEyeCandy.none);
		} else {
			CB_WeaponMessage();
		}
	}
	public void play_disabled(){
		play_upgrade ();
	}

	/// <summary>
	/// Hands the blob's minimum stats to weapon select before switching to the weapon panel.
	/// </summary>
	public void CB_WeaponMessage(){
		WeapSelect.pendingMinStats = cachedBlob.cachedMinStats;
		MenuManager.Instance.SetPanel (MenuPanel.PANEL_WEAPON);
	}
	/// <summary>
	/// Energy is consumed before the level prefab loads. The last-played world is recorded only for
	/// non-special levels.
	/// </summary>
	public void playUnrestricted(){
		Stats.Instance.ConsumeEnergy ();

		LevelManager.Instance.LoadLevelPrefab (cachedBlob, cachedType);

		if (!cachedBlob.isSpecialLevel) {
			SaveDataManager.Instance.playerAnalytics.lastPlayedWorldID = LevelSelect.Instance.currentWorld;
		}

		// Completion is read after the load call and sent as the label of the per-type event.
		int completionAmount = LevelManager.Instance.GetCompletionProgress (cachedButton.myWorldGroup, cachedType);
		GoogleAnalytics.Instance.LogEvent ("Levels", "Played Type", cachedType.ToString(), 0);
		GoogleAnalytics.Instance.LogEvent ("Levels", "Played World Group", cachedButton.myWorldGroup.ToString(), 0);
		
		GoogleAnalytics.Instance.LogEvent ("Levels", "Played "+cachedType.ToString(), completionAmount.ToString(), 0);
	}

	public void CB_PlayRepeatMission(){
		playUnrestricted ();
	}

	/// <summary>
	/// Empty handler wired to the replay popup's other two buttons.
	/// </summary>
	public void CB_DontPlayRepeatMission(){
	}
}
