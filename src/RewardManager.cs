/*
 * Tracks a 28-day daily reward calendar split into seven four-day bonus streaks. ManualStart loads
 * the per-day claimed flags from the saved analytics, seeding them on first run.
 * CheckAndTriggerPopup runs once, then again from Update whenever 5 seconds have passed since the
 * last check. While in the menu it asks HasOneOrMoreDaysPastOrIsFirstRun whether the calendar
 * should advance, and if so it claims the new day through ClaimItem. Rebuild recreates the Augment
 * objects for every day and bonus from fixed type tables. Day and bonus states are not stored;
 * they are derived on demand from dailyCompletion and the saved current calendar day.
 */
using System.Collections.Generic;
using UnityEngine;

public class RewardManager : MonoBehaviour
{


    public static RewardManager Instance;

    #region Constants

    public const string IS_FIRST_RUN = "isFirstRun";
    public const string DAILY_PROGRESS = "daily_progress_";
    /// <summary>
    /// 28 days make 7 streaks of BONUS_LENGTH 4. Rebuild indexes monthlyRewards1 up to MAX_ITEMS
    /// and fourDayRewards1 up to MAX_BONUS_REWARDS.
    /// </summary>
    public const int MAX_ITEMS = 28;
    public const int MAX_BONUS_REWARDS = 7;
    public const int BONUS_LENGTH = 4;
    #endregion
	
    public delegate void CallbackFunc();

	/// <summary>
	/// Unscaled time of the last day check. Update waits until 5 seconds past it.
	/// </summary>
	public float lastTimeChecked = 0;
    [Header("Debug (ReadOnly)")]
    public List<Augment> items = new List<Augment>();
    public List<Augment> bonus = new List<Augment>();
    public List<bool> dailyCompletion = new List<bool>();
	
    /// <summary>
    /// Reward type for each calendar day, indexed 0–27 by Rebuild.
    /// </summary>
    AugType[] monthlyRewards1 = {
        AugType.crate_large,
        AugType.key,
        AugType.upgrade,
        AugType.rampage,
        AugType.crate_small,

        AugType.gojuice,
        AugType.upgrade,
        AugType.key,
        AugType.crate_small,
        AugType.eagle,

        AugType.gojuice,
        AugType.rampage,
        AugType.crate_small,
        AugType.key,
        AugType.eagle,

        AugType.refill,
        AugType.crate_small,
        AugType.upgrade,
        AugType.refill,
        AugType.key,

        AugType.crate_small,
        AugType.eagle,
        AugType.key,
        AugType.key,
        AugType.crate_small,

        AugType.crate_small,
        AugType.rampage,
        AugType.upgrade
    };

    /// <summary>
    /// Reward type for each of the seven four-day streak bonuses.
    /// </summary>
    AugType[] fourDayRewards1 = {
        AugType.crate_large,
        AugType.crate_large,
        AugType.crate_large,
        AugType.crate_large,
        AugType.crate_large,
        AugType.crate_large,
        AugType.crate_large
        };


    /// <summary>
    /// Keeps the first instance as the singleton. Any later copy disables its own GameObject.
    /// </summary>
    public void Awake()
    {
        if (Instance == null)
        {
            Instance = this;
        }
        else
        {
            gameObject.SetActive(false);
            return;
        }
    }
	
	
	public bool hasInitialized= false;
	/// <summary>
	/// On first run, clears and saves the first-run flag, sets cachedFirstRun1, and pads
	/// dailyCompletion with false up to 28 entries. It writes those entries into the analytics
	/// object before loading them back. Later runs only load.
	/// </summary>
	public void ManualStart() {
		
        bool isFirstRun = SaveDataManager.Instance.playerAnalytics.IsFirstRun;

        if (isFirstRun) {
            cachedFirstRun1 = true;
			SaveDataManager.Instance.playerAnalytics.IsFirstRun = false;
			SaveDataManager.SaveAnalytics();
            SaveMonthlyCompletion();
        }
        LoadMonthlyCompletion();
		hasInitialized = true;
	}

	public bool hasRunInitialScheduledCheck = false;
    public Coroutine secureCoRoutine = null;
    /// <summary>
    /// Returns false outside the menu. Otherwise it records that the first check has run, which
    /// enables Update's rechecks. It then runs the day check, and on a new day claims the saved
    /// current calendar day, which the check has just advanced.
    /// </summary>
    public bool CheckAndTriggerPopup(MenuManager.ButtonCallback callbackFunction = null) {
		
		if(!GameState.isMenu) {
			return false;
		}
		
		
		
		hasRunInitialScheduledCheck = true;

        bool hasDayPast = HasOneOrMoreDaysPastOrIsFirstRun();
		cachedFirstRun1 = false;
        if (cachedFirstRun1 || hasDayPast) {
            ClaimItem((int)SaveDataManager.Instance.playerAnalytics.currentDayOfCalendar, callbackFunction);
            return true;
        }

        return false;
    }

    /// <summary>
    /// Seconds left until 24 hours after the last reward timestamp. The value goes negative once
    /// more than a day has passed: a claim 90000 s ago gives -3600.
    /// </summary>
    public long timeTillNextDay {
        get {
            long dif = TimeManager.Instance.CurrentTimeWrapper - SaveDataManager.Instance.playerAnalytics.LastDailyRewardTimestamp;




            return (86400 - dif);
        }
    }

    /// <summary>
    /// Backdates the last reward timestamp by whole days, so the next day check sees that much
    /// elapsed time.
    /// </summary>
    public void AdvanceDays(int inVal) {
        SaveDataManager.Instance.playerAnalytics.LastDailyRewardTimestamp -= 86400 * inVal;
        SaveDataManager.SaveAnalytics();
        Rebuild();
    }

	public void Update() {
		if(Bootstrap.BootstrapFinished && hasRunInitialScheduledCheck && Time.unscaledTime > lastTimeChecked + 5) {
			CheckAndTriggerPopup();
		}
	}

    /// <summary>
    /// Reads exactly MAX_ITEMS flags, so the saved array needs at least 28 entries.
    /// </summary>
    public void LoadMonthlyCompletion() {
        dailyCompletion = new List<bool>();
        for (int x = 0; x < MAX_ITEMS; x++) {
            bool isComplete = SaveDataManager.Instance.playerAnalytics.rewardDailyCompletion[x];

            dailyCompletion.Add(isComplete);
        }
    }

    /// <summary>
    /// Writes into the analytics object only. In the day check, the SaveAnalytics call that follows
    /// ResetMonthlyCompletion is what persists a reset.
    /// </summary>
    public void SaveMonthlyCompletion() {
        while (dailyCompletion.Count < MAX_ITEMS) {
            dailyCompletion.Add(false);
        }

        for (int x = 0; x < dailyCompletion.Count; x++) {
            SaveDataManager.Instance.playerAnalytics.rewardDailyCompletion[x] = dailyCompletion[x];
        }
    }

    public void ResetMonthlyCompletion() {
        while (dailyCompletion.Count < MAX_ITEMS) {
            dailyCompletion.Add(false);
        }

        for (int x = 0; x < dailyCompletion.Count; x++) {
            dailyCompletion[x] = false;
        }

        SaveMonthlyCompletion();
    }

	public int lastDayIDSinceFirstLaunch = 0;
	public int lastMonthIDSinceFirstLaunch = 0;
	public bool cachedFirstRun1 = false;
    /// <summary>
    /// Advances the calendar when more than one day's worth of seconds has passed since the last
    /// reward. The whole days are added to the current day, and the result wraps past 27 with a
    /// full completion reset. For example, day 26 with 200000 s elapsed is 2.31 days, so day 28,
    /// which wraps to 0 and starts a new month. It also stamps the time, clears the challenges and
    /// rebuilds.
    /// </summary>
    public bool HasOneOrMoreDaysPastOrIsFirstRun() {
		
		string debug = "HasDayPassedOrFirstRun?: ";
		
        // Builds the augment lists lazily if nothing has built them yet.
        if (items.Count == 0) {
            Rebuild();
        }
		// Recording the time here is what throttles Update to one recheck every 5 seconds.
		lastTimeChecked = Time.unscaledTime;


        long currentDay = SaveDataManager.Instance.playerAnalytics.currentDayOfCalendar;
        long future = currentDay;


        float DAY_LENGTH = 86400;

		long dif = TimeManager.Instance.timeSinceLastDailyReward;
        var daysForward = dif / DAY_LENGTH;


        if (daysForward > 1 
		|| cachedFirstRun1
		) {

			
			
					
			GoogleAnalytics.Instance.LogEvent("DailyRewards", "DaysPassed", string.Empty, (int)daysForward);
            
			
			// A first-run pass refuses to go on when the current day is already claimed.
			if (dailyCompletion[(int)future] && cachedFirstRun1)
            {
                Debug.Log(debug + "Can't get that first run bonus every day! " + future);

                return false;
            }
			

            bool newMonth = false;
            future = currentDay + Mathf.FloorToInt(daysForward);


            while (future >= MAX_ITEMS) {
                future -= MAX_ITEMS;
                newMonth = true;
            }
			
			// First run restarts the calendar at day 0, whatever the elapsed time.
			if(cachedFirstRun1) {
				future = 0;
			}
			
            if (newMonth) {
                Debug.Log(debug + "RewardManager: End of month!");
                ResetMonthlyCompletion();
            }
			
			Debug.Log(debug + " Current Caldendar Day: " + future + "   isFirstRun?" + cachedFirstRun1);

            // The timestamp is set to now rather than moved forward by whole days, so the leftover
            // fraction is dropped; in the 2.31-day example, 0.31 day is lost.
            SaveDataManager.Instance.playerAnalytics.LastDailyRewardTimestamp = TimeManager.Instance.CurrentTimeWrapper;
            SaveDataManager.Instance.playerAnalytics.currentDayOfCalendar = future;


            SaveDataManager.SaveAnalytics();
            for(int x = 0; x < (int)ChallengeType.COUNT; x++) {
				ChallengeType challenge = (ChallengeType)x;
                challenge.SetCounter(0, true);
                challenge.SetRecord(0, true);
            } //Reset the daily challenges




            Rebuild();
			

			Debug.Log(debug + "Returning true because: isFirstRun=" + cachedFirstRun1 + "&DaysPassed=" + daysForward + "&currentDay=" + future);
			
			
			if (OneSignalManager.Instance != null) {
                OneSignalManager.Instance.UpdateNotifications(false);
            }

			// The first-run flag is cleared by any check, whether or not it advanced the calendar.
			cachedFirstRun1 = false;
            return true;
        }
		cachedFirstRun1 = false;
        return false;
    }
	
	
    /// <summary>
    /// Destroys the Augment objects in both lists and swaps in empty lists for Rebuild to fill.
    /// </summary>
    public void UnloadAllAugments() {
        foreach (var augment in items) {
            DestroyImmediate(augment);
        }
        foreach (var augment in bonus) {
            DestroyImmediate(augment);
        }

        items = new List<Augment>();
        bonus = new List<Augment>();
    }
	
    /// <summary>
    /// Creates one augment per day from monthlyRewards1 and one per bonus from fourDayRewards1,
    /// each at its default stack size. It then tells DailyRewards to invalidate its cache.
    /// </summary>
    public void Rebuild() {
        UnloadAllAugments();


        for (int x = 0; x < MAX_ITEMS; x++)
        {
            Augment newSlot = AugManager.Instance.UniqueAugmentForType(monthlyRewards1[x]);
            newSlot.actualStackSize = newSlot.defaultStackSize;
            items.Add(newSlot);
        }

        for (int x = 0; x < MAX_BONUS_REWARDS; x++) {
            Augment newBonus = AugManager.Instance.UniqueAugmentForType(fourDayRewards1[x]);
            newBonus.actualStackSize = newBonus.defaultStackSize;
            bonus.Add(newBonus);
        }
		

		if(DailyRewards.Instance != null)
			DailyRewards.Instance.InvalidateCache();
    }

    /// <summary>
    /// Marks the day claimed; an earlier claim is logged but does not stop it. It works out the
    /// day's streak and its position within that streak. For day 9, that is bonus 2, first item 8
    /// and popup slot 1. The bonus counts as complete only when days 8–11 all read collected, which
    /// can happen only on day 11, since later days read future.
    /// </summary>
    public void ClaimItem(int inDayOfCalendar, MenuManager.ButtonCallback optionalCallback = null) {
		string debug = "ClaimItem";
	
        if (dailyCompletion[inDayOfCalendar])
        {
            Debug.LogError(debug + " Already claimed id " + inDayOfCalendar);
        }


        GoogleAnalytics.Instance.LogEvent("DailyRewards", "Claimed Item", string.Empty, inDayOfCalendar);
		Debug.Log(debug + "Claimed the guy at slot: " + inDayOfCalendar);
		
        dailyCompletion[inDayOfCalendar] = true;

        int firstBonusIndex = FirstBonusForStreak(inDayOfCalendar);
        int firstItemIndex = FirstItemForBonus(firstBonusIndex);
        int daySlotForPopup = inDayOfCalendar - firstItemIndex;

        bool wasBonusComplete = false;

        if (AllHaveState(firstBonusIndex, RewardState.collected)) {
            wasBonusComplete = true;

            GoogleAnalytics.Instance.LogEvent("DailyRewards", "Claimed Bonus", string.Empty, firstBonusIndex);

        }


        ReminderManager.AddBlob(BlobType.rewards);
			
		if(TutorialManager.showFirstClaim) {
			PopupManager.Instance.Showpopup_DailyReward(optionalCallback != null ? optionalCallback : nullCallback, inDayOfCalendar, firstBonusIndex, firstItemIndex, daySlotForPopup, wasBonusComplete);
		}
		else{
		}


        SaveMonthlyCompletion();



    }

    public void nullCallback() {

    }

    /// <summary>
    /// An out-of-range index logs an error, pauses the editor with Debug.Break and returns null
    /// instead of throwing.
    /// </summary>
    public Augment GetItemAt(int inIndex) {
		
		
		
		try {
			return items[inIndex];

		} catch (System.Exception) {
			
			Debug.LogError(" tried with " + inIndex);
			Debug.Break();
			return null;
		}
    }

    public Augment GetBonusAt(int inIndex) {
        return bonus[inIndex];
    }
    public int IndexOf(Augment inAugment) {
        return items.IndexOf(inAugment);
    }

    public int BonusIndexOf(Augment inAugment) {
        return bonus.IndexOf(inAugment);
    }

    /// <summary>
    /// Counts the claimed days across all 28 slots.
    /// </summary>
    public int NumCompleted() {

        int numCompleted = 0;

        for (int x = 0; x < MAX_ITEMS; x++) {
            if (WasSlotComplete(x)) {
                numCompleted += 1;
            }
        }
        return numCompleted;
    }

    /// <summary>
    /// Flips one day's claimed flag in memory; nothing is written to the save here.
    /// </summary>
    public void ToggleItemCompletion(int inIndex) {
        dailyCompletion[inIndex] = !dailyCompletion[inIndex];
        Rebuild();
    }


    ///Check the value of the monthlyCompletion array. Used to determine whether i can be collected
    public bool WasSlotComplete(int inSlot) {
        return dailyCompletion[inSlot];
    }

    public bool WasBonusComplete(int inBonusSlot) {
        return GetBonusRewardState(inBonusSlot) == RewardState.collected;
    }

    /// <summary>
    /// Bonus n covers days n*4 to n*4+3; bonus 3 starts at day 12.
    /// </summary>
    public int FirstItemForBonus(int inReward) {
        return inReward * BONUS_LENGTH;
    }

    /// <summary>
    /// Integer division maps a day to its streak: days 0–3 give 0 and days 4–7 give 1.
    /// </summary>
    public int FirstBonusForStreak(int inDayOfCalendar) {
        return inDayOfCalendar / BONUS_LENGTH;
    }

    /// <summary>
    /// True while no day in the streak has been missed, meaning every day is either claimed or
    /// still in the future.
    /// </summary>
    public bool CanRewardBeCompleted(int inReward) {
        int firstItem = FirstItemForBonus(inReward);
        for (int x = 0; x < BONUS_LENGTH; x++)
        {
            var isComplete = WasSlotComplete(firstItem + x) || GetDailyRewardState(firstItem + x) == RewardState.future;
            if (!isComplete)
                return false;
        }
        return true;
    }



    public bool AllHaveState(int inBonus, RewardState inState) {
        int firstItem = FirstItemForBonus(inBonus);
        for (int x = 0; x < BONUS_LENGTH; x++) {
            if (GetDailyRewardState(firstItem + x) != inState)
                return false;
        }
        return true;
    }
    public bool AnyHasState(int inBonus, RewardState inState) {
        int firstItem = FirstItemForBonus(inBonus);
        for (int x = 0; x < BONUS_LENGTH; x++) {
            if (GetDailyRewardState(firstItem + x) == inState)
                return true;
        }
        return false;
    }

    /// <summary>
    /// The checks run in order. A streak that has not started is future. All collected is checked
    /// before all missed. A streak that can still be completed also reads future. Otherwise it is
    /// notCompletable. For example, on current day 5, bonus 1 reads future if days 4 and 5 are
    /// claimed, and notCompletable if day 4 is not.
    /// </summary>
    public RewardState GetBonusRewardState(int bonusIndex) {
        var firstItem = FirstItemForBonus(bonusIndex);
        if (firstItem > SaveDataManager.Instance.playerAnalytics.currentDayOfCalendar) {
            return RewardState.future;
        }

        if (AllHaveState(bonusIndex, RewardState.collected)) {
            return RewardState.collected;
        }

        if (AllHaveState(bonusIndex, RewardState.missed)) {
            return RewardState.missed;
        }

        if (CanRewardBeCompleted(bonusIndex)) {
            return RewardState.future;
        }

        return RewardState.notCompletable;
    }

    /// <summary>
    /// Days after the current calendar day are future. The current day and earlier days are
    /// collected if claimed and missed otherwise, so today's unclaimed slot reads missed.
    /// </summary>
    public RewardState GetDailyRewardState(int inIndex) {
        bool isFuture = inIndex > SaveDataManager.Instance.playerAnalytics.currentDayOfCalendar;
        if (isFuture) {
            return RewardState.future;
        }
        else if (WasSlotComplete(inIndex)) {
            return RewardState.collected;
        }
        else {
            return RewardState.missed;
        }
    }

    /// <summary>
    /// Unknown states log and return cyan. Non-bonus future slots get a fully transparent tint.
    /// </summary>
    public static Color ColorForReward(RewardState inState, bool isbonus) {

        Color returnColor = Color.white;

        switch (inState) {
            default:
                Debug.Log("Unknown State!");
                returnColor = Color.cyan;
                break;

            case RewardState.collected:
                returnColor = new Color(1, 0.25f, 0);
                break;
            case RewardState.future:
                if (isbonus) {
                    returnColor = Color.yellow;
                    returnColor.a = 0.25f;
                }
                else {
                    returnColor = Color.white;
                    returnColor.a = 0;
                }
                break;
            case RewardState.missed:
                returnColor = Color.red;
                returnColor.a = 0.25f;
                break;
            case RewardState.notCompletable:
                returnColor = Color.red * 0.5f;
                returnColor.a = 0.25f;
                break;
        }
        return returnColor;
    }

    /// <summary>
    /// The plural appears only when howFar is above 1: 1 gives "1 day" and 2 gives "2 days", while
    /// 0 or a negative value also gets " day".
    /// </summary>
    public static string TextForState(RewardState inState, string inName, int stackSize, int howFar) {

        string retString = "default value";

        switch (inState) {
            default:
                retString = "unknown state";
                break;
            case RewardState.collected:
                retString = "Claimed!";
                break;
            case RewardState.future:
                var daysText = howFar + (howFar > 1 ? " days" : " day");
                retString = string.Format("Come back in [DDDDFF]{0}[-] to unlock", daysText);
                break;
            case RewardState.missed:
                retString = "Missed it!";
                break;
            case RewardState.notCompletable:

                retString = "Collect 4 days in a row to unlock!";
                break;
        }

        return retString;
    }
}
