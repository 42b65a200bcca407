/*
 * The menu screens for items and rewards: inventory, daily rewards, challenges, shop, and the
 * claim, unlock, refill, level-up and sell popups' contents. Also the item icon every one of them
 * clones (AugManager's icon prefab), the UI camera their effects face, the pulsing inventory
 * button the icons fly to and the free-reward advert button on the main menu.
 */
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

public static partial class Scenes
{
    /// <summary>Adds the item and reward screens to their panels and fills the claim popups.</summary>
    static void MenuScreens(MenuManager menu, PopupManager popups)
    {
        // The effects face the UI camera.
        Transform uiRoot = menu.menuRoot.transform;
        GameObject uiCamera = Obj("uiCamera", uiRoot);
        uiCamera.AddComponent<Camera>();
        uiCamera.AddComponent<LastUICam>();

        // The main menu's inventory button pulses when an item lands; the free reward sits beside it.
        Transform intro = menu.panels[(int)MenuPanel.PANEL_INTRO].transform;
        GameObject inventoryButton = intro.Find(ButtonType.mainmenu_inventory.ToString()).gameObject;
        popups.inventoryButton = inventoryButton;
        Add<InventoryButtonSurrogate>(inventoryButton, s => s.pulseTweener = inventoryButton.AddComponent<TweenScale>());
        GameObject free = Obj("freeReward", intro);
        free.AddComponent<BoxCollider2D>();
        Add<RewardAdButton>(free, r =>
        {
            r.myplacement = AdPlacements.rewardedVideo;
            r.mainWidget = free.AddComponent<UISprite>();
            r.disabledWidget = Obj("disabled", free.transform).AddComponent<UIWidget>();
            r.subPanels.Add(Label(free.transform, "label", "FREE REWARD"));
            r.subPanels.Add(Label(free.transform, "label2", "WATCH A VIDEO"));
        });

        InventoryPanel(menu.panels[(int)MenuPanel.PANEL_INVENTORY].transform);
        RewardsPanel(menu.panels[(int)MenuPanel.PANEL_REWARDS].transform);
        ChallengePanel(menu.panels[(int)MenuPanel.PANEL_CHALLENGE].transform);

        ShopScreen shop = menu.shopWindow;
        Label(Delegate(shop.transform, "buy", shop, "BuyClicked").transform, "label", "BUY");
        Label(Delegate(shop.transform, "next", shop, "NextClicked").transform, "label", ">");
        Label(Delegate(shop.transform, "previous", shop, "PreviousClicked").transform, "label", "<");

        ClaimPopups(popups);
        ChoicePopups(popups);
    }

    /// <summary>The item icon prefab: its widgets, the tweens the day label and flashing use, the
    /// collider that takes its clicks and straight tween curves.</summary>
    static GameObject IconPrefab()
    {
        GameObject go = PrefabObj("icon");
        UIWidget main = go.AddComponent<UIWidget>();
        BoxCollider2D box = go.AddComponent<BoxCollider2D>();
        go.AddComponent<UIDragDropItem>();
        Add<ItemIcon>(go, i =>
        {
            i.mainWidget = main;
            i.myCollider = box;
            i.backgroundSprite = Obj("backgroundSprite", go.transform).AddComponent<UISprite>();
            i.backgroundSprite.gameObject.AddComponent<TweenColor>();
            i.daySelection = Obj("daySelection", go.transform).AddComponent<UISprite>();
            i.daySelection.gameObject.AddComponent<TweenFill>();
            foreach (FieldInfo f in typeof(ItemIcon).GetFields())
                if (f.FieldType == typeof(AnimationCurve)) f.SetValue(i, Linear());
        });
        go.AddComponent<IconName>().kind = Label(go.transform, "kind");
        return go;
    }

    /// <summary>Names an item icon so a player can type it: after the cell it fills, the challenge
    /// type it stands for, or its place in a chest ("reward_0"); its label says what the sprite shows.</summary>
    public class IconName : MonoBehaviour
    {
        /// <summary>The label that names the item.</summary>
        public UILabel kind;

        void Start()
        {
            ItemIcon icon = GetComponent<ItemIcon>();
            if (name.StartsWith("_BACK_")) return;
            if (icon.readOnlyAugment.myType != AugType.none) kind.text = icon.readOnlyAugment.myName;
            if (name.StartsWith("_FORE_")) name = "reward_" + name.Substring(6, name.IndexOf(' ') - 6);
            else if (icon.linkedheader != null && transform.parent.GetComponent<UIPanel>() != null) name = "challenge_" + icon.linkedChallenge.GetChallengeType();
            else name = "icon_" + transform.parent.name;
        }
    }

    /// <summary>An empty widget an icon is laid into.</summary>
    static UIWidget Cell(Transform parent, string name)
    {
        return Obj(name, parent).AddComponent<UIWidget>();
    }

    /// <summary>A button of the item screens, named after what it does (InventoryButton).</summary>
    static UIWidget InvButton(Transform parent, InventoryButtonType type, string text, ClaimButtonType claim = ClaimButtonType.none)
    {
        GameObject go = Obj(claim == ClaimButtonType.none ? type.ToString() : claim.ToString(), parent);
        UIWidget w = go.AddComponent<UISprite>();
        go.AddComponent<BoxCollider2D>();
        InventoryButton b = go.AddComponent<InventoryButton>();
        b.myButtonType = type;
        b.myClaimType = claim;
        Label(go.transform, "label", text);
        return w;
    }

    /// <summary>Stat lines of an info panel.</summary>
    static StatsGroup StatLines(Transform parent)
    {
        return Add<StatsGroup>(Obj("stats", parent), s =>
        {
            for (int i = 0; i < 3; i++) s.statLabels.Add(Label(s.transform, "stat_" + i));
        });
    }

    /// <summary>PANEL_INVENTORY: sixteen slots, three chest slots with timers, the info panel with sell and
    /// equip, and open, tidy, shop and close.</summary>
    static void InventoryPanel(Transform p)
    {
        Add<Inventory>(p.gameObject, inv =>
        {
            Transform slots = Obj("slots", p).transform;
            for (int i = 0; i < InventoryManager.MAX_ITEMS; i++) inv.slotCells.Add(Cell(slots, "slot_" + i));
            Transform chests = Obj("chests", p).transform;
            for (int i = 0; i < (int)Chest.COUNT; i++)
            {
                inv.chestCells.Add(Cell(chests, "chest_" + i));
                inv.chestTimerLabels.Add(Label(chests, "chestTimer_" + i));
            }
            inv.infoPanel = Add<Info_Generic>(Obj("info", p), info =>
            {
                Transform t = info.transform;
                info.iconSprite = Obj("icon", t).AddComponent<UISprite>();
                info.titleLable = Label(t, "title");
                info.bodyLabel = Label(t, "body");
                info.myStatsgroup = StatLines(t);
                info.sellButton = InvButton(t, InventoryButtonType.sell, "SELL");
                info.sellValueLabel = Label(info.sellButton.transform, "value");
                info.equipButton = InvButton(t, InventoryButtonType.equipChest, "EQUIP");
                info.equipTimeLabel = Label(info.equipButton.transform, "time");
            });
            inv.claimButton = InvButton(p, InventoryButtonType.claimChest, "OPEN");
            InvButton(p, InventoryButtonType.tidy, "TIDY");
            InvButton(p, InventoryButtonType.shop, "SHOP");
            InvButton(p, InventoryButtonType.close, "CLOSE");
        });
    }

    /// <summary>PANEL_REWARDS: the 28 calendar days, the seven streak bonuses, the info panel and the
    /// time to the next reward.</summary>
    static void RewardsPanel(Transform p)
    {
        Add<DailyRewards>(p.gameObject, d =>
        {
            d.titleLabel = Label(p, "title");
            d.timerLabel = Label(p, "timer");
            Transform days = Obj("calendar", p).transform;
            for (int i = 0; i < RewardManager.MAX_ITEMS; i++) d.dayCells.Add(Cell(days, "day_" + i));
            Transform bonuses = Obj("bonuses", p).transform;
            for (int i = 0; i < RewardManager.MAX_BONUS_REWARDS; i++) d.bonusCells.Add(Cell(bonuses, "bonus_" + i));
            d.infoPanel = Add<Info_Rewards>(Obj("info", p), r =>
            {
                Transform t = r.transform;
                r.icon = Obj("icon", t).AddComponent<UISprite>();
                r.headerLabel = Label(t, "title");
                r.bodyLabel = Label(t, "body");
                r.myStatsGroup = StatLines(t);
                r.rewardLabel = Label(t, "state");
                r.rewardWidget = Cell(t, "collected");
                r.inventoryButton = InvButton(t, InventoryButtonType.gotoInventory, "INVENTORY");
                r.inventoryButtonIcon = Obj("icon", r.inventoryButton.transform).AddComponent<UISprite>();
            });
            InvButton(p, InventoryButtonType.shop, "SHOP");
            InvButton(p, InventoryButtonType.close, "CLOSE");
        });
    }

    /// <summary>PANEL_CHALLENGE: the scrolling list with a heading per challenge type, the daily challenge
    /// with its two rewards and timer, and the info panel with its claim button.</summary>
    static void ChallengePanel(Transform p)
    {
        Add<ChallengeScreen>(p.gameObject, c =>
        {
            c.loadedIcons = new List<ItemIcon>();
            c.loadedStuff = new List<UIWidget>();
            c.challengeLabel = Label(p, "title");
            c.timerLabel = Label(p, "timer");
            c.dailyChallengeWidget = Cell(p, "daily");
            c.dailyChallengeWidget.gameObject.AddComponent<BoxCollider2D>();
            EventDelegate.Add(c.dailyChallengeWidget.gameObject.AddComponent<UIButton>().onClick, () => c.BGClicked(true));
            Label(c.dailyChallengeWidget.transform, "title", "DAILY CHALLENGE");
            c.challengeIconHolder = Cell(c.dailyChallengeWidget.transform, "dailyChallenge");
            c.challengeIconHolder2 = Cell(c.dailyChallengeWidget.transform, "dailyReward");
            c.dummyCenterTarget = Cell(c.dailyChallengeWidget.transform, "centre");
            GameObject view = Obj("scrollView", p);
            c.scrollViewPanel = view.AddComponent<UIPanel>();
            view.AddComponent<UICenterOnChild>();
            c.scollBarWidget = Obj("scrollBar", p).AddComponent<UIScrollBar>();
            GameObject header = Obj("header", view.transform);
            c.headerTemplate = header.AddComponent<UIWidget>();
            Add<HeaderTemplate>(header, h =>
            {
                h.headerLabel = Label(header.transform, "type");
                h.statLabel = Label(header.transform, "progress");
            });
            c.infoPanel = Add<Info_Challenge>(Obj("info", p), i =>
            {
                Transform t = i.transform;
                i.headerLabel = Label(t, "progress");
                i.bodyLabel = Label(t, "body");
                i.rewardLabel = Label(t, "reward");
                i.stateLabel = Label(t, "state");
                i.claimButton = InvButton(t, InventoryButtonType.claim, "CLAIM");
            });
            InvButton(p, InventoryButtonType.shop, "SHOP");
            InvButton(p, InventoryButtonType.gotoInventory, "INVENTORY");
        });
    }

    /// <summary>The daily reward, chest and generic claim popups: their chests, the streak cells and the
    /// button that opens a claimed chest.</summary>
    static void ClaimPopups(PopupManager popups)
    {
        DailyRewardsClaimScreen daily = popups.popup_dailyreward.GetComponent<DailyRewardsClaimScreen>();
        popups.popup_dailyreward.icon = Obj("itemIcon", daily.transform).AddComponent<UISprite>();
        daily.dayChest = RewardChestObj(daily.transform, "dayChest");
        daily.bonusChest = RewardChestObj(daily.transform, "bonusChest");
        Transform streak = Obj("streak", daily.transform).transform;
        for (int i = 0; i < RewardManager.BONUS_LENGTH; i++) daily.streakCells.Add(Cell(streak, "streak_" + i));

        ChestClaimScreen chest = popups.popup_chestcomplete.GetComponent<ChestClaimScreen>();
        popups.popup_chestcomplete.icon = Obj("itemIcon", chest.transform).AddComponent<UISprite>();
        chest.myChest = RewardChestObj(chest.transform, "chest");
        Object.DestroyImmediate(chest.clickbutton.gameObject);
        chest.clickbutton = InvButton(chest.transform, InventoryButtonType.none, "TAP TO OPEN", ClaimButtonType.chestClicked);
        chest.bodyLabel.text = "Tap the chest, then each reward!";

        GenericClaimScreen generic = popups.popup_genericclaim.GetComponent<GenericClaimScreen>();
        popups.popup_genericclaim.icon = Obj("itemIcon", generic.transform).AddComponent<UISprite>();
        generic.myChest = RewardChestObj(generic.transform, "chest");
    }

    /// <summary>A reward chest's parts: spawn points, the containers for one to three items, the lid,
    /// clasp and ribbon tweens.</summary>
    static RewardChest RewardChestObj(Transform parent, string name)
    {
        return Add<RewardChest>(Obj(name, parent), c =>
        {
            c.spawnPoints = Widgets(c.transform, "spawn_", 3);
            c.targetContainers = Widgets(c.transform, "one_", 1);
            c.targetContainers2 = Widgets(c.transform, "two_", 2);
            c.targetContainers3 = Widgets(c.transform, "three_", 3);
            c.foregroundIcons = new List<ItemIcon>();
            c.backgroundIcons = new List<ItemIcon>();
            foreach (FieldInfo f in typeof(RewardChest).GetFields())
                if (f.FieldType == typeof(TweenLocalEulers))
                {
                    TweenLocalEulers t = Obj(f.Name, c.transform).AddComponent<TweenLocalEulers>();
                    t.curve = Linear();
                    t.finishLocals = new Vector3(0, 0, 30);
                    t.duration = 0.3f;
                    f.SetValue(c, t);
                }
        });
    }

    static UIWidget[] Widgets(Transform parent, string prefix, int count)
    {
        UIWidget[] list = new UIWidget[count];
        for (int i = 0; i < count; i++) list[i] = Cell(parent, prefix + i);
        return list;
    }

    /// <summary>The unlock, refill, level-up, sell and bonus mission popups: texts and choice buttons.</summary>
    static void ChoicePopups(PopupManager popups)
    {
        PopupWindow w = popups.popup_unlockScreen;
        UnlockScreen unlock = w.GetComponent<UnlockScreen>();
        w.titleLabel.text = "Open it now?";
        unlock.advertWidget = Choice(w, "unlock_advert", unlock, "AdsClicked", "WATCH A VIDEO");
        unlock.keyWidget = Choice(w, "unlock_key", unlock, "KeysClicked", "USE A KEY");
        unlock.goldWidget = Choice(w, "unlock_gold", unlock, "GoldClicked", Inventory.UNLOCK_GOLD_COST + " GOLD");
        Choice(w, "unlock_shop", unlock, "ShopClicked", "SHOP");

        w = popups.popup_refillScreen;
        EnergyScreen energy = w.GetComponent<EnergyScreen>();
        energy.advertWidget = Choice(w, "refill_advert", energy, "AdsClicked", "WATCH A VIDEO");
        energy.refillWidget = Choice(w, "refill_item", energy, "RefillClicked", "USE A REFILL");
        energy.goldWidget = Choice(w, "refill_gold", energy, "GoldClicked", "PAY GOLD");
        Choice(w, "refill_shop", energy, "ShopClicked", "SHOP");

        popups.popup_levelUp.titleLabel.text = "Level up!";
        popups.popup_levelUp.bodyLabel.text = "Your energy is full again!";

        w = popups.popup_minisell;
        MiniSellScreen sell = w.GetComponent<MiniSellScreen>();
        w.titleLabel.text = "Sell how many?";
        Choice(w, "sell_plus", sell, "PlusClicked", "+");
        Choice(w, "sell_minus", sell, "MinusClicked", "-");

        popups.popup_bonusMission.titleLabel.text = "Bonus mission!";
        popups.popup_bonusMission.bodyLabel.text = "Today's special mission is ready. Play it now?";
    }

    static UIWidget Choice(PopupWindow w, string name, MonoBehaviour target, string method, string text)
    {
        UIButton b = Delegate(w.transform, name, target, method);
        Label(b.transform, "label", text);
        return b.GetComponent<UIWidget>();
    }
}
