/*
 * The armoury: WeaponDetails with the weapon prefabs (their parts and tiers), and the weapon
 * panel (WeapSelect, its widgets and the stage the gun stands on).
 */
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

public static partial class Scenes
{
    /// <summary>Adds WeaponDetails, the weapon prefabs and the PANEL_WEAPON screen to the menu scene.</summary>
    static void Armoury(MenuManager menu)
    {
        // The four guns are all the weapons the armoury offers. In each type, the first gun is the
        // default at a gold cost of 0 and the second costs gold. The last argument to Gun is the
        // prefix of the gun's silencer product names.
        Add<WeaponDetails>(Obj("WeaponDetails"), d =>
        {
            // "m40" becomes the products m40_silencer_1 to m40_silencer_3 inside Gun. Enum.Parse
            // throws if any of those names is not a DefaultItems member, so a new gun needs its
            // three silencer products first.
            d.available_snipers.Add(Gun("sniper_bolt", "BOLT 700", WeaponType.sniper, true, 0, "m40"));
            d.available_snipers.Add(Gun("sniper_heavy", "HEAVY .50", WeaponType.sniper, false, 300, "ba50"));
            d.available_rifles.Add(Gun("rifle_carbine", "CARBINE M4", WeaponType.rifle, true, 0, "hb"));
            d.available_rifles.Add(Gun("rifle_battle", "BATTLE 14", WeaponType.rifle, false, 250, "m14"));
        });

        // The stage the gun stands on, with the camera that orbits it.
        Camera stageCamera = Obj("weaponCamera", menu.weaponStage).AddComponent<Camera>();
        // spawn0 stays at the stage's origin and spawn1 sits 3 units along z. spawn0 is also the
        // preview point below.
        Transform spawn0 = Obj("weaponSpawn0", menu.weaponStage).transform;
        Transform spawn1 = Obj("weaponSpawn1", menu.weaponStage).transform;
        spawn1.localPosition = new Vector3(0, 0, 3);

        // The panel is found by its MenuPanel index. This relies on BuildMenu having filled
        // menu.panels in enum order before it calls Armoury.
        GameObject panel = menu.panels[(int)MenuPanel.PANEL_WEAPON];
        Transform p = panel.transform;
        // This UI camera is used only by the part label's line, which links a point seen by the
        // stage camera to the UI.
        Camera uiCamera = Obj("uiCamera", p).AddComponent<Camera>();
        // WeapSelect sits on the panel object itself, so every widget below is a child of the
        // panel or of a widget made here.
        Add<WeapSelect>(panel, w =>
        {
            // WeapSelect's camera is the stage camera, not the UI camera made above.
            w.myCamera = stageCamera;
            w.previewSpawnPoint = spawn0;
            // The preview point is also the first weapon spawn point, so a gun previewed and a gun
            // in slot 0 share a place.
            w.weaponSpawnPoints = new[] { spawn0, spawn1 };
            w.backgroundPanel = Obj("background", p).AddComponent<UIPanel>().transform;
            w.foregroundPanel = Obj("foreground", p).AddComponent<UIPanel>().transform;
            w.mainTitleLabel = Label(p, "weaponName");
            w.previewTextWidget = Obj("preview", p).AddComponent<UITexture>();
            Label(w.previewTextWidget.transform, "text", "PREVIEW");
            w.ownedTextWidget = Obj("owned", p).AddComponent<UITexture>();
            Label(w.ownedTextWidget.transform, "text", "OWNED");
            // Each Delegate makes a named button child whose click calls the named method on
            // WeapSelect. Both unfocus buttons call the same SelectNone.
            w.leftbutton = Delegate(p, "part_previous", w, "PreviousUpgradeClicked").GetComponent<UIWidget>();
            w.rightButton = Delegate(p, "part_next", w, "NextUpgradeClicked").GetComponent<UIWidget>();
            // Both unfocus widgets route to SelectNone; only their names and places differ.
            w.unFocusLeft = Delegate(p, "unfocus_left", w, "SelectNone").GetComponent<UIWidget>();
            w.unFocusRight = Delegate(p, "unfocus_right", w, "SelectNone").GetComponent<UIWidget>();

            // Spring gives each of these widgets a UIWidget of its own and a 0.25 s duration
            // before any setup below runs.
            w.playButton = Spring<BasicSpringWidget>(p, "playWidget");
            // The PLAY label is on the button child, not on the spring widget, so the text moves
            // and fades with the button.
            Label(Delegate(w.playButton.transform, "armoury_play", w, "PlayClicked").transform, "label", "PLAY");
            w.buyButton = Spring<BasicSpringWidget>(p, "buyWidget");
            // The price label is created with no text; it is filled at run time. The same
            // BuyWeaponClicked handler is wired to the weapon list's buy button.
            w.buyButtonLabel = Label(Delegate(w.buyButton.transform, "buy_gun", w, "BuyWeaponClicked").transform, "price");

            // The row of part buttons; each clone shows the one child named after its part.
            w.bottomWidget = Spring<BasicSpringWidget>(p, "partsWidget");
            // The hint is a fixed 400 wide inside the parts row.
            w.slideyWidget = Obj("partsHint", w.bottomWidget.transform).AddComponent<UIWidget>();
            w.slideyWidget.width = 400;
            Label(w.slideyWidget.transform, "text", "Tap a part to upgrade it");
            // One prototype part button, 100 wide. Its sprite widget is shared with the
            // WeaponUpgradeButton as mainWidget.
            GameObject pb = Obj("partButton", w.bottomWidget.transform);
            UIWidget pbWidget = pb.AddComponent<UISprite>();
            pbWidget.width = 100;
            // isMainMenuButton marks this button, unlike the one on the floating label, which only
            // gets mainWidget.
            w.prototypeButton = Add<WeaponUpgradeButton>(pb, b =>
            {
                b.isMainMenuButton = true;
                b.mainWidget = pbWidget;
                b.titleLabel = Label(pb.transform, "name");
                b.starLabel = Label(pb.transform, "stars");
                b.highlightWidget = Obj("focused", pb.transform).AddComponent<UIWidget>();
                // One child per UpgradeType below COUNT, named "part_" plus the enum name (for
                // example "part_magazine"), each calling b.OnClick. So mySprites[i] belongs to the
                // part whose int value is i, and the body part (COUNT) has no child.
                for (int i = 0; i < (int)UpgradeType.COUNT; i++)
                    b.mySprites.Add(Delegate(pb.transform, "part_" + (UpgradeType)i, b, "OnClick").GetComponent<UIWidget>());
            });

            // The floating label over the part the camera faces.
            GameObject lg = Obj("partLabel", w.backgroundPanel);
            // The floating label gets its own UIPanel and lives under the background panel, so it
            // draws as part of the background layer.
            lg.AddComponent<UIPanel>();
            w.prototypeLabel = Add<UpgradeLabel>(lg, l =>
            {
                // The main widget carries a collider and a WeaponUpgradeButton that shares the
                // label's widget, so the floating label itself can be tapped.
                GameObject mw = Obj("mainWidget", lg.transform);
                l.mainWidget = mw.AddComponent<UIWidget>();
                l.myCollider = mw.AddComponent<BoxCollider2D>();
                Add<WeaponUpgradeButton>(mw, b => b.mainWidget = l.mainWidget);
                l.titleLabel = Label(mw.transform, "title");
                l.midLabel = Label(mw.transform, "info");
                // The line needs both cameras: the stage camera to place the part's point and the
                // UI camera to place the label's end.
                l.myLine = Add<NGUILINE>(Obj("line", lg.transform), n =>
                {
                    // n.gameObject is the "line" object passed to Add, so the widget sits beside
                    // the NGUILINE.
                    n.myWidget = n.gameObject.AddComponent<UIWidget>();
                    n.worldCamera = stageCamera;
                    n.uiCamera = uiCamera;
                });
            });

            // The tier arrows call WeapSelect, not UpgradeWidget, while the buy actions below call
            // UpgradeWidget.ButtonClicked.
            w.upgradeWidget = Spring<UpgradeWidget>(p, "upgradeWidget", u =>
            {
                u.titleLabel = Label(u.transform, "title");
                u.midLabel = Label(u.transform, "info");
                // Increment and decrement each get a GenericButton on the same object as their
                // delegate button.
                u.incrementButton = Delegate(u.transform, "tier_next", w, "IncrementPreviewValue").gameObject.AddComponent<GenericButton>();
                u.decrementButton = Delegate(u.transform, "tier_previous", w, "DecrementPreviewValue").gameObject.AddComponent<GenericButton>();
                // Buttons with fixed text discard their label. The shop, gold and silver buttons
                // keep theirs, created empty, so their prices can be written later.
                u.myOwnedButton = BuyAction(u, "upgrade_owned", "OWNED", out _);
                u.myBuyButton = BuyAction(u, "upgrade_shop", "", out u.myBuyWidgetText);
                u.myUpgradeButton = BuyAction(u, "upgrade_charge", "USE UPGRADE", out _);
                u.myGoldButton = BuyAction(u, "upgrade_gold", "", out u.myGoldWidgetText);
                u.mySilverButton = BuyAction(u, "upgrade_silver", "", out u.mySilverWidgetText);
                u.myBuyPreviousFirstButton = BuyAction(u, "upgrade_previous", "BUY THE TIER BEFORE", out _);
                // The preview-only notice is a plain widget with a label and no click handler.
                u.myPreviewOnlyButton = Obj("upgrade_preview", u.transform).AddComponent<UIWidget>();
                Label(u.myPreviewOnlyButton.transform, "label", "BUY THE GUN FIRST");
            });

            // Spring sets mainWidget before this setup runs, so mainWidget already exists here for
            // the width and reference assignments.
            w.infoWidget = Spring<InfoWidget>(p, "infoWidget", i =>
            {
                i.mainWidget.width = 700;
                i.referenceWidget = i.mainWidget;
                // A single stat row prototype for the info widget, built the same way as the
                // weapon list's stat row.
                i.protoLabel = StatRow(i.transform, "statRow");
            });

            w.minStatsWidget = Spring<MinStatsWidget>(p, "minStatsWidget", m =>
            {
                m.titleLabel = Label(m.transform, "title");
                m.damageLabel = Label(m.transform, "damage");
                m.rangeLabel = Label(m.transform, "range");
                m.speedLabel = Label(m.transform, "speed");
            });

            // Each slot is a delegate button that calls SelectWeapon0 or SelectWeapon1. The slot's
            // sprite is read from that button's object, and each slot has its own list.
            w.weaponTypeWidget = Spring<WeaponTypeWidget>(p, "weaponTypeWidget", t =>
            {
                Transform s0 = Delegate(t.transform, "slot_0", w, "SelectWeapon0").transform;
                t.primarySprite = s0.GetComponent<UISprite>();
                t.primaryName = Label(s0, "name");
                t.primaryAlphaTweener = Tween<TweenAlpha>(s0, "selected");
                t.primaryScaleTweener = Tween<TweenScale>(s0, "selectedScale");
                // The slot number passed here becomes WeaponList.mySlot, so the two lists differ
                // only by name and slot.
                t.primaryWeaponList = List(t.transform, "weaponList_0", 0, w, t);
                Transform s1 = Delegate(t.transform, "slot_1", w, "SelectWeapon1").transform;
                t.secondarySprite = s1.GetComponent<UISprite>();
                t.secondaryName = Label(s1, "name");
                t.secondaryAlphaTweener = Tween<TweenAlpha>(s1, "selected");
                t.secondaryScaleTweener = Tween<TweenScale>(s1, "selectedScale");
                t.secondaryWeaponList = List(t.transform, "weaponList_1", 1, w, t);
            });
        });
    }

    /// <summary>A widget that springs in and out, its own widget fading with it.</summary>
    static T Spring<T>(Transform parent, string name, System.Action<T> setup = null) where T : BasicSpringWidget
    {
        // Spring builds the object and its UIWidget before adding T.
        GameObject go = Obj(name, parent);
        UIWidget widget = go.AddComponent<UIWidget>();
        // Inside Add's setup, mainWidget and duration are set before the caller's setup. That lets
        // a setup read mainWidget (InfoWidget does) or override the 0.25 s duration.
        return Add<T>(go, s =>
        {
            s.mainWidget = widget;
            s.duration = 0.25f;
            setup?.Invoke(s);
        });
    }

    /// <summary>One of the upgrade widget's buy buttons: each runs the action it last cached.</summary>
    static UIWidget BuyAction(UpgradeWidget u, string name, string text, out UILabel label)
    {
        // Every buy button calls the same UpgradeWidget.ButtonClicked; the buttons differ only by
        // name and label.
        UIButton b = Delegate(u.transform, name, u, "ButtonClicked");
        // Text may be empty; the label is still created so callers can keep it through the out
        // parameter.
        label = Label(b.transform, "label", text);
        // The caller stores the button object's UIWidget, not the UIButton.
        return b.GetComponent<UIWidget>();
    }

    /// <summary>A tweener on its own widget.</summary>
    static T Tween<T>(Transform parent, string name) where T : UITweener
    {
        // The tweener gets its own object with a UIWidget, so it has a widget beside it to act on.
        GameObject go = Obj(name, parent);
        go.AddComponent<UIWidget>();
        return go.AddComponent<T>();
    }

    /// <summary>A stat row: title, value, added value, bar, and the mark of a stat below the mission's minimum.</summary>
    static StatLabel StatRow(Transform parent, string name)
    {
        GameObject go = Obj(name, parent);
        UIWidget widget = go.AddComponent<UIWidget>();
        // Each stat row is 30 high and has a BoxCollider2D, so rows can be hit by taps.
        widget.height = 30;
        go.AddComponent<BoxCollider2D>();
        return Add<StatLabel>(go, s =>
        {
            s.mainWidget = widget;
            s.lbl_Title = Label(go.transform, "title");
            s.lbl_Value = Label(go.transform, "value");
            s.lbl_AddedValue = Label(go.transform, "added");
            // bottom_focused holds the widget of a TweenAlpha object, not the tweener itself.
            s.bottom_focused = Tween<TweenAlpha>(go.transform, "bottom_focused").GetComponent<UIWidget>();
            // The below-minimum mark is a widget carrying a fixed "BELOW MINIMUM" text.
            s.highlightWidget = Obj("belowMinimum", go.transform).AddComponent<UIWidget>();
            Label(s.highlightWidget.transform, "text", "BELOW MINIMUM");
        });
    }

    /// <summary>The list of guns for one slot: a header per weapon type, a row per gun, the stat rows at
    /// maximum tier, and select, preview and buy buttons.</summary>
    static WeaponList List(Transform parent, string name, int slot, WeapSelect w, WeaponTypeWidget t)
    {
        // One list per slot, called with slot 0 or 1.
        GameObject go = Obj(name, parent);
        return Add<WeaponList>(go, l =>
        {
            // mySlot is the slot number the caller gave (0 or 1).
            l.mySlot = slot;
            GameObject view = Obj("scrollView", go.transform);
            // The scroll view's object carries a UIPanel, the UIScrollView and a UICenterOnChild.
            view.AddComponent<UIPanel>();
            l.scrollView = view.AddComponent<UIScrollView>();
            view.AddComponent<UICenterOnChild>();
            // The row prototype and the header prototype are both children of the scroll view, so
            // they scroll with it.
            GameObject row = Obj("weaponRow", view.transform);
            UIWidget rowWidget = row.AddComponent<UISprite>();
            // Rows are 60 high and have a collider, so they can be tapped.
            rowWidget.height = 60;
            row.AddComponent<BoxCollider2D>();
            l.defaultButton = Add<WeaponListButton>(row, b =>
            {
                b.myWidget = rowWidget;
                b.myTitle = Label(row.transform, "name");
                b.selectionTweener = Tween<TweenAlpha>(row.transform, "selectionTweener");
                b.selectionTweener2 = Tween<TweenColor>(row.transform, "selectionTweener2");
                b.ownedSprite = Obj("notOwned", row.transform).AddComponent<UISprite>();
                Label(b.ownedSprite.transform, "text", "NOT OWNED");
            });
            // WeaponRowName is added after WeaponListButton, so the button is on the object when
            // the rename's Start looks it up.
            row.AddComponent<WeaponRowName>();
            GameObject header = Obj("header", view.transform);
            // The header prototype carries a widget and a title label only.
            l.defaultHeader = Add<WeaponListHeader>(header, h =>
            {
                h.myWidget = header.AddComponent<UIWidget>();
                h.myLabel = Label(header.transform, "title");
            });
            // Select and preview both call the type widget's SelectWeaponClicked. Buy calls
            // WeapSelect's BuyWeaponClicked, the same handler as the panel's buy button.
            GameObject side = Obj("sidePanel", go.transform);
            l.sidePanel = side.AddComponent<UIWidget>();
            l.defaultStatlabel = StatRow(side.transform, "statRow");
            l.upgradesLabel = Label(side.transform, "upgrades");
            l.selectButton = Delegate(side.transform, "weapon_select", t, "SelectWeaponClicked").GetComponent<UIWidget>();
            Label(l.selectButton.transform, "label", "SELECT");
            l.previewButton = Delegate(side.transform, "weapon_preview", t, "SelectWeaponClicked").GetComponent<UIWidget>();
            Label(l.previewButton.transform, "label", "PREVIEW");
            l.buyButton = Delegate(side.transform, "weapon_buy", w, "BuyWeaponClicked").GetComponent<UIWidget>();
            l.buyButtonLabel = Label(l.buyButton.transform, "price");
        });
    }

    /// <summary>Names a gun's row in the weapon list after the gun, so a player can type it.</summary>
    public class WeaponRowName : MonoBehaviour
    {
        /// <summary>
        /// Renaming waits for Start, so it sees whatever weapon the row has cached by then.
        /// </summary>
        void Start()
        {
            WeaponListButton row = GetComponent<WeaponListButton>();
            // A row caching the gun with payload "rifle_battle" becomes "weapon_rifle_battle", the
            // same name as that gun's prefab. A row with no cached weapon keeps its name.
            if (row.myCachedWeapon != null) name = "weapon_" + row.myCachedWeapon.myPayload;
        }
    }

    /// <summary>
    /// There are four names, so tierNames[t] in Part supports at most four tiers for any part but
    /// the body, whose sub name does not read it.
    /// </summary>
    static readonly string[] tierNames = { "Standard", "Improved", "Advanced", "Elite" };

    /// <summary>A weapon prefab: its parts with their tiers (the muzzle's sold as the gun's silencer
    /// products), the points the cameras read, and an animator whose states send the events their clips hold.</summary>
    static Weapon Gun(string payload, string title, WeaponType type, bool isDefault, int goldCost, string silencer)
    {
        // The prefab is named "weapon_" plus the payload, for example "weapon_sniper_bolt".
        GameObject go = PrefabObj("weapon_" + payload);
        // Each tuple below becomes one StateEvent. Both reload states send ReloadComplete, and
        // both fire states send OnFireComplete at 0.3 s.
        Animator animator = go.AddComponent<Animator>();
        // State, event time (seconds at speed 1) and the method its clip sends.
        foreach ((string state, float time, string method) in new[]
        {
            ("Show", 0.5f, "OnShowComplete"), ("Hide", 0.4f, "OnHideComplete"),
            ("Reload", 1.5f, "ReloadComplete"), ("Reload Double", 1.8f, "ReloadComplete"),
            ("FireSingle", 0.3f, "OnFireComplete"), ("FireHigh", 0.3f, "OnFireComplete"),
            ("Zoom", 0.25f, "OnZoomComplete"), ("UnZoom", 0.25f, "OnUnZoomComplete"),
            ("Slide", 0.6f, "OnBreechComplete"),
        })
            animator.events.Add(new Animator.StateEvent { state = state, time = time, method = method });

        // Everything below is set inside Add's setup on the new Weapon.
        Weapon w = Add<Weapon>(go, g =>
        {
            g.myName = title;
            g.myPayload = payload;
            g.myWeaponType = type;
            g.isDefaultWeapon = isDefault;
            g.goldCost = goldCost;
            // Only snipers are bolt or breach action.
            g.isBoltOrBreachAction = type == WeaponType.sniper;
            g.myAnimator = animator;
            // These points are plain children of the gun. Only the bullet spawn point and the
            // zoomed camera point are moved off the gun's origin.
            g.rotationalCentre = Obj("rotationalCentre", go.transform).transform;
            g.bulletSpawnPosition = Obj("bulletSpawnPosition", go.transform).transform;
            g.bulletSpawnPosition.localPosition = new Vector3(0, 0.05f, 1.1f);
            g.zoomedCameraPoint = Obj("zoomedCameraPoint", go.transform).transform;
            g.zoomedCameraPoint.localPosition = new Vector3(0, 0.15f, -0.2f);
            g.arms = Obj("arms", go.transform).transform;
            // The scope camera's object is created with false, unlike the other points.
            g.myScopeCamera = Obj("scopeCamera", go.transform, false).AddComponent<Camera>();
            // The list order fixes the indices used below: 4 is the barrel and 5 the muzzle.
            // Reordering the list changes which parts get silencers and gold-only tiers. The loop
            // after the list sets shop items only on muzzle tiers 1 to 3, leaving tier 0 as the
            // bare muzzle.
            List<WeaponUpgrade> parts = new List<WeaponUpgrade>
            {
                Part(go.transform, UpgradeType.magazine, "Magazine", new Vector3(0, -0.12f, 0.1f), 4),
                Part(go.transform, UpgradeType.sights, "Scope", new Vector3(0, 0.15f, 0), 4),
                Part(go.transform, UpgradeType.grip, "Grip", new Vector3(0, -0.1f, -0.35f), 4),
                Part(go.transform, UpgradeType.receiver, "Receiver", Vector3.zero, 4),
                Part(go.transform, UpgradeType.barrel, "Barrel", new Vector3(0, 0.05f, 0.6f), 4),
                Part(go.transform, UpgradeType.muzzle, "Muzzle", new Vector3(0, 0.05f, 1.05f), 4),
                // The whole gun: the body shown in every view, one tier.
                Part(go.transform, UpgradeType.COUNT, title, Vector3.zero, 1),
            };
            // The muzzle's first tier is the bare muzzle, the others the gun's silencers, sold as shop
            // products; the barrel's top two tiers are sold for gold only.
            for (int t = 1; t < 4; t++) parts[5].subs[t].shopItem = (DefaultItems)System.Enum.Parse(typeof(DefaultItems), silencer + "_silencer_" + t);
            // Barrel tiers 2 and 3, named "Advanced Barrel" and "Elite Barrel", are gold-only.
            parts[4].subs[2].goldOnly = parts[4].subs[3].goldOnly = true;
            // myUpgrades is a non-public instance field set by reflection. If it is renamed,
            // GetField returns null and SetValue throws. The same reflection then sets baseSpeed
            // to 10 and maxSpeed to 15 for rifles only; snipers keep their own values.
            typeof(Weapon).GetField("myUpgrades", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(g, parts);
            // A rifle fires fast: its shots come sooner than a fire animation's end.
            if (type == WeaponType.rifle)
                foreach ((string stat, float value) in new[] { ("baseSpeed", 10f), ("maxSpeed", 15f) })
                    typeof(Weapon).GetField(stat, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(g, value);
        });
        return w;
    }

    /// <summary>One part of a gun: a bone with a renderer per tier, a line target and the point the
    /// armoury camera looks from.</summary>
    static WeaponUpgrade Part(Transform gun, UpgradeType type, string name, Vector3 at, int tiers)
    {
        // The bone is named after the part type, for example "magazine", or "body" for the whole
        // gun (COUNT).
        Transform bone = Obj(type == UpgradeType.COUNT ? "body" : type.ToString(), gun).transform;
        bone.localPosition = at;
        // lineTarget and rotationalExtent start at the bone's origin as its children.
        WeaponUpgrade wu = new WeaponUpgrade
        {
            upgradeName = name,
            myType = type,
            boneOrParentTransform = bone,
            lineTarget = Obj("lineTarget", bone).transform,
            rotationalExtent = Obj("rotationalExtent", bone).transform,
            solos = new List<SoloUpgrade>(),
            subs = new List<Sub>(),
        };
        // The point is moved before LookAt. Turning first would aim from the bone's own origin, so
        // the view point would not face the part from its offset.
        wu.rotationalExtent.localPosition = new Vector3(-0.9f, 0.2f, 0);
        wu.rotationalExtent.LookAt(bone);
        // One child per tier, named bone plus index, for example "barrel_0" to "barrel_3", or just
        // "body_0" for the one-tier body.
        for (int t = 0; t < tiers; t++)
        {
            GameObject tier = Obj(bone.name + "_" + t, bone);
            // Each tier gets an empty mesh and its own material, both named after the tier.
            tier.AddComponent<MeshFilter>().sharedMesh = new Mesh { name = tier.name };
            MeshRenderer r = tier.AddComponent<MeshRenderer>();
            r.sharedMaterial = new Material(Shader.Find("Custom/WeaponShader_Solid")) { name = tier.name };
            // Sub names join the tier name and part name, so tier 3 of the barrel is "Elite
            // Barrel". The body's single sub has an empty name.
            wu.subs.Add(new Sub { myObject = r, name = type == UpgradeType.COUNT ? "" : tierNames[t] + " " + name });
        }
        return wu;
    }
}
