/*
 * The popup for a claimed daily reward. It names the calendar day, shows the four days of the
 * current streak with today marked, and opens a chest on the day's item from RewardManager; when
 * the claim completes the streak, a second chest opens on the streak bonus too. The items go into
 * the inventory once, when the popup closes (ChestBase calls SubAddItems and SubAddBonusItems).
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Shows today's daily reward (and a completed streak's bonus) and grants them on close.
/// </summary>
public class DailyRewardsClaimScreen : ChestBase
{
    [Header("Public Members")]
    public UILabel titleLabel, bodyLabel;
    public RewardChest dayChest;
    public RewardChest bonusChest;
    public UIPanel overlayPanel;

    /// <summary>
    /// One cell for each day of the streak.
    /// </summary>
    public List<UIWidget> streakCells = new List<UIWidget>();

    [Header("Debug (ReadOnly)")]
    public int cachedDayOfCalendar;
    public int cachedBonusID;
    public int cachedFirstCalendarIndexOfStreak;
    public int cachedWhichDayOfStreak;
    public bool cachedAlsoClaimBonus;
    public Augment cachedItem;
    public Augment cachedBonus;
    public List<ItemIcon> streakIcons = new List<ItemIcon>();

    /// <summary>
    /// Sets up the popup for the reward at inDayOfCalendar. The streak starts at calendar index
    /// firstCalendarIndexOfStreak and today is its day whichDayOfStreak (0-3); alsoClaimBonus adds
    /// the streak bonus bonusID.
    /// </summary>
    public void ManualStart(int inDayOfCalendar, int bonusID, int firstCalendarIndexOfStreak, int whichDayOfStreak, bool alsoClaimBonus)
    {
        cachedDayOfCalendar = inDayOfCalendar;
        cachedBonusID = bonusID;
        cachedFirstCalendarIndexOfStreak = firstCalendarIndexOfStreak;
        cachedWhichDayOfStreak = whichDayOfStreak;
        cachedAlsoClaimBonus = alsoClaimBonus;

        cachedItem = RewardManager.Instance.GetItemAt(inDayOfCalendar);
        cachedBonus = alsoClaimBonus ? RewardManager.Instance.GetBonusAt(bonusID) : null;

        titleLabel.text = "Day " + (inDayOfCalendar + 1) + " reward!";
        bodyLabel.text = alsoClaimBonus ? cachedItem.myName + "\n+ streak bonus: " + cachedBonus.myName : cachedItem.myName;

        (GetComponent<PopupWindow>().icon as UISprite).spriteName = AugEnumExtensions.GetSpriteName(cachedItem.myType);

        CancelInvoke();
        ShowStreak();

        dayChest.ManualSetup(false, true, overlayPanel.cachedTransform, RewardState.collected, NullCallback, cachedItem);
        dayChest.PuffIntoExistence(true);

        if (alsoClaimBonus)
        {
            bonusChest.ManualSetup(true, true, overlayPanel.cachedTransform, RewardState.collected, NullCallback, cachedBonus);
            bonusChest.PuffIntoExistence(true);
        }
        else
        {
            bonusChest.gameObject.SetActive(false);
        }

        SoundManager.Instance.PlaySound(SoundID.item_pickup);
    }

    /// <summary>
    /// One icon per streak day, coloured by its reward state, today highlighted.
    /// </summary>
    public void ShowStreak()
    {
        DestroyStreakIcons();

        for (int i = 0; i < streakCells.Count; i++)
        {
            int calendarIndex = cachedFirstCalendarIndexOfStreak + i;
            ItemIcon icon = ItemIcon.CreateForItem(RewardManager.Instance.GetItemAt(calendarIndex), streakCells[i].transform, true, false, false, false);
            icon.ExpandToGrid(streakCells[i].transform, streakCells[i].transform, 0);
            icon.gameObject.SetActive(true);
            icon.ColorForReward(calendarIndex, false, i == cachedWhichDayOfStreak);
            streakIcons.Add(icon);
        }
    }

    public void DestroyStreakIcons()
    {
        for (int i = streakIcons.Count - 1; i >= 0; i--)
        {
            if (streakIcons[i] != null)
            {
                DestroyImmediate(streakIcons[i].gameObject);
            }
        }
        streakIcons.Clear();
    }

    public override void SubDisable()
    {
        DestroyStreakIcons();
        dayChest.DestroyIcons();
        bonusChest.DestroyIcons();
    }

    public override void SubAddItems()
    {
        InventoryManager.Instance.AddItem(cachedItem.CloneMe());
    }

    public override void SubAddBonusItems()
    {
        if (cachedAlsoClaimBonus)
        {
            InventoryManager.Instance.AddItem(cachedBonus.CloneMe());
        }
    }
}
