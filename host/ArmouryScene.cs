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
        Add<WeaponDetails>(Obj("WeaponDetails"), d =>
        {
            d.available_snipers.Add(Gun("sniper_bolt", "BOLT 700", WeaponType.sniper, true, 0));
            d.available_snipers.Add(Gun("sniper_heavy", "HEAVY .50", WeaponType.sniper, false, 300));
            d.available_rifles.Add(Gun("rifle_carbine", "CARBINE M4", WeaponType.rifle, true, 0));
            d.available_rifles.Add(Gun("rifle_battle", "BATTLE 14", WeaponType.rifle, false, 250));
        });
    }

    static readonly string[] tierNames = { "Standard", "Improved", "Advanced", "Elite" };

    /// <summary>A weapon prefab: its parts with their tiers, the points the cameras read, and an
    /// animator whose states send the events their clips hold.</summary>
    static Weapon Gun(string payload, string title, WeaponType type, bool isDefault, int goldCost)
    {
        GameObject go = PrefabObj("weapon_" + payload);
        Animator animator = go.AddComponent<Animator>();
        // State, event time (seconds at speed 1) and the method its clip sends.
        foreach ((string state, float time, string method) in new[]
        {
            ("Show", 0.5f, "OnShowComplete"), ("Hide", 0.4f, "OnHideComplete"),
            ("Reload", 1.5f, "ReloadComplete"), ("Reload Double", 1.8f, "ReloadComplete"),
            ("FireSingle", 0.3f, "OnFireComplete"), ("FireHigh", 0.2f, "OnFireComplete"),
            ("Zoom", 0.25f, "OnZoomComplete"), ("UnZoom", 0.25f, "OnUnZoomComplete"),
            ("Slide", 0.6f, "OnBreechComplete"),
        })
            animator.events.Add(new Animator.StateEvent { state = state, time = time, method = method });

        Weapon w = Add<Weapon>(go, g =>
        {
            g.myName = title;
            g.myPayload = payload;
            g.myWeaponType = type;
            g.isDefaultWeapon = isDefault;
            g.goldCost = goldCost;
            g.isBoltOrBreachAction = type == WeaponType.sniper;
            g.myAnimator = animator;
            g.rotationalCentre = Obj("rotationalCentre", go.transform).transform;
            g.bulletSpawnPosition = Obj("bulletSpawnPosition", go.transform).transform;
            g.bulletSpawnPosition.localPosition = new Vector3(0, 0.05f, 1.1f);
            g.zoomedCameraPoint = Obj("zoomedCameraPoint", go.transform).transform;
            g.zoomedCameraPoint.localPosition = new Vector3(0, 0.15f, -0.2f);
            g.arms = Obj("arms", go.transform).transform;
            g.myScopeCamera = Obj("scopeCamera", go.transform, false).AddComponent<Camera>();
            List<WeaponUpgrade> parts = new List<WeaponUpgrade>
            {
                Part(go.transform, UpgradeType.magazine, "Magazine", new Vector3(0, -0.12f, 0.1f), 4),
                Part(go.transform, UpgradeType.sights, "Scope", new Vector3(0, 0.15f, 0), 4),
                Part(go.transform, UpgradeType.grip, "Grip", new Vector3(0, -0.1f, -0.35f), 4),
                Part(go.transform, UpgradeType.receiver, "Receiver", Vector3.zero, 4),
                Part(go.transform, UpgradeType.barrel, "Barrel", new Vector3(0, 0.05f, 0.6f), 4),
                Part(go.transform, UpgradeType.muzzle, "Muzzle", new Vector3(0, 0.05f, 1.05f), 3),
                // The whole gun: the body shown in every view, one tier.
                Part(go.transform, UpgradeType.COUNT, title, Vector3.zero, 1),
            };
            // The muzzle's first tier is the bare muzzle; its top tier is sold for gold only.
            parts[5].subs[2].goldOnly = true;
            typeof(Weapon).GetField("myUpgrades", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(g, parts);
        });
        return w;
    }

    /// <summary>One part of a gun: a bone with a renderer per tier, a line target and the point the
    /// armoury camera looks from.</summary>
    static WeaponUpgrade Part(Transform gun, UpgradeType type, string name, Vector3 at, int tiers)
    {
        Transform bone = Obj(type == UpgradeType.COUNT ? "body" : type.ToString(), gun).transform;
        bone.localPosition = at;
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
        wu.rotationalExtent.localPosition = new Vector3(-0.9f, 0.2f, 0);
        wu.rotationalExtent.LookAt(bone);
        for (int t = 0; t < tiers; t++)
        {
            GameObject tier = Obj(bone.name + "_" + t, bone);
            tier.AddComponent<MeshFilter>().sharedMesh = new Mesh { name = tier.name };
            MeshRenderer r = tier.AddComponent<MeshRenderer>();
            r.sharedMaterial = new Material(Shader.Find("Custom/WeaponShader_Solid")) { name = tier.name };
            wu.subs.Add(new Sub { myObject = r, name = type == UpgradeType.COUNT ? "" : tierNames[t] + " " + name });
        }
        return wu;
    }
}
