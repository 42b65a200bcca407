/*
 * The daily reward calendar screen (PANEL_REWARDS) over RewardManager. It shows the 28 days of
 * the month, each coloured by its state with today's day number marked, and the seven streak
 * bonuses, plus the count of days collected and the time to the next reward. Tapping an icon
 * fills the reward info panel. RewardManager and the claim popups mark the cache dirty and the
 * icons are rebuilt on the next update.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// The daily reward calendar screen.
/// </summary>
public class DailyRewards : IconContainer
{
    public static DailyRewards Instance;

    [Header("Public Members")]
    public Info_Rewards infoPanel;

    /// <summary>
    /// One cell per calendar day and one per streak bonus, in order.
    /// </summary>
    public List<UIWidget> dayCells = new List<UIWidget>();
    public List<UIWidget> bonusCells = new List<UIWidget>();

    public UILabel titleLabel, timerLabel;

    [Header("Debug (ReadOnly)")]
    public bool isCacheDirty;
    public List<ItemIcon> dayIcons = new List<ItemIcon>();
    public List<ItemIcon> bonusIcons = new List<ItemIcon>();
    public ItemIcon lastSelectedIcon;
    public float lastUpdateTime;

    public override void Awake()
    {
        base.Awake();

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

    public override void OnEnable()
    {
        base.OnEnable();
        isCacheDirty = true;

        ReminderManager.ClearBlobs(BlobType.rewards);
    }

    /// <summary>
    /// Rebuilds the icons on the next update.
    /// </summary>
    public void InvalidateCache()
    {
        isCacheDirty = true;
    }

    public void Update()
    {
        if (Bootstrap.BootstrapFinished && isCacheDirty)
        {
            ReloadIcons();
        }

        if (Time.unscaledTime > lastUpdateTime + 1.0f)
        {
            lastUpdateTime = Time.unscaledTime;
            timerLabel.text = "Next reward:\n" + TimeManager.FormatDay(System.Math.Max(0L, RewardManager.Instance.timeTillNextDay));
        }
    }

    public void DestroyIcons()
    {
        for (int i = dayIcons.Count - 1; i >= 0; i--)
        {
            if (dayIcons[i] != null)
            {
                DestroyImmediate(dayIcons[i].gameObject);
            }
        }
        for (int i = bonusIcons.Count - 1; i >= 0; i--)
        {
            if (bonusIcons[i] != null)
            {
                DestroyImmediate(bonusIcons[i].gameObject);
            }
        }
        dayIcons.Clear();
        bonusIcons.Clear();
    }

    public void ReloadIcons()
    {
        // Rebuild marks the cache dirty again, so clear the flag after it.
        if (RewardManager.Instance.items.Count == 0)
        {
            RewardManager.Instance.Rebuild();
        }
        isCacheDirty = false;

        int selectedDay = dayIcons.IndexOf(lastSelectedIcon);
        int selectedBonus = bonusIcons.IndexOf(lastSelectedIcon);
        DestroyIcons();

        int today = (int)SaveDataManager.Instance.playerAnalytics.currentDayOfCalendar;

        for (int i = 0; i < dayCells.Count && i < RewardManager.MAX_ITEMS; i++)
        {
            ItemIcon icon = ItemIcon.CreateForItem(RewardManager.Instance.GetItemAt(i), dayCells[i].transform, false, false, false, false);
            icon.ExpandToGrid(dayCells[i].transform, dayCells[i].transform, 0);
            icon.SetNotifyIconContainer(this);
            icon.gameObject.SetActive(true);
            icon.ColorForReward(i, false, i == today);
            dayIcons.Add(icon);
        }

        for (int i = 0; i < bonusCells.Count && i < RewardManager.MAX_BONUS_REWARDS; i++)
        {
            ItemIcon icon = ItemIcon.CreateForItem(RewardManager.Instance.GetBonusAt(i), bonusCells[i].transform, false, false, false, false);
            icon.ExpandToGrid(bonusCells[i].transform, bonusCells[i].transform, 0);
            icon.ColorForReward(i, true, false);
            icon.SetNotifyIconContainer(this);
            icon.gameObject.SetActive(true);
            bonusIcons.Add(icon);
        }

        titleLabel.text = "Daily Rewards " + RewardManager.Instance.NumCompleted() + "/" + RewardManager.MAX_ITEMS;

        // Keep the selection across rebuilds; today's reward is selected at first.
        if (selectedBonus > -1 && selectedBonus < bonusIcons.Count)
        {
            IconClicked(bonusIcons[selectedBonus]);
        }
        else if (selectedDay > -1 && selectedDay < dayIcons.Count)
        {
            IconClicked(dayIcons[selectedDay]);
        }
        else if (today < dayIcons.Count)
        {
            IconClicked(dayIcons[today]);
        }
    }

    public override void IconClicked(ItemIcon inIcon)
    {
        base.IconClicked(inIcon);

        foreach (ItemIcon icon in dayIcons)
        {
            icon.Select(false, ItemIcon.DONT_MODIFY_CENTER_COMPONENT);
        }
        foreach (ItemIcon icon in bonusIcons)
        {
            icon.Select(false, ItemIcon.DONT_MODIFY_CENTER_COMPONENT);
        }
        inIcon.Select(true, ItemIcon.DONT_MODIFY_CENTER_COMPONENT);
        lastSelectedIcon = inIcon;

        infoPanel.ManualStart(inIcon.readOnlyAugment, bonusIcons.Contains(inIcon));
    }

    public override void ButtonClicked(InventoryButtonType inType)
    {
        base.ButtonClicked(inType);

        switch (inType)
        {
            case InventoryButtonType.gotoInventory:
                MenuManager.Instance.SetPanel(MenuPanel.PANEL_INVENTORY);
                break;
            case InventoryButtonType.shop:
                MenuManager.Instance.SetPanel(MenuPanel.PANEL_SHOP);
                break;
            case InventoryButtonType.timeForward:
                RewardManager.Instance.AdvanceDays(1);
                break;
            case InventoryButtonType.close:
                MenuManager.Instance.SetPanel(MenuPanel.PANEL_INTRO);
                break;
        }
    }
}
