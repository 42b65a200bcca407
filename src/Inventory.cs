/*
 * The inventory screen (PANEL_INVENTORY) over InventoryManager. It shows one icon per inventory
 * slot and one per chest slot with its unlock timer, and the info panel for the icon last tapped.
 * Its buttons sell the selected stack through the mini sell popup, put a selected chest into a
 * free chest slot, tidy (stack and sort) the slots, open a chest whose timer has run out or offer
 * the unlock choices (advert, key, gold, shop) for one still locked, go to the shop, and close the
 * screen. Dropping one icon on another stacks them, or swaps them when they cannot stack. Any
 * change marks the cache dirty and the icons are rebuilt on the next update.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// The inventory screen and its buttons.
/// </summary>
public class Inventory : IconContainer
{
    /// <summary>
    /// Gold paid to open a locked chest at once.
    /// </summary>
    public const int UNLOCK_GOLD_COST = 1;

    public static Inventory Instance;

    [Header("Public Members")]
    public Info_Generic infoPanel;

    /// <summary>
    /// One cell per InventoryManager slot and one per chest slot, in order.
    /// </summary>
    public List<UIWidget> slotCells = new List<UIWidget>();
    public List<UIWidget> chestCells = new List<UIWidget>();
    public List<UILabel> chestTimerLabels = new List<UILabel>();

    /// <summary>
    /// The claim button, shown while an equipped chest slot is selected.
    /// </summary>
    public UIWidget claimButton;

    [Header("Debug (ReadOnly)")]
    public bool isCacheDirty;
    public List<ItemIcon> loadedIcons = new List<ItemIcon>();
    public List<ItemIcon> chestIcons = new List<ItemIcon>();
    public ItemIcon lastSelectedIcon;
    public int lastSelectedIndex = 0;
    public int lastSelectedChest = -1;
    public ItemIcon draggedIcon;
    public Chest pendingUnlockChest = Chest.COUNT;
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

        ReminderManager.ClearBlobs(BlobType.inventory);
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
            isCacheDirty = false;
            ReloadIcons();
        }

        if (Time.unscaledTime > lastUpdateTime + 1.0f)
        {
            lastUpdateTime = Time.unscaledTime;
            UpdateChestTimers();
        }
    }

    public void UpdateChestTimers()
    {
        for (int i = 0; i < chestTimerLabels.Count && i < (int)Chest.COUNT; i++)
        {
            Chest chest = (Chest)i;
            if (chest.GetAugType() == AugType.none)
            {
                chestTimerLabels[i].text = string.Empty;
            }
            else
            {
                long timeLeft = chest.GetTimeLeft("inventory_screen");
                chestTimerLabels[i].text = (timeLeft <= 0) ? "Open me!" : TimeManager.FormatDay(timeLeft);
            }
        }
    }

    public void DestroyIcons()
    {
        for (int i = loadedIcons.Count - 1; i >= 0; i--)
        {
            if (loadedIcons[i] != null)
            {
                DestroyImmediate(loadedIcons[i].gameObject);
            }
        }
        for (int i = chestIcons.Count - 1; i >= 0; i--)
        {
            if (chestIcons[i] != null)
            {
                DestroyImmediate(chestIcons[i].gameObject);
            }
        }
        loadedIcons.Clear();
        chestIcons.Clear();
    }

    public void ReloadIcons()
    {
        isCacheDirty = false;
        DestroyIcons();

        InventoryManager.Instance.CheckConsistency();

        for (int i = 0; i < slotCells.Count && i < InventoryManager.Instance.items.Count; i++)
        {
            ItemIcon icon = ItemIcon.CreateForItem(InventoryManager.Instance.items[i], slotCells[i].transform, false, false, false, false);
            icon.ExpandToGrid(slotCells[i].transform, slotCells[i].transform, 0);
            icon.SetNotifyIconContainer(this);
            icon.ShowBackground(true);
            icon.gameObject.SetActive(true);
            loadedIcons.Add(icon);
        }

        for (int i = 0; i < chestCells.Count && i < (int)Chest.COUNT; i++)
        {
            ItemIcon icon = ItemIcon.CreateForType(((Chest)i).GetAugType(), chestCells[i].transform, true);
            icon.ExpandToGrid(chestCells[i].transform, chestCells[i].transform, 0);
            icon.SetNotifyIconContainer(this);
            icon.ShowBackground(true);
            icon.gameObject.SetActive(true);
            chestIcons.Add(icon);
        }

        UpdateChestTimers();

        // Keep the selection on the same slot across rebuilds.
        if (lastSelectedChest > -1 && lastSelectedChest < chestIcons.Count)
        {
            IconClicked(chestIcons[lastSelectedChest]);
        }
        else if (lastSelectedIndex > -1 && lastSelectedIndex < loadedIcons.Count)
        {
            IconClicked(loadedIcons[lastSelectedIndex]);
        }
    }

    public override void IconClicked(ItemIcon inIcon)
    {
        base.IconClicked(inIcon);

        foreach (ItemIcon icon in loadedIcons)
        {
            icon.Select(false, ItemIcon.DONT_MODIFY_CENTER_COMPONENT);
        }
        foreach (ItemIcon icon in chestIcons)
        {
            icon.Select(false, ItemIcon.DONT_MODIFY_CENTER_COMPONENT);
        }
        inIcon.Select(true, ItemIcon.DONT_MODIFY_CENTER_COMPONENT);

        lastSelectedIcon = inIcon;
        lastSelectedIndex = loadedIcons.IndexOf(inIcon);
        lastSelectedChest = chestIcons.IndexOf(inIcon);

        Augment augment = inIcon.readOnlyAugment;
        if (lastSelectedChest > -1)
        {
            // An equipped chest is opened from here, not equipped again or sold.
            infoPanel.ManualStart(augment, false);
            infoPanel.equipButton.gameObject.SetActive(false);
            claimButton.gameObject.SetActive(augment.myType != AugType.none);
        }
        else
        {
            infoPanel.ManualStart(augment, augment.myType != AugType.none);
            claimButton.gameObject.SetActive(false);
        }
    }

    public override void ButtonClicked(InventoryButtonType inType)
    {
        base.ButtonClicked(inType);

        switch (inType)
        {
            case InventoryButtonType.sell:
                SellSelected();
                break;
            case InventoryButtonType.equipChest:
                EquipSelectedChest();
                break;
            case InventoryButtonType.tidy:
                InventoryManager.Instance.SortMe();
                InvalidateCache();
                break;
            case InventoryButtonType.claimChest:
                ClaimSelectedChest();
                break;
            case InventoryButtonType.shop:
                OpenShop();
                break;
            case InventoryButtonType.close:
                MenuManager.Instance.SetPanel(MenuPanel.PANEL_INTRO);
                break;
        }
    }

    public Augment selectedItem
    {
        get
        {
            if (lastSelectedIndex > -1 && lastSelectedIndex < InventoryManager.Instance.items.Count)
            {
                return InventoryManager.Instance.items[lastSelectedIndex];
            }
            return null;
        }
    }

    public void SellSelected()
    {
        Augment item = selectedItem;
        if (item == null || item.myType == AugType.none || item.isCash)
        {
            return;
        }
        PopupManager.Instance.ShowPopup_MiniSell(SellConfirmed, NullCallback, item);
    }

    public void SellConfirmed()
    {
        MiniSellScreen.lastInstance.PerformSell();
        InvalidateCache();
    }

    /// <summary>
    /// Moves one chest from the selected stack into the first free chest slot and starts its timer.
    /// </summary>
    public void EquipSelectedChest()
    {
        Augment item = selectedItem;
        int slot = InventoryManager.Instance.GetFirstEmptyChestSlotIndex();
        if (item == null || !item.isChest || slot < 0)
        {
            return;
        }

        Chest chest = (Chest)slot;
        chest.SetAugType(item.myType);
        chest.SetEquippedTimestamp();
        SaveDataManager.SaveAnalytics();

        item.actualStackSize--;
        if (item.actualStackSize <= 0)
        {
            InventoryManager.Instance.DestroyItem(item);
        }
        else
        {
            InventoryManager.Instance.SaveToDisk();
        }

        lastSelectedChest = slot;
        lastSelectedIndex = -1;
        SoundManager.Instance.PlaySound(SoundID.item_pickup);
        InvalidateCache();
    }

    /// <summary>
    /// Opens the selected chest when its timer has run out, otherwise offers the unlock choices.
    /// </summary>
    public void ClaimSelectedChest()
    {
        if (lastSelectedChest < 0)
        {
            return;
        }
        Chest chest = (Chest)lastSelectedChest;
        if (chest.GetAugType() == AugType.none)
        {
            return;
        }

        if (chest.GetTimeLeft("inventory_claim") <= 0)
        {
            OpenChest(chest);
        }
        else
        {
            pendingUnlockChest = chest;
            PopupManager.Instance.ShowPopup_Unlock(UnlockByAdvert, UnlockByKey, UnlockByGold, OpenShop, NullCallback);
        }
    }

    /// <summary>
    /// Rolls three rewards for the chest, empties its slot, counts the unlock for the crate
    /// challenges and shows the chest claim popup, which grants them.
    /// </summary>
    public void OpenChest(Chest inChest)
    {
        Augment chestAugment = AugManager.Instance.DefaultAugForType(inChest.GetAugType());
        Augment[] rewards = LootGenerator.GenerateLoot(inChest, 3);

        inChest.SetAugType(AugType.none);
        ChallengeType.chest_unlocks.AddCounter();
        Stats.Instance.CheckCompletion();

        PopupManager.Instance.ShowPopup_ClaimChest(inChest, chestAugment, rewards);
        InvalidateCache();
    }

    public void OpenPendingChest()
    {
        OpenChest(pendingUnlockChest);
    }

    public void UnlockByAdvert()
    {
        RewardAds.Instance.ShowRewardAd(AdPlacements.chest, OpenPendingChest);
    }

    public void UnlockByKey()
    {
        InventoryManager.Instance.RemoveChargeOfType(AugType.key);
        OpenPendingChest();
    }

    public void UnlockByGold()
    {
        Stats.AddGold(-UNLOCK_GOLD_COST, true);
        OpenPendingChest();
    }

    public void OpenShop()
    {
        MenuManager.Instance.SetPanel(MenuPanel.PANEL_SHOP);
    }

    public void NullCallback()
    {
    }

    public override void IconDragStart(ItemIcon inIcon)
    {
        draggedIcon = loadedIcons.Contains(inIcon) ? inIcon : null;
    }

    /// <summary>
    /// The dragged stack lands on inIcon: stack them, or swap them when they cannot stack.
    /// </summary>
    public override void IconDrop(ItemIcon inIcon)
    {
        if (draggedIcon == null || draggedIcon == inIcon || !loadedIcons.Contains(inIcon))
        {
            return;
        }

        Augment source = draggedIcon.readOnlyAugment;
        Augment target = inIcon.readOnlyAugment;
        if (!InventoryManager.Instance.CombineItems(source, target))
        {
            InventoryManager.Instance.SwapItems(source, target);
        }
        lastSelectedIndex = loadedIcons.IndexOf(inIcon);
        lastSelectedChest = -1;
    }

    public override void IconDragEnd(ItemIcon inIcon)
    {
        draggedIcon = null;
        InvalidateCache();
    }
}
