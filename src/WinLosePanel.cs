/*
 * Records the win or loss in saved play statistics and analytics when the panel is enabled, then
 * builds three loot icons, adds the mission's experience to the player's XP, and starts coroutines
 * that animate the loot and, on a win, the kill count. Pressing OK leads to one of three exits:
 * the rating menu, a single offer of a video ad that doubles loot stacks, or a direct return. The
 * rating, skip and no-ad paths all end in ReturnToMenu, which grants the loot to the inventory and
 * may flag an interstitial.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class WinLosePanel : MonoBehaviour {

    [Header("Public Members")]

    public UILabel titleLabel;
    public UILabel skullLabel;
    public UILabel XPLabel;
    public UILabel bodyLabel;
    public UILabel rewardOrConsolationlabel;
    public List<UIWidget> targetSlots;
    public List<ParticleSystem> particles;

    /// <summary>
    /// Set only when the reward video succeeds, and reset at the end of OnEnable; while true,
    /// ReturnToMenu skips interstitial handling.
    /// </summary>
    public bool adWatched = false;

    public GameObject doubleButton;

    public List<GameObject> completedButtons;
    public List<GameObject> failedButtons;

    public GameObject failedButtonForSpecialMissionFail;

    public List<ItemIcon> lootIcons;
    public bool clickedAllLoot = false;
    public bool clickedAnyLoot = false;
    public bool waitingOnOK = false;
    /// <summary>
    /// Parallel to lootIcons, one flag per icon at the same index; CO_OKclicked sets any remaining
    /// false entries to true.
    /// </summary>
    public List<bool> clicked;

    public const int MAX_LOOT = 3;

    [Header("Debug (ReadOnly)")]

    public bool cachedDidWin = true;
    /// <summary>
    /// Points at the most recently enabled panel and is not cleared on disable.
    /// </summary>
    public static WinLosePanel Instance = null;

    /// <summary>
    /// Static, so the count carries across every showing of the panel and drives the every-third
    /// interstitial check in ReturnToMenu.
    /// </summary>
    public static int adcounter = 0;
    public bool willAskAboutRating = false;

	public void OnEnable()
    {
        Instance = this;
        willAskAboutRating = false;
        rewardOrConsolationlabel.text = GameState.isWon ? "Mission Rewards:" : "Consolation Prizes:";
        for(int i=0;i<completedButtons.Count;i++)
        {
            completedButtons[i].SetActive(GameState.isWon);
        }
        for (int i = 0; i < failedButtons.Count; i++)
        {
            failedButtons[i].SetActive(!GameState.isWon);
        }
        // Runs after the loop above, so on special missions this button stays hidden even when the
        // mission failed.
        if (LevelManager.Instance.currentLevelType == LevelType.special)
        {
            failedButtonForSpecialMissionFail.gameObject.SetActive(false);
        }
        if (GameState.isWon)
        {
            // Both branches increment numGamesEnded, so it keeps pace with numGamesWon plus
            // numGamesFailed as counted here.
            SaveDataManager.Instance.playerAnalytics.numGamesEnded++;
            SaveDataManager.Instance.playerAnalytics.numGamesWon++;
            GoogleAnalytics.Instance.LogEvent("WinLose", "Games Completed", string.Empty, SaveDataManager.Instance.playerAnalytics.numGamesWon);
        }
        else
        {
            SaveDataManager.Instance.playerAnalytics.numGamesEnded++;
            SaveDataManager.Instance.playerAnalytics.numGamesFailed++;
            GoogleAnalytics.Instance.LogEvent("WinLose", "Games Failed", string.Empty, SaveDataManager.Instance.playerAnalytics.numGamesFailed);
        }
        SaveDataManager.SaveAnalytics();
        // numGamesEnded was just incremented, so it is at least 1 and the divisions are safe; 7
        // wins of 10 ended logs 70 and 30, truncated to whole percent.
        if (SaveDataManager.Instance.playerAnalytics.numGamesFailed > 0)
        {
            float percentWon = (float)SaveDataManager.Instance.playerAnalytics.numGamesWon / (float)SaveDataManager.Instance.playerAnalytics.numGamesEnded;
            GoogleAnalytics.Instance.LogEvent("WinLose", "% games Won", string.Empty, (int)(percentWon * 100f));
            float percentLost = (float)SaveDataManager.Instance.playerAnalytics.numGamesFailed / (float)SaveDataManager.Instance.playerAnalytics.numGamesEnded;
            GoogleAnalytics.Instance.LogEvent("WinLose", "% games Lost", string.Empty, (int)(percentLost * 100f));
        }
        if (LevelManager.Instance.currentLevelType == LevelType.special)
        {
            SaveDataManager.Instance.playerAnalytics.LastDailyMissionTimeStamp = TimeManager.Instance.CurrentTimeWrapper;
        }
		clickedAllLoot = false;
		clickedAnyLoot = false;
		waitingOnOK = false;
		// Clears icons from an earlier showing so re-enabling never stacks a second set.
		DestroyIcons();
		List<Augment> lootItems = InventoryManager.Instance.GenerateAdrewards(GameState.isWon);
        clicked = new List<bool>();
		// Requires lootItems and targetSlots to hold at least MAX_LOOT entries each, otherwise
		// indexing throws.
		for(int i=0; i<MAX_LOOT; i++) {
			ItemIcon lootIcon = ItemIcon.CreateForItem(lootItems[i], targetSlots[i].transform, false, false, false, false);
			lootIcon.isSelectable = false;
			lootIcon.myCollider.enabled = true;
			lootIcon.ShowBackground (false);
			lootIcon.mainWidget.keepAspectRatio = UIWidget.AspectRatioSource.BasedOnHeight;
			// Sizes the icon to its slot through anchors, then drops the anchor so later tweens
			// can move it freely.
			lootIcon.ExpandToGrid (targetSlots [i].transform, targetSlots [i].transform, 0.0f);
			lootIcon.mainWidget.ResetAndUpdateAnchors ();
			lootIcon.mainWidget.SetAnchor ((Transform)null);
			lootIcon.mainWidget.ResetAndUpdateAnchors ();
			lootIcon.transform.position = targetSlots [i].transform.position;
			// Zero scale hides the icon until LootSequence tweens it in.
			lootIcon.transform.localScale = Vector3.one * 0;
			lootIcon.name = "Icon_" + i + "___" + lootIcon.name;
			lootIcon.gameObject.SetActive(true);
			lootIcon.clickAction += IconClicked;
			lootIcons.Add (lootIcon);
            clicked.Add(false);
			lootIcon.UpdateWidgets (true);
		}

        // Example: 400 damage gives 100, doubled to 200 on a win; on a loss the 0.1 below gives 10
        // instead; 45 seconds left clamps to 30 for a 180 time bonus.
        float actionXPValue = LevelBlob.totalDamageDealt * 0.25f;  // .25 Damage to XP
        if (GameState.isWon)
            actionXPValue *= 2;
        float timeBonus = Mathf.Clamp(LevelBlob.Instance.timeRemaining, 0, 30) * 6; // 6 XP per second
        float progressionExtra = 0;

        if (LevelManager.Instance.currentLevelType == LevelType.boss)
            progressionExtra = Stats.XPRewardTier(3);
        else if (LevelManager.Instance.currentLevelType == LevelType.main)
            progressionExtra = Stats.XPRewardTier(2);
		else
			progressionExtra = Stats.XPRewardTier(1);

        if (!GameState.isWon)
            actionXPValue *= 0.1f;

        // Truncates toward zero; a boss result is then multiplied by 4 and a special mission's by
        // 6, since the level types exclude each other.
        int reward = (int) (actionXPValue + progressionExtra + timeBonus);
        if (LevelManager.Instance.currentLevelType == LevelType.boss)
        {
            reward = reward * 4; // Bosses give 4x xp at the end.
        }
        if (LevelManager.Instance.currentLevelType == LevelType.special)
            reward *= 6;
        XPLabel.text = "XP: " + reward.ToString();
        Stats.Instance.XP += reward;


        if (GameState.isWon) {
            bodyLabel.text = "Mission Passed";
            // The kill-count animation runs only on a win; a failure shows the fail reason in the
            // skull label instead.
            StartCoroutine(TextSequence());
        }
        else {
            bodyLabel.text = "Mission [FF6600]FAILED[-]";
            skullLabel.text = "\n\n" + LevelManager.Instance.lastFailReason;
        }

        StartCoroutine(LootSequence());

        Debug.Log(" Games ended " + SaveDataManager.Instance.playerAnalytics.numGamesEnded);

		// Hiding the double button here also blocks the double-loot offer later, because
		// CO_OKclicked checks its activeSelf.
		if (StarRating.needsFirstRating || StarRating.needsSecondRating) {
			willAskAboutRating = true;
			doubleButton.gameObject.SetActive (false);
		}

        adWatched = false;
    }

    public void OnDisable()
    {
        // Stops loot and text animations so nothing keeps running on a hidden panel.
        StopAllCoroutines();
        willAskAboutRating = false;
    }

	public void IconClicked(ItemIcon inIcon) {
	}

    public void ManualSetup(bool inDidWin) {
        cachedDidWin = inDidWin;
    }

    public void Callback_OKClicked()
    {
        OkClicked();
    }

    public void OkClicked(bool userInitiated = true)
    {
        // waitingOnOK is reset in OnEnable and when the doubled loot is shown, so each showing of
        // the panel, and of its doubled loot, acts on OK at most once.
        if (waitingOnOK)
            return; // Sometimes it tries to call me twice.
        waitingOnOK = true;

        // True, meaning finish the icon flags, unless every loot icon was already clicked by a
        // user-initiated press.
        bool doAnim = (!clickedAllLoot || !userInitiated);
		StartCoroutine (CO_OKclicked(doAnim));
        return;
    }

    public IEnumerator CO_OKclicked(bool inDoAnim) {
		if(inDoAnim) {
			for(int i = 0; i < clicked.Count; i++) {
				if(!clicked[i]) {
					clicked[i] = true;
					if(lootIcons[i] != null) {
						TweenIconCallback();
					}
				}
			}
		}

        // Priority order: rating first, then the one-time double-loot offer when more than two
        // games have ended and an ad is available, otherwise straight back to the menu.
        if (willAskAboutRating)
        {
            AskAboutRating();
        }
        else if (!willAskAboutRating && SaveDataManager.Instance.playerAnalytics.numGamesEnded > 2 && !TutorialManager.ignoreDoubleLootAfterTutorial &&
            !SaveDataManager.Instance.playerAnalytics.hasAskedAboutDoublingRewards && RewardAds.Instance.isAvailable(AdPlacements.doubleloot) && doubleButton.gameObject.activeSelf)
        {
            // Set before asking, so the offer appears at most once while this flag stays true.
            SaveDataManager.Instance.playerAnalytics.hasAskedAboutDoublingRewards = true;
            AskAboutDoubleLoot();
        }
        else
        {
            ReturnToMenu();
        }
        // Cleared after every OK, so the tutorial suppression applies to one end screen only.
        TutorialManager.ignoreDoubleLootAfterTutorial = false;
        yield break;
    }

    public void AskAboutDoubleLoot()
    {
        CameraManager.Instance.Pause(PausePanel.none, string.Empty);
        PauseUI.Instance.ShowYesNo(Icon.advert.spriteName(), "Free gold!", "Watch a short video to receive a free reward?", Callback_Do_Watch_Adverts, CallbackSkipAdverts);
    }

    public void AskAboutRating()
    {
        CameraManager.Instance.Pause(PausePanel.none, string.Empty);
        PauseUI.Instance.ShowRatingMenu(Callback_Done_Rating);
    }

    public void Callback_Done_Rating()
    {
        ReturnToMenu();
    }

	public void TweenIconCallback() {

	}

    public void Callback_Do_Watch_Adverts()
    {
        for (int i = 0; i < lootIcons.Count; ++i)
        {
            // Hidden here so that LootSequence(true), started by DoubleRewards, can tween them
            // back in.
            lootIcons[i].transform.localScale = Vector3.zero;
        }
        doubleButton.gameObject.SetActive(false);
        RewardAds.Instance.ShowRewardAd(AdPlacements.doubleloot, Callback_Advert_Succeeded, Callback_Advert_Skipped, Callback_Advert_Not_Available);
    }

    public void Callback_Advert_Succeeded()
    {
        adWatched = true;
        DoubleRewards();
    }

    public void Callback_Advert_Not_Available()
    {
        CameraManager.Instance.Pause(PausePanel.none, string.Empty);
        PauseUI.Instance.ShowOK(Icon.advert.spriteName(), "No Ads!", "No ads are available right now!\nCheck your internet connection and come back in a bit!", ReturnToMenu);
    }

    public void Callback_Advert_Skipped()
    {
        ReturnToMenu();
    }

    public void CallbackSkipAdverts()
    {
        ReturnToMenu();
    }
	
	public void ReturnToMenu() {
		// Registry rewards considered granted.
		for(int i = 0; i < lootIcons.Count; i++) {
			// Grants clones of each icon's augment; this runs after any doubling, so doubled stack
			// sizes are what the inventory receives.
			InventoryManager.Instance.AddItem(lootIcons[i].readOnlyAugment.CloneMe());
		}

        if (!adWatched && SaveDataManager.Instance.canShowAds)
        {
            if (MenuManager.Instance != null)
            {
                // Flags an interstitial on counts 0, 3, 6 and so on, so the first such return and
                // every third one after it.
                if (adcounter % 3 == 0)
                {
                    PopupChain.lastInstance.interstitialPending = true;
                }
                adcounter++;
            }

            // Counted and logged on every return without an ad watched when ads are allowed,
            // independent of the modulo check above.
            SaveDataManager.Instance.playerAnalytics.interstitialsShown++;
            SaveDataManager.Instance.SaveSingle(SaveDataManager.SaveDataTypes.SavedData_Analytics);
            GoogleAnalytics.Instance.LogEvent("Interstitials", "NumShown", string.Empty, SaveDataManager.Instance.playerAnalytics.interstitialsShown);
        }
		MenuManager.ReturnFromGame();

	}

	public void DoubleRewards() {
		for(int i = 0; i < lootIcons.Count; i++) {
			ItemIcon lootIcon = lootIcons[i];
			if(lootIcon != null) {
                // Doubles in place on the icon's augment, for example 5 becomes 10, which
                // ReturnToMenu later clones into the inventory.
                lootIcon.readOnlyAugment.actualStackSize *= 2;
				lootIcon.UpdateWidgets (true);
			}
		}
		doubleButton.gameObject.SetActive (false);
		waitingOnOK = false;
		// Stops the running loot and kill-count coroutines so the loot replays at once, without
		// the initial delay.
		StopAllCoroutines();
		StartCoroutine(LootSequence(true));
	}

	public void DestroyIcons() {
		if(lootIcons != null && lootIcons.Count > 0) {
			// Walks backwards with a bounds check so destroying entries cannot index past the end;
			// the list is then replaced with an empty one.
			for(int i = lootIcons.Count-1; i >= 0; --i) {
				if(i < lootIcons.Count && lootIcons[i] != null) {
					GameObject.DestroyImmediate(lootIcons[i].gameObject, false);
				}
			}
		}
		lootIcons = new List<ItemIcon>();
	}

    public IEnumerator LootSequence(bool ignoreInitialDelay=false) {
        if (!ignoreInitialDelay)
        {
            // This wait uses unscaled time; the stagger below uses scaled time and so follows
            // Time.timeScale.
            yield return new WaitForSecondsRealtime(1.4f); // Animators on mission panel (alpha 0->1 etc.)
        }
        for (int i = 0; i < lootIcons.Count; i++) {
            lootIcons[i].TweenFromChest(targetSlots[i].transform.position, targetSlots[i].transform.position, TweensDone);
            SoundManager.Instance.PlaySound(SoundID.fancy2);
            yield return new WaitForSeconds(0.24f);   // Staggers icons
        }
    }

    public void TweensDone() {
    }

    public void OtherTweensDone() {

    }

    public IEnumerator TextSequence() {
        // Four end-of-frame waits pass before the label is measured, so its bounds are read after
        // several rendered frames.
        yield return new WaitForEndOfFrame();
        yield return new WaitForEndOfFrame();
        yield return new WaitForEndOfFrame();
        yield return new WaitForEndOfFrame();

        int numKills = ChallengeType.kill_guys_in_mission.GetCounter();
        int max = LevelBlob.Instance.numEnemyKillsToComplete;
        for (int i = 0; i < max; i++) {
            // With 3 kills and 5 required, slots 0 to 2 fire and show blood, while slots 3 and 4
            // play the empty-click sound three times.
            bool complete = i < numKills;
            skullLabel.text = LevelBlob.Instance.GetInstructionString(i+1, true, false);

            skullLabel.UpdateNGUIText();

            Vector2 tSize = NGUIText.CalculatePrintedSize(skullLabel.text);
            tSize *= 3;
            Bounds labelRect = NGUIMath.CalculateAbsoluteWidgetBounds(skullLabel.transform);
            float rectHeight = labelRect.max.y - labelRect.min.y;
            Debug.DrawLine(Vector3.zero, labelRect.center - Vector3.right*tSize.x*0.5f/1280);

            // Half of the tripled printed width, divided by 1280, is placed either side of the
            // label's centre; that span is split into one equal slot per required kill.
            float printedTextLeft = labelRect.center.x - tSize.x * 0.5f / 1280;
            float printedTextRight = labelRect.center.x + tSize.x * 0.5f / 1280;
            float skullWidth = (printedTextRight - printedTextLeft) / LevelBlob.Instance.numEnemyKillsToComplete;

            // Centre of slot i: with edges 0 and 1 and 4 kills, the width is 0.25 and slot 2
            // spawns at 0.625.
            float slotCentre = Mathf.Floor(i) + 0.5f;
            float spawnPos = printedTextLeft + skullWidth * slotCentre;
            if (complete)
            {
                SoundManager.Instance.PlaySound(SoundID.player_fire_default);
            }
            else
            {
                SoundManager.Instance.PlaySound(SoundID.assrifle_empty);
                SoundManager.Instance.PlaySound(SoundID.assrifle_empty);
                SoundManager.Instance.PlaySound(SoundID.assrifle_empty);
            }
            if (complete)
            {
                ParticleBase blood = ParticleManager.Instance.SpawnParticle(ExplosionGraphics.Menu_Blood_Cutout,Vector3.zero);
                // Placed 0.34 of the label height below its centre and 0.05 nearer on z, then set
                // to layer 5 so it renders with the UI.
                blood.transform.position = new Vector3(spawnPos, labelRect.center.y - rectHeight * 0.34f, labelRect.center.z - 0.05f);
                blood.transform.localScale = Vector3.one * (0.05f);
                blood.transform.forward = Vector3.right * (0.9f) + Vector3.up * 0.1f;
                blood.gameObject.layer = 5; // UI
            }

            yield return new WaitForSeconds(0.5f);
            SoundManager.Instance.PlaySound(SoundID.fancy2);
        }
    }
}
