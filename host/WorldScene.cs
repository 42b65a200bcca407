/*
 * The worlds: two plain worlds in LevelDetails that share the one world scene (scene_world_0: flat
 * ground, the managers the levels register with, the barrel groups, the camera rigs and the in-game
 * interface). Each world's levels are prefabs placed on that ground, the player standing at the
 * origin looking down +z: a demo level behind the menu, the tutorial level (first world only) and
 * the missions, whose soldier spawners patrol a path, take cover and flee to an exit. Also the level
 * select screen with the debug level picker, the daily special mission button, and the effect
 * prefabs the ParticleManager spawns by name.
 */
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using UnityEngine.AI;

public static partial class Scenes
{
    /// <summary>
    /// Every BipedDamagePoint is put on this layer in DamagePoint, so each soldier's head, body and
    /// legs colliders share it.
    /// </summary>
    const int SoldierLayer = 8;
    /// <summary>
    /// One height ties the player's eye to the levels. Each level's start marker sits this high
    /// above its origin, LookDown measures its pitch from here, the tutorial's zoomed target and
    /// rifle point use it, and the in-game rig's controller gets it as groundHeight.
    /// </summary>
    const float EyeHeight = 6f;
    /// <summary>
    /// The length of this array drives two loops: Worlds builds one World per name, and LevelMenus
    /// builds one scrolling world panel per name. The two stay in step only while both read this
    /// array. A world's index also sets its level-name prefix ("w0_") and its bundleString
    /// ("world0").
    /// </summary>
    static readonly string[] worldNames = { "DESERT", "DESERT NIGHT" };
    /// <summary>
    /// Set by Worlds before it builds any level, and read by Spawner as each spawner's
    /// sourcePrefab. A Spawner call made before Worlds would copy the static field's default, null.
    /// </summary>
    static GameObject soldierPrefab;

    /// <summary>The worlds of LevelDetails. Main and sniper progress alternate between the first two
    /// worlds (LevelManager.worldFromGroup), so there are two; both live in the one world scene.</summary>
    static List<World> Worlds()
    {
        // Built first because every mission and tutorial level below calls Spawner, which copies
        // this field. Each call of Worlds makes a new soldier and replaces the one held before.
        soldierPrefab = Soldier();
        List<World> worlds = new List<World>();
        for (int w = 0; w < worldNames.Length; w++)
        {
            // Both worlds point at the same WorldScene and are not asset bundles. Only the name,
            // the bundleString and the level prefixes tell them apart.
            World world = new World { name = worldNames[w], sceneString = WorldScene, bundleString = "world" + w, isAssetBundle = false };
            // The prefix keeps level names apart between worlds, e.g. world 1's second boss is
            // "w1_boss_1".
            string p = "w" + w + "_";
            world.demoLevels.Add(Level(p + "demo", LevelType.demo, 0));
            // Only the first world gets a tutorial and the special mission. World 0 ends up with
            // nine levels (demo, tutorial, special, two main, two boss, sniper, rifle) and world 1
            // with seven.
            if (w == 0)
            {
                world.tutorialLevels.Add(Level(p + "tutorial", LevelType.tutorial, 0));
                world.specialLevels.Add(Level(p + "special_0", LevelType.special, 0));
            }
            // The index i goes to Level, where it picks the kill count and minimum stats of each
            // main level and the title and minimum stats of each boss.
            for (int i = 0; i < 2; i++)
            {
                world.mainLevels.Add(Level(p + "main_" + i, LevelType.main, i));
                world.bossLevels.Add(Level(p + "boss_" + i, LevelType.boss, i));
            }
            world.sniperLevels.Add(Level(p + "sniper_0", LevelType.sniper, 0));
            world.rifleLevels.Add(Level(p + "rifle_0", LevelType.rifle, 0));
            worlds.Add(world);
        }
        return worlds;
    }

    /// <summary>A level prefab of the given kind: its blob, start point and what stands on the ground.</summary>
    static LevelBlob Level(string name, LevelType type, int index)
    {
        // Everything the level needs is built as children of this one prefab object, so the
        // markers' local positions are measured from the level's origin.
        GameObject go = PrefabObj(name);
        Transform t = go.transform;
        LevelBlob blob = go.AddComponent<LevelBlob>();
        // How far ahead the soldiers stand: the player, on a rise, looks down at that distance.
        float z = type == LevelType.tutorial ? 36 : type == LevelType.sniper ? 70 : type == LevelType.rifle ? 25 : 40;
        // The start marker sits straight above the level origin at eye height, facing +z.
        blob.startTransform = Point("start", t, new Vector3(0, EyeHeight, 0));
        // A positive x angle pitches the view down. For z = 40, LookDown gives atan2(6 - 1.15, 40)
        // ≈ 6.9°; for the sniper's 70 about 4.0°; for the rifle's 25 about 11.0°.
        blob.startTransform.localEulerAngles = new Vector3(LookDown(z), 0, 0);
        blob.isDemo = type == LevelType.demo;
        blob.isSpecialLevel = type == LevelType.special;
        // Demo and tutorial run untimed. Every other kind uses the allotted time set further down.
        blob.usesTimer = type != LevelType.demo && type != LevelType.tutorial;
        MinStats mins = new MinStats();
        // myMinstats is a non-public instance field, so it is written by reflection. Type.GetField
        // returns null for a name it can't find, and then SetValue throws, so a rename of that
        // field breaks here at run time, not at compile time. Demo and tutorial levels keep the
        // MinStats fields at their defaults.
        typeof(LevelBlob).GetField("myMinstats", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(blob, mins);

        // The demo level only feeds the attract camera: three focus sweeps and the main barrel
        // group, with no spawners, path, cover or exit. It returns before any mission setting is
        // touched.
        if (type == LevelType.demo)
        {
            // The attract camera's points of interest: sweeps along the patrol line and the dunes.
            Focus(t, new Vector3(-10, 1, 40), new Vector3(10, 1, 40));
            Focus(t, new Vector3(20, 2, 70), new Vector3(-20, 2, 80));
            Focus(t, new Vector3(0, 0.5f, 30), new Vector3(0, 3, 60));
            // This must match a group name under barrel_groups in BuildWorld. "barrels_main" is
            // the only group built there.
            blob.enableBarrelGroup = "barrels_main";
            return blob;
        }

        // The tutorial builds two targets and the markers its camera steps aim at, then returns
        // before the mission setup.
        if (type == LevelType.tutorial)
        {
            // Drag onto the first target, zoom and fire at it; then the rifle, the spotter and the last target.
            blob.numEnemyKillsToComplete = 2;
            // The first aim point and the second one at 1.7 both stand on the first target's spawn
            // spot (10, 35). The rifle aim point further down stands on the second target's spot
            // (-5, 25).
            blob.tutorialCamAimPoint = Point("aimPoint", t, new Vector3(10, 1.5f, 35));
            // This marker sits at eye height 3 units behind the start, unlike the aim points,
            // which are out on the ground.
            blob.tutorialCamZoomedtarget = Point("zoomedTarget", t, new Vector3(0, EyeHeight, -3));
            blob.tutorialCamAimPoint2 = Point("aimPoint2", t, new Vector3(10, 1.7f, 35));
            blob.tutorialRiflePoint = Point("riflePoint", t, new Vector3(0, EyeHeight, 10));
            blob.tutorialRifleAimPoint = Point("rifleAimPoint", t, new Vector3(-5, 1.7f, 25));
            Path(t, new Vector3(10, 0, 35), new Vector3(-5, 0, 25));
            // One cover point near each target. Only the left one, near the second target,
            // crouches while shooting.
            Cover(t, new Vector3(14, 0, 38), false);
            Cover(t, new Vector3(-9, 0, 28), true);
            // The single exit is far off to the right, well beyond both targets.
            Exit(t, new Vector3(40, 0, 80));
            // The spawn spots repeat the aim point positions above, so the camera steps land on
            // the soldiers.
            foreach (Vector3 at in new[] { new Vector3(10, 0, 35), new Vector3(-5, 0, 25) })
                Spawner(t, at, s =>
                {
                    // No patrol group is set here, so Spawner, after this setup has run, switches
                    // the soldier to idle_anim (see its last check). The targets stand still and
                    // are removed on death.
                    s.autoAlertTime = 0;
                    s.deathAction = BipedBase.ResponseAction.despawn;
                    s.myPatrolGroup = PatrolGroup.none;
                });
            return blob;
        }

        // A mission: a patrol line across the view, cover along it, an exit off to the right,
        // a crate and the world scene's barrels; a soldier posing for the intro fly-by.
        blob.allotedTime = type == LevelType.special ? 30 : type == LevelType.boss ? 90 : 60;
        // Worked values: main_0 needs 3 kills, main_1 needs 4, special and rifle need 3, sniper
        // needs 2 and a boss 1. Time allotted: special 30, boss 90, and 60 for main, sniper and
        // rifle.
        blob.numEnemyKillsToComplete = type == LevelType.boss ? 1 : type == LevelType.sniper ? 2 : 3 + index;
        // A boss fails the mission if it escapes even once. For other missions three escapes fail
        // it.
        blob.numEnemyEscapeesToFail = type == LevelType.boss ? 1 : 3;
        // Boss index 0 and 1 pick the two titles. Non-boss levels get an empty title.
        blob.optionalBossTitle = type == LevelType.boss ? (index == 0 ? "THE COLONEL" : "THE GENERAL") : "";
        // Only main missions enable the world scene's barrels. Boss, sniper, rifle and special
        // levels name no group.
        blob.enableBarrelGroup = type == LevelType.main ? "barrels_main" : "";
        if (type == LevelType.main)
        {
            // main_0 asks for damage 20 and main_1 for 30, both with range 40 and speed 1.
            mins.minDamage = 20 + 10 * index;
            mins.minRange = 40;
            mins.minSpeed = 1;
        }
        if (type == LevelType.boss)
        {
            // boss_0 asks for damage 60 and boss_1 for 80, with range 60 and speed 1. Sniper,
            // rifle and special levels set no minimums here.
            mins.minDamage = 60 + 20 * index;
            mins.minRange = 60;
            mins.minSpeed = 1;
        }
        // Rifle levels prefer the rifle. Main, boss, sniper and special levels prefer the sniper.
        mins.preferredWeaponType = type == LevelType.rifle ? WeaponType.rifle : WeaponType.sniper;

        // A shallow arc across the view. For z = 40 it runs (-8, 40), (0, 44), (8, 40), and the
        // path object itself sits on the first point.
        Path(t, new Vector3(-8, 0, z), new Vector3(0, 0, z + 4), new Vector3(8, 0, z));
        // Four cover points 5 units in front of the patrol line. Those right of centre (x = 4 and
        // 11) crouch while shooting; the two on the left stand.
        foreach (float x in new[] { -10f, -3f, 4f, 11f })
            Cover(t, new Vector3(x, 0, z - 5), x > 0);
        // For z = 40 the exit is at (45, 0, 80): off to the right and behind the patrol line as
        // seen from the start.
        Exit(t, new Vector3(45, 0, z + 40));
        // The crate sits 8 units short of the patrol line. It is indestructible, its body is
        // kinematic, and hits on it show the bullet spark effect.
        GameObject crate = Obj("crate", t);
        crate.transform.localPosition = new Vector3(-5, 0.5f, z - 8);
        crate.AddComponent<MeshRenderer>();
        crate.AddComponent<BoxCollider>();
        PhysicsObject prop = crate.AddComponent<PhysicsObject>();
        prop.myRigidBody = crate.AddComponent<Rigidbody>();
        prop.myRigidBody.isKinematic = true;
        prop.indestructable = true;
        prop.hitscanEntryParticle1 = ExplosionGraphics.SparkBullet;

        // The intro soldier stands at (3, 0, 25), turned 180° to face back toward the start. It is
        // not a bad guy, and as a preview-only spawner Spawner switches it to idle_anim.
        Spawner(t, new Vector3(3, 0, 25), s =>
        {
            s.myPreviewType = PreviewType.previewOnly;
            s.isBadGuy = false;
            s.transform.localEulerAngles = new Vector3(0, 180, 0);
        });
        // Two spawners for every mission except the boss, which has one. The first sits at x = -8
        // and the second at x = 8, both 6 units beyond the patrol line.
        int count = type == LevelType.boss ? 1 : 2;
        for (int i = 0; i < count; i++)
            Spawner(t, new Vector3(i == 0 ? -8 : 8, 0, z + 6), s =>
            {
                // Bosses use a respawn delay of -1 and despawn when they escape. Other soldiers
                // use 1 and despawnRespawn, so each escape also brings another soldier, counting
                // toward the escape limit above. The lambda reads type, which is captured from
                // Level's parameter.
                s.respawnDelay = type == LevelType.boss ? -1 : 1;
                s.soldierName = type == LevelType.boss ? "boss" : "";
                s.escapedAction = type == LevelType.boss ? BipedBase.ResponseAction.despawn : BipedBase.ResponseAction.despawnRespawn;
                s.timeToStayInCover = type == LevelType.boss ? 8 : 5;
            });
        return blob;
    }

    /// <summary>The pitch (degrees down) from the player's eye to a soldier's chest that far ahead.</summary>
    static float LookDown(float distance) { return Mathf.Atan2(EyeHeight - 1.15f, distance) * Mathf.Rad2Deg; }

    /// <summary>An empty marker under a level.</summary>
    static Transform Point(string name, Transform parent, Vector3 at)
    {
        // The marker is a child of parent, so at is a local position.
        Transform p = Obj(name, parent).transform;
        p.localPosition = at;
        return p;
    }

    /// <summary>
    /// The focus object is placed at from. Its two points "a" and "b" are created under the level
    /// itself, not under the focus object, and both are given in the level's space.
    /// </summary>
    static void Focus(Transform level, Vector3 from, Vector3 to)
    {
        GameObject go = Obj("focusPoint", level);
        go.transform.localPosition = from;
        FocusPoint f = go.AddComponent<FocusPoint>();
        f.myPoints.Add(Point("a", level, from));
        f.myPoints.Add(Point("b", level, to));
    }

    /// <summary>
    /// The path object is placed on the first point, so at least one point is required: points[0]
    /// throws on an empty array. Each patrol point is also a child of the level, named in order
    /// patrolPoint_0, patrolPoint_1, and so on.
    /// </summary>
    static void Path(Transform level, params Vector3[] points)
    {
        GameObject go = Obj("patrolPath", level);
        go.transform.localPosition = points[0];
        PatrolPath path = go.AddComponent<PatrolPath>();
        for (int i = 0; i < points.Length; i++) path.patrolPoints.Add(Point("patrolPoint_" + i, level, points[i]));
    }

    /// <summary>
    /// Every cover point joins the blue group. Spawner gives the soldiers the blue exit group to
    /// match.
    /// </summary>
    static void Cover(Transform level, Vector3 at, bool crouch)
    {
        GameObject go = Obj("coverPoint", level);
        go.transform.localPosition = at;
        CoverPoint c = go.AddComponent<CoverPoint>();
        c.myGroup = CoverGroup.blue;
        c.crouchWhileShooting = crouch;
    }

    /// <summary>
    /// The exit is in the blue group, which is the group Spawner assigns to every soldier.
    /// </summary>
    static void Exit(Transform level, Vector3 at)
    {
        GameObject go = Obj("exitPoint", level);
        go.transform.localPosition = at;
        go.AddComponent<ExitPoint>().myGroup = ExitGroup.blue;
    }

    /// <summary>A soldier spawner (hidden marker renderer) making the enemy prefab: patrols the blue
    /// path, takes blue cover, flees to the blue exit.</summary>
    static SoldierSpawner Spawner(Transform level, Vector3 at, System.Action<SoldierSpawner> setup)
    {
        // The spawner is placed in the level's space, like the other markers.
        GameObject go = Obj("spawner", level);
        go.transform.localPosition = at;
        go.AddComponent<MeshRenderer>();
        SoldierSpawner s = go.AddComponent<SoldierSpawner>();
        // The enemy prefab built by Soldier, taken from the static field that Worlds fills first.
        s.sourcePrefab = soldierPrefab;
        // These defaults are written before setup runs, so a caller's setup can override any of
        // them. A soldier alerted by the player takes cover and fires, then flees on a timer, and
        // sound reaches others within 12 units.
        s.defaultMacroState = BipedBase.MacroState.IDLE;
        s.defaultSubState = BipedBase.SubState.idle_patrolPoints;
        s.myExitGroup = ExitGroup.blue;
        s.alertAction = BipedBase.ResponseAction.coverFireTimedFlee;
        s.broadcastRadius_Sound = 12;
        // The caller's changes go in here, before the final check below reads them.
        setup(s);
        // This check runs after setup on purpose: a spawner with no patrol group, or one marked as
        // any kind of preview, stands in an idle animation instead of walking patrol points. The
        // tutorial targets and the intro soldier both end up here.
        if (s.myPatrolGroup == PatrolGroup.none || s.myPreviewType != PreviewType.notPreview) s.defaultSubState = BipedBase.SubState.idle_anim;
        return s;
    }

    /// <summary>The enemy prefab: a biped with its animator (and the animation events its clips send),
    /// nav agent, AI scripts, body parts, damage points with their ragdoll bodies, and its rifle.</summary>
    static GameObject Soldier()
    {
        // Every spawner of every level shares the soldier built here. Its component wiring is
        // finished at the end of the method, after all parts exist.
        GameObject go = PrefabObj("soldier");
        Animator animator = go.AddComponent<Animator>();
        // Both aiming states send the same three events in time order: weapon grab at 0.1, change
        // complete at 0.25, bullet fire complete at 0.5.
        foreach (string state in new[] { "aiming_standing", "aiming_crouching" })
        {
            animator.events.Add(new Animator.StateEvent { state = state, time = 0.1f, method = "OnChangeWeaponNewWeaponGrab" });
            animator.events.Add(new Animator.StateEvent { state = state, time = 0.25f, method = "OnChangeWeaponComplete" });
            animator.events.Add(new Animator.StateEvent { state = state, time = 0.5f, method = "OnBulletFireComplete" });
        }
        // The agent stops 0.3 units short of its destination.
        NavMeshAgent agent = go.AddComponent<NavMeshAgent>();
        agent.stoppingDistance = 0.3f;
        go.AddComponent<SoldierAnimationReceiver>();
        Wobbler wobbler = go.AddComponent<Wobbler>();
        BipedRagdoll ragdoll = go.AddComponent<BipedRagdoll>();
        SoldierBase biped = go.AddComponent<SoldierBase>();

        // The head is made before the look controller because that controller needs the head's
        // transform as its bone.
        BipedDamagePoint head = DamagePoint(biped, "head", new Vector3(0, 1.65f, 0), true, "Headshot");
        go.AddComponent<AI_HeadLookController>().headBone = head.transform;
        go.AddComponent<AI_IdleAnim>();
        go.AddComponent<AI_PatrolPoints>();
        go.AddComponent<AI_WalkToPoint>();
        // Both the targeting and the look-about scripts drive the same Animator.
        go.AddComponent<AI_Targeting>().soldier = animator;
        go.AddComponent<AI_LookingAbout>().soldier = animator;
        // The body point at 1.15 is the chest height that LookDown aims at.
        DamagePoint(biped, "body", new Vector3(0, 1.15f, 0), false, "Body shot");
        DamagePoint(biped, "legs", new Vector3(0, 0.45f, 0), false, "Leg shot");
        // This runs only after all three damage points exist. Each point's Rigidbody and Collider
        // are then added to the ragdoll's lists as a pair, and passing true includes inactive
        // children.
        foreach (BipedDamagePoint p in go.GetComponentsInChildren<BipedDamagePoint>(true))
        {
            ragdoll.myRigidBodies.Add(p.GetComponent<Rigidbody>());
            ragdoll.myCapsuleColliders.Add(p.GetComponent<Collider>());
        }

        PartsManager parts = go.AddComponent<PartsManager>();
        parts.myBiped = biped;
        parts.outlineMaterial = new Material(Shader.Find("placeholder")) { name = "outline" };
        parts.killshotShader = Shader.Find("killshot");
        parts.regularShader = Shader.Find("regular");
        // Each Part call adds its one new mesh to the matching parts list, so every list gets
        // exactly one entry. The float is the height above the soldier's feet: shoes 0.05, pants
        // 0.6, hands 1.0, vest and body 1.2, head 1.65.
        parts.r_ammoVest = Part(go, "r_ammoVest", 1.2f, parts.parts_ammoVest);
        parts.r_hands = Part(go, "r_hands", 1.0f, parts.parts_hands);
        parts.r_body = Part(go, "r_body", 1.2f, parts.parts_body);
        parts.r_head = Part(go, "r_head", 1.65f, parts.parts_head);
        parts.r_pants = Part(go, "r_pants", 0.6f, parts.parts_pants);
        parts.r_shoes = Part(go, "r_shoes", 0.05f, parts.parts_shoes);

        // The rifle hangs off the soldier's right side at chest height, a little forward. Its
        // laser pieces are children of the laser object.
        GameObject weapon = Obj("weap_ak47", go.transform);
        weapon.transform.localPosition = new Vector3(0.2f, 1.3f, 0.3f);
        NPCWeapon npcWeapon = weapon.AddComponent<NPCWeapon>();
        GameObject laserObject = Obj("laser", weapon.transform);
        Laser laser = laserObject.AddComponent<Laser>();
        laser.pointer = Obj("pointer", laserObject.transform);
        laser.bottomBit = Obj("bottomBit", laserObject.transform).transform;
        laser.lensFlare = Obj("lensFlare", laserObject.transform);
        npcWeapon.laser = laser;
        // The muzzle marker sits 0.6 units along the weapon's forward axis.
        npcWeapon.muzzleFlashSpawnPoint = Point("muzzle", weapon.transform, new Vector3(0, 0, 0.6f));
        // The muzzle flash is a separate prefab, which the weapon keeps as a prefab reference.
        // Flash fills in its renderer and blip curve.
        npcWeapon.muzzleFlashPrefab = PrefabObj("npc_muzzleflash");
        Flash(npcWeapon.muzzleFlashPrefab);

        // The biped is wired last, once the animator, agent, ragdoll, wobbler, parts manager and
        // weapon all exist. The weapon is its only available weapon.
        biped.isBadGuy = true;
        biped.myAnimator = animator;
        biped.navAgent = agent;
        biped.ragdoll = ragdoll;
        biped.myWobbler = wobbler;
        biped.partsManager = parts;
        biped.availableWeapons.Add(npcWeapon);
        biped.hitBlendCurve = Bump();
        // Hits on the soldier use blood effects throughout: blood on entry and exit, a blood spark
        // and blood projector in slow motion, and a gouge effect.
        biped.hitscanEntryParticle1 = ExplosionGraphics.BloodFX;
        biped.slowmoEntryParticle = ExplosionGraphics.SparkBlood;
        biped.slowmoEntryParticle2 = ExplosionGraphics.BloodProjector;
        biped.bulletGougingParticle1 = ExplosionGraphics.Blood_Gouge_2;
        biped.bulletExitParticle1 = ExplosionGraphics.BloodFX;
        return go;
    }

    /// <summary>A damage point on the soldier's layer: its collider and ragdoll body start switched
    /// off, as the ragdoll's editor set-up leaves them.</summary>
    static BipedDamagePoint DamagePoint(BipedBase biped, string name, Vector3 at, bool isHead, string text)
    {
        // The point is a child of the soldier, so at is measured from the feet.
        GameObject go = Obj(name, biped.transform);
        go.layer = SoldierLayer;
        go.transform.localPosition = at;
        // The head gets a sphere of radius 0.2. Body and legs get boxes 0.55 wide and 0.35 deep;
        // the legs box is 0.9 tall and the body box 0.6, with the choice made by name.
        if (isHead) go.AddComponent<SphereCollider>().radius = 0.2f;
        else go.AddComponent<BoxCollider>().size = new Vector3(0.55f, name == "legs" ? 0.9f : 0.6f, 0.35f);
        go.GetComponent<Collider>().enabled = false;
        // The body is kinematic and ignores gravity, so it neither falls nor moves until something
        // else changes these settings.
        Rigidbody rb = go.AddComponent<Rigidbody>();
        rb.isKinematic = true;
        rb.useGravity = false;
        BipedDamagePoint p = go.AddComponent<BipedDamagePoint>();
        p.myBiped = biped;
        p.isHeadShot = isHead;
        p.damageString = text;
        return p;
    }

    /// <summary>One body part of the soldier: its renderer and the one mesh it can show.</summary>
    static SkinnedMeshRenderer Part(GameObject soldier, string name, float height, List<Mesh> choices)
    {
        // The part is a child of the soldier at the given height.
        GameObject go = Obj(name, soldier.transform);
        go.transform.localPosition = new Vector3(0, height, 0);
        SkinnedMeshRenderer r = go.AddComponent<SkinnedMeshRenderer>();
        // Each part gets its own material, using the same "regular" shader that PartsManager holds
        // as regularShader, and named after the part.
        r.sharedMaterial = new Material(Shader.Find("regular")) { name = name };
        // An empty mesh named after the part. It is both the renderer's mesh and the part list's
        // only choice.
        Mesh mesh = new Mesh { name = name };
        r.sharedMesh = mesh;
        choices.Add(mesh);
        return r;
    }

    /// <summary>A muzzle flash: its renderer and one short blip.</summary>
    static MuzzleFlash Flash(GameObject go)
    {
        // Used both for the soldier's muzzle flash prefab and for the player's flash in IngameRig.
        MuzzleFlash flash = go.AddComponent<MuzzleFlash>();
        flash.myRenderer = go.AddComponent<MeshRenderer>();
        // One shot type, "blip", lasting 0.1 s and following the Bump curve.
        flash.myShotData.Add(new MuzzleFlash.ShotData { name = "blip", totalTime = 0.1f, myCurve = Bump() });
        return flash;
    }

    /// <summary>Up to 1 early, back to 0 at the end.</summary>
    static AnimationCurve Bump() { return new AnimationCurve(new Keyframe(0, 0), new Keyframe(0.2f, 1), new Keyframe(1, 0)); }

    /// <summary>
    /// The curve holds value across the whole 0 to 1 range. For example, Flat(0.15) returns 0.15
    /// everywhere.
    /// </summary>
    static AnimationCurve Flat(float value) { return new AnimationCurve(new Keyframe(0, value), new Keyframe(1, value)); }

    /// <summary>The effect prefabs, one named after each ExplosionGraphics member, for the ParticleManager.</summary>
    static List<ParticleBase> ParticlePrefabs()
    {
        // Returned in enum order, one prefab per step, each despawning after 3 seconds.
        List<ParticleBase> list = new List<ParticleBase>();
        // The loop steps through the enum's underlying values from proxy_glass to
        // levelExplosionRegular inclusive. It relies on those two being the first and last effects
        // and on the members between them having consecutive values, since each prefab is named by
        // g.ToString().
        for (ExplosionGraphics g = ExplosionGraphics.proxy_glass; g <= ExplosionGraphics.levelExplosionRegular; g++)
        {
            GameObject go = PrefabObj(g.ToString());
            go.AddComponent<ParticleSystem>();
            ParticleBase p = go.AddComponent<ParticleBase>();
            p.despawnTime = 3f;
            list.Add(p);
        }
        return list;
    }

    /// <summary>Adds the level select screen (worlds, category buttons, mission info, the debug level
    /// picker) and the daily special mission button on the main menu.</summary>
    static void LevelMenus(MenuManager menu)
    {
        // Everything below is built under the level select panel of the menu.
        Transform panel = menu.panels[(int)MenuPanel.PANEL_LEVELSELECT].transform;
        Label(panel, "title", "SELECT MISSION");

        // The debug picker: its script stays awake with the panel, its buttons sit in the hidden debug panel.
        GameObject debugPanel = Obj("debugPanel", panel, false);
        // The debug labels and buttons below are made under this object. The picker script itself
        // goes on a separate object under the main panel.
        debugPanel.AddComponent<UIPanel>();
        // Four labels and four buttons, one pair each for main, boss, rifle and sniper.
        Add<DebugLevelSelect>(Obj("DebugLevelSelect", panel), d =>
        {
            d.titleLabel = Label(debugPanel.transform, "debugTitle");
            d.mainLabel = Label(debugPanel.transform, "debugMain");
            d.bossLabel = Label(debugPanel.transform, "debugBoss");
            d.rifleLabel = Label(debugPanel.transform, "debugRifle");
            d.sniperLabel = Label(debugPanel.transform, "debugSniper");
            d.buttonMain = DebugButton(debugPanel.transform, "debug_main");
            d.buttonBoss = DebugButton(debugPanel.transform, "debug_boss");
            d.buttonRifle = DebugButton(debugPanel.transform, "debug_rifle");
            d.buttonSniper = DebugButton(debugPanel.transform, "debug_sniper");
        });

        // LevelSelect gathers the world pager, the world panels, the category buttons and the
        // mission info built below.
        GameObject selectObject = Obj("LevelSelect", panel);
        LevelSelect select = selectObject.AddComponent<LevelSelect>();
        select.prevButton = Button(panel, ButtonType.worldPrevious, "<").gameObject;
        select.nextButton = Button(panel, ButtonType.worldNext, ">").gameObject;
        // A scroll view that centres on one child, with one 600-wide panel per world name.
        GameObject view = Obj("worlds", panel);
        view.AddComponent<UIPanel>();
        select.myScrollView = view.AddComponent<UIScrollView>();
        view.AddComponent<UICenterOnChild>();
        select.availablePanels = new List<GameObject>();
        select.selectionBoxes = new List<UIWidget>();
        for (int w = 0; w < worldNames.Length; w++)
        {
            // The world panel, its selection box and the name at the same index all come from
            // worldNames[w], so list index w means world w.
            GameObject worldPanel = Obj("world_" + w, view.transform);
            worldPanel.AddComponent<UIWidget>().width = 600;
            Label(worldPanel.transform, "name", worldNames[w]);
            select.availablePanels.Add(worldPanel);
            select.selectionBoxes.Add(Obj("selection", worldPanel.transform).AddComponent<UISprite>());
        }
        // This is the same UIPanel added to debugPanel above.
        select.debugPanel = debugPanel.GetComponent<UIPanel>();
        // The button calls LevelSelect's "LevelDebug" by name, so renaming that method breaks the
        // button only at run time. It also carries a DebugDisable component.
        Delegate(panel, "debug_levels", select, "LevelDebug").gameObject.AddComponent<DebugDisable>();
        // Category buttons in the order main, sniper, rifle, boss. The maxProgress values are 20
        // for main, 8 for boss and 0 for sniper and rifle.
        select.levelButtons0 = new List<LevelButton>
        {
            CategoryButton(panel, LevelType.main, 20, Icon.silver),
            CategoryButton(panel, LevelType.sniper, 0, Icon.sniper),
            CategoryButton(panel, LevelType.rifle, 0, Icon.rifle),
            CategoryButton(panel, LevelType.boss, 8, Icon.skullCrossed),
        };

        GameObject info = Obj("missionInfo", panel);
        // All of the mission info's labels and buttons are children of the info object.
        select.levelInfoWidget = Add<LevelInfoWidget>(info, i =>
        {
            i.mySprite = info.AddComponent<UISprite>();
            i.titleLabel = Label(info.transform, "missionTitle");
            i.progressLabel = Label(info.transform, "progress");
            i.XPLabel = Label(info.transform, "xp");
            // Each button calls a LevelInfoWidget method by string name: "play", "play_anyway",
            // "play_disabled", and "play_upgrade" for the upgrade button. The names must match
            // those methods.
            i.playButton = Delegate(info.transform, "play", i, "play").gameObject;
            i.playButtonIcon = i.playButton.GetComponent<UISprite>();
            Label(i.playButton.transform, "label", "PLAY");
            i.playAnywayButton = Delegate(info.transform, "play_anyway", i, "play_anyway").gameObject;
            Label(i.playAnywayButton.transform, "label", "PLAY ANYWAY");
            i.playDisabledButton = Delegate(info.transform, "play_disabled", i, "play_disabled").gameObject;
            Label(i.playDisabledButton.transform, "label", "LOCKED");
            i.upgradeButton = Delegate(info.transform, "upgrade", i, "play_upgrade").gameObject;
            Label(i.upgradeButton.transform, "label", "UPGRADE");
            i.warningArea = Obj("warningArea", info.transform).AddComponent<UIWidget>();
            i.warningLabel = Label(i.warningArea.transform, "warning");
            // One icon and one label per stat, routed to the matching widget fields by the stat's
            // name.
            foreach (string stat in new[] { "damage", "speed", "range" })
            {
                UISprite sprite = Obj(stat + "Icon", info.transform).AddComponent<UISprite>();
                UILabel label = Label(sprite.transform, stat);
                if (stat == "damage") { i.damageSprite = sprite; i.damageLabel = label; }
                if (stat == "speed") { i.speedSprite = sprite; i.speedLabel = label; }
                if (stat == "range") { i.rangeSprite = sprite; i.rangeLabel = label; }
            }
        });

        // The daily special mission, on the main menu.
        GameObject bonus = Obj("bonusMission", menu.panels[(int)MenuPanel.PANEL_INTRO].transform);
        // A 2D box collider on the button's object, as on the other clickable widgets built here.
        bonus.AddComponent<BoxCollider2D>();
        Add<BonusMissionButton>(bonus, b =>
        {
            b.mainWidget = bonus.AddComponent<UISprite>();
            b.disabledWidget = Obj("disabled", bonus.transform).AddComponent<UISprite>();
            b.timerLabel = Label(bonus.transform, "timer");
            // The order matters: the labels index subPanels just after each Add, so index 0 must
            // be the title panel and index 1 the timer panel.
            b.subPanels.Add(Obj("panel_title", bonus.transform).AddComponent<UIWidget>());
            Label(b.subPanels[0].transform, "label", "DAILY SPECIAL MISSION");
            b.subPanels.Add(Obj("panel_timer", bonus.transform).AddComponent<UIWidget>());
            Label(b.subPanels[1].transform, "label", "Be quick!");
        });
    }

    static DebugLevelButton DebugButton(Transform parent, string name)
    {
        // A debug button: sprite, 2D collider and a child label.
        GameObject go = Obj(name, parent);
        go.AddComponent<UISprite>();
        go.AddComponent<BoxCollider2D>();
        DebugLevelButton b = go.AddComponent<DebugLevelButton>();
        b.myLabel = Label(go.transform, "label");
        return b;
    }

    /// <summary>A mission category button named "level_" + its type, with its "n/max" progress.</summary>
    static LevelButton CategoryButton(Transform parent, LevelType type, int maxProgress, Icon icon)
    {
        // The object name comes from the enum, e.g. "level_main", and the visible name is the same
        // word in upper case ("MAIN").
        GameObject go = Obj("level_" + type, parent);
        go.AddComponent<BoxCollider2D>();
        LevelButton b = go.AddComponent<LevelButton>();
        b.myType = type;
        b.maxProgress = maxProgress;
        b.icon = go.AddComponent<UISprite>();
        // The sprite name comes from the icon passed in.
        b.icon.spriteName = icon.spriteName();
        Label(go.transform, "name", type.ToString().ToUpperInvariant());
        // The progress text goes on the label stored as debugLabel.
        b.debugLabel = Label(go.transform, "progress");
        b.myProgressBar = Obj("bar", go.transform).AddComponent<UIProgressBar>();
        b.selectionWidget = Obj("selected", go.transform).AddComponent<UISprite>();
        return b;
    }

    /// <summary>The world scene: ground, managers, barrel groups, the camera rigs and the in-game interface.</summary>
    static void BuildWorld()
    {
        // A 400 by 400 floor whose box is centred at y = -0.5, so its top face lies at y = 0. That
        // is the height every level marker stands on.
        GameObject ground = Obj("ground");
        ground.AddComponent<BoxCollider>().size = new Vector3(400, 1, 400);
        ground.transform.position = new Vector3(0, -0.5f, 0);
        GameObject dunes = Obj("dunes");
        // A wall 400 wide, 30 tall and 10 deep, centred at z = 150 and y = 0, so it spans y -15 to
        // 15 beyond the farthest spawners.
        dunes.AddComponent<BoxCollider>().size = new Vector3(400, 30, 10);
        dunes.transform.position = new Vector3(0, 0, 150);
        // The focus, cover, path and exit managers, one of each, live in the world scene.
        Add<FocusManager>(Obj("FocusManager"));
        Add<CoverManager>(Obj("CoverManager"));
        Add<PathManager>(Obj("PathManager"));
        Add<ExitManager>(Obj("ExitManager"));
        GameObject origin = Obj("focusOrigin");
        // The scene's default focus origin sits 8 up and 20 behind the level origin.
        origin.transform.position = new Vector3(0, 8, -20);
        origin.AddComponent<FocusOrigin>().isDefaultOriginForScene = true;

        // Explosive barrels: a level names the group it uses (LevelBlob.enableBarrelGroup).
        GameObject barrels = Obj("barrel_groups");
        // The only barrel group. Its name is the string that Level writes into enableBarrelGroup
        // for demo and main levels.
        GameObject group = Obj("barrels_main", barrels.transform);
        Barrel(group.transform, new Vector3(-3, 0.6f, 44));
        Barrel(group.transform, new Vector3(-12, 0.6f, 36));

        GameObject rig = Obj("CameraManager");
        // The camera manager holds the one main camera, tagged MainCamera, along with the UI root
        // and the four camera rigs built below.
        CameraManager cm = rig.AddComponent<CameraManager>();
        GameObject camObject = Obj("MainCamera", rig.transform);
        camObject.tag = "MainCamera";
        cm.myCamera = camObject.AddComponent<Camera>();
        // A 70° field of view, and the scene's AudioListener on the same object.
        cm.myCamera.fieldOfView = 70;
        camObject.AddComponent<AudioListener>();

        // The interface: one root the camera manager shows and hides, a panel per camera mode.
        cm.myUIRoot = Obj("UIRoot_Ingame", rig.transform);
        // The not-paused and paused panels are siblings under the UI root. The shared, random,
        // intro, in-game and bullet panels are all placed under the not-paused panel.
        cm.panel_notpaused = Obj("panel_notpaused", cm.myUIRoot.transform).AddComponent<UIPanel>();
        cm.panel_paused = Obj("panel_paused", cm.myUIRoot.transform).AddComponent<UIPanel>();
        Transform ui = cm.panel_notpaused.transform;
        cm.panel_shared = Obj("panel_shared", ui).AddComponent<UIPanel>();
        cm.panel_random = Obj("panel_random", ui).AddComponent<UIPanel>();
        cm.panel_intro = Obj("panel_intro", ui).AddComponent<UIPanel>();
        cm.panel_ingame = Obj("panel_ingame", ui).AddComponent<UIPanel>();
        cm.panel_bullet = Obj("panel_bullet", ui).AddComponent<UIPanel>();
        // The end panels sit beside the pause panel, not under the not-paused one: their Yes/No
        // questions pause the game, which must not hide them and run their setup again.
        cm.panel_won = Obj("panel_won", cm.myUIRoot.transform).AddComponent<UIPanel>();
        // Placed beside panel_won under the root, like panel_paused, as the comment above
        // explains.
        cm.panel_lost = Obj("panel_lost", cm.myUIRoot.transform).AddComponent<UIPanel>();
        Label(cm.panel_bullet.transform, "killcam", "KILL CAM");

        // The four rigs are built and assigned before Fill(cm) runs.
        cm.cam_random = RandomCamera(rig.transform);
        cm.cam_intro = IntroRig(rig.transform, cm.panel_intro.transform);
        // The HUD below needs this rig, because its zoom sliders and fire buttons call into it.
        cm.cam_ingame = IngameRig(rig.transform);
        cm.cam_bullet = BulletRig(rig.transform);
        Fill(cm);

        // These fill the panels and rigs made above, so they must come after them.
        Shared(cm.panel_shared.transform);
        Hud(cm.panel_ingame.transform, cm.cam_ingame);
        EndPanel(cm.panel_won.gameObject, true);
        EndPanel(cm.panel_lost.gameObject, false);
        PauseScreen(cm.panel_paused.transform);
    }

    /// <summary>An explosive barrel that breaks into three pieces.</summary>
    static void Barrel(Transform group, Vector3 at)
    {
        // A barrel with a 0.6 × 1.2 × 0.6 box.
        GameObject go = Obj("barrel", group);
        go.transform.localPosition = at;
        go.AddComponent<MeshRenderer>();
        go.AddComponent<BoxCollider>().size = new Vector3(0.6f, 1.2f, 0.6f);
        Fragmentable f = go.AddComponent<Fragmentable>();
        // Health 10 before it blows. The explosion deals 400 damage within radius 9, after a 0.3 s
        // delay, centred 0.3 below the barrel's middle.
        f.startHealth = 10;
        f.myDamageType = DamageTaker.DamageType.explosion;
        f.damageRadius = 9;
        f.damageStrength = 400;
        f.deathDamageDelay = 0.3f;
        f.epicentre = new Vector3(0, -0.3f, 0);
        f.primaryExplosionSpeed = 2;
        // A bullet hit sparks, slow motion shows the barrel explosion, and a bullet leaving the
        // barrel gives a hiss.
        f.hitscanEntryParticle1 = ExplosionGraphics.SparkBullet;
        f.slowmoEntryParticle = ExplosionGraphics.explosion_barrel_1;
        f.bulletExitParticle1 = ExplosionGraphics.BarrelHiss;
        // Three gibs stacked at y = -0.4, 0 and 0.4. Each starts with its collider off and its
        // body kinematic.
        for (int i = 0; i < 3; i++)
        {
            GameObject gib = Obj("gib_" + i, go.transform);
            gib.transform.localPosition = new Vector3(0, -0.4f + 0.4f * i, 0);
            gib.AddComponent<MeshRenderer>();
            gib.AddComponent<BoxCollider>().enabled = false;
            gib.AddComponent<Rigidbody>().isKinematic = true;
            gib.AddComponent<PhysicsGib>();
        }
    }

    /// <summary>
    /// The random-focus camera and its own wobbler share one root object.
    /// </summary>
    static RandomFocusCamera RandomCamera(Transform rig)
    {
        GameObject go = Obj("Cam_Random_Root", rig);
        Wobbler wobbler = go.AddComponent<Wobbler>();
        return Add<RandomFocusCamera>(go, c =>
        {
            c.myWobbler = wobbler;
            c.inCurve1 = Linear();
            // inCurve2 reaches 0.8 at the halfway point, then 1. Both out-curves fall from 1 to 0,
            // and outCurve2 drops to 0.2 by the halfway point.
            c.inCurve2 = new AnimationCurve(new Keyframe(0, 0), new Keyframe(0.5f, 0.8f), new Keyframe(1, 1));
            c.outCurve1 = new AnimationCurve(new Keyframe(0, 1), new Keyframe(1, 0));
            c.outCurve2 = new AnimationCurve(new Keyframe(0, 1), new Keyframe(0.5f, 0.2f), new Keyframe(1, 0));
            // Held at 1 across the whole range.
            c.zoomedInCurve = Flat(1);
        });
    }

    static IntroCamera IntroRig(Transform rig, Transform panel)
    {
        // Its title, body and boss widgets are made under the intro panel passed in, not under the
        // rig.
        IntroCamera intro = Add<IntroCamera>(Obj("Cam_Intro_Root", rig), c =>
        {
            c.myAnimator = Linear();
            c.titleLabel = Label(panel, "missionText");
            c.bodyLabel = Label(panel, "missionDetail");
            c.bossWidget = Obj("boss", panel).AddComponent<UIWidget>();
            c.bossTitleWidget = Label(c.bossWidget.transform, "bossTitle");
            c.bossCounterWidget = Label(c.bossWidget.transform, "bossCounter");
        });
        // The start button goes under the same intro panel.
        Button(panel, ButtonType.intro_enterLevel, "TAP TO START");
        return intro;
    }

    /// <summary>The player's rig: the root weapons hang under, the camera script with its eye point,
    /// the rotating parent the camera and the weapon follow, sway and the muzzle flash.</summary>
    static IngameCamera IngameRig(Transform rig)
    {
        // The root carries a Camera component that starts disabled.
        GameObject root = Obj("Cam_Ingame_Root", rig);
        root.AddComponent<Camera>().enabled = false;
        GameObject go = Obj("IngameCamera", root.transform);
        CharacterController controller = go.AddComponent<CharacterController>();
        // The controller gets the same eye height that every level's start marker uses.
        controller.groundHeight = EyeHeight;
        Wobbler wobbler = Obj("wobbler", go.transform).AddComponent<Wobbler>();
        // All three shake magnitudes are 0.25.
        wobbler.shake1Magnitude = wobbler.shake2Magnitude = wobbler.shake3Magnitude = 0.25f;
        Transform rotation = Obj("rotationParent", go.transform).transform;
        // Flash gives this object its renderer and the 0.1 s blip.
        MuzzleFlash muzzle = Flash(Obj("muzzleFlash", go.transform));
        return Add<IngameCamera>(go, c =>
        {
            c.myDamageType = DamageTaker.DamageType.bullet;
            c.myController = controller;
            c.myWobbler = wobbler;
            c.rotationParent = rotation;
            // The camera target sits on the rig object itself. The weapon target sits under the
            // rotation parent, 0.15 right, 0.2 down and 0.3 forward, so it turns with that parent.
            c.cameraTargPoint = Point("cameraTargPoint", go.transform, Vector3.zero);
            c.weaponTargPoint = Point("weaponTargPoint", rotation, new Vector3(0.15f, -0.2f, 0.3f));
            c.muzzleFlash = muzzle;
            c.landAnimationCurve = Bump();
            c.headbobCurveX = Bump();
            c.headbobCurveY = Bump();
            c.jumpAnimationcurve = new AnimationCurve(new Keyframe(0, 1), new Keyframe(1, 0));
            // Zoom eases in: 30% of the way at the halfway point, then all the way at the end.
            c.zoomSigmoid = new AnimationCurve(new Keyframe(0, 0), new Keyframe(0.5f, 0.3f), new Keyframe(1, 1));
            c.horizontalShakeAnimator = Bump();
            c.verticalShakeAnimator = Bump();
            c.breathHoldCurve = Bump();
        });
    }

    static BulletCamera BulletRig(Transform rig)
    {
        // The bullet is a child of the rig root.
        GameObject go = Obj("Cam_Bullet_Root", rig);
        GameObject bullet = Obj("bullet", go.transform, false);
        bullet.AddComponent<MeshFilter>();
        bullet.AddComponent<MeshRenderer>();
        Bullet b = bullet.AddComponent<Bullet>();
        b.myRigidbody = bullet.AddComponent<Rigidbody>();
        b.myBoxCollider = bullet.AddComponent<BoxCollider>();
        // A trigger box 0.02 × 0.02 × 0.05. It has two meshes, one plain and one named crumpled.
        b.myBoxCollider.isTrigger = true;
        b.myBoxCollider.size = new Vector3(0.02f, 0.02f, 0.05f);
        b.meshNormal = new Mesh { name = "bullet" };
        b.meshCrumpled = new Mesh { name = "bullet_crumpled" };
        return Add<BulletCamera>(go, c =>
        {
            c.myBullet = b;
            c.wigglyTrail = Obj("wigglyTrail", go.transform);
            c.wigglyTrail2 = Obj("wigglyTrail2", c.wigglyTrail.transform);
            // Constant camera offsets from the bullet: 0.15 right, 0.05 up and 0.4 behind.
            c.cameraXOffset = Flat(0.15f);
            c.cameraYOffset = Flat(0.05f);
            c.cameraZOffset = Flat(-0.4f);
            // Both bullet speed curves are held flat at 1. The FOV, camera move and trail opacity
            // curves all use Bump.
            c.bulletSpeedForPercentCurve = Flat(1);
            c.bulletSpeedForDistanceCurve = Flat(1);
            c.FOVCurve = Bump();
            c.cameraMoveCurve = Bump();
            c.trailOpacityCurve = Bump();
        });
    }

    /// <summary>What shows in play and in the kill cam: the timer and objective, the damage numbers.</summary>
    static void Shared(Transform panel)
    {
        // The timer and objective labels each get a TweenScale, which is stored as their pulse.
        Add<TimerUI>(Obj("TimerUI", panel), t =>
        {
            t.timerLabel = Label(t.transform, "timer");
            t.instructionLabel = Label(t.transform, "objective");
            t.timerPulse = t.timerLabel.gameObject.AddComponent<TweenScale>();
            t.instructionPulse = t.instructionLabel.gameObject.AddComponent<TweenScale>();
        });
        // One prototype label under the hit label manager.
        Add<HitLabelManager>(Obj("HitLabelManager", panel), h => h.prototypeLabel = Label(h.transform, "hitLabel"));
    }

    /// <summary>The HUD: ammo, zoom, crosshair, the fire, breath and switch buttons for each hand,
    /// boosts, pause, health bar and hit indicator prototypes and a panel per tutorial step.</summary>
    static void Hud(Transform panel, IngameCamera cam)
    {
        // Every HUD widget below is a child of this one object.
        GameObject go = Obj("IngameUI", panel);
        IngameUI ui = go.AddComponent<IngameUI>();
        ui.tutorialDragObject = Obj("tutorialDrag", go.transform);
        ui.bulletLabel = Label(go.transform, "ammo");
        ui.bulletTweener = ui.bulletLabel.gameObject.AddComponent<TweenAlpha>();
        // Both HandButtons calls add to this one list: the right hand first, then the left. So
        // zoomLabels[0] is the right hand's label and [1] the left hand's.
        List<UILabel> zoomLabels = new List<UILabel>();
        // Each call also returns, through out, its hand's zoom slider into the matching progress
        // bar field.
        ui.rightHandedButtons = HandButtons(go.transform, "rightHanded", cam, zoomLabels, out ui.rightProgressBar);
        ui.leftHandedButtons = HandButtons(go.transform, "leftHanded", cam, zoomLabels, out ui.leftProgressBar);
        ui.zoomLabels = zoomLabels.ToArray();
        // The switch and pause buttons are shared by both hands.
        ui.weaponSwitchButton = Button(go.transform, ButtonType.switchWeapon, "SWITCH").gameObject;
        Button(go.transform, ButtonType.pause, "PAUSE");

        // The prototype health label has two progress bars, one for health and one for tagging.
        GameObject health = Obj("healthLabel", go.transform);
        ui.prototypeLabel = health.AddComponent<HealthLabel>();
        ui.prototypeLabel.healthSlider = Obj("health", health.transform).AddComponent<UIProgressBar>();
        ui.prototypeLabel.taggingSlider = Obj("tagging", health.transform).AddComponent<UIProgressBar>();
        GameObject indicator = Obj("hitIndicator", go.transform);
        indicator.AddComponent<UISprite>();
        ui.prototypeIndicator = indicator.AddComponent<HitIndicator>();

        // The four crosshair pieces sit 40 units out from the centre: left, right, below and
        // above.
        Add<CrossHair>(Obj("crosshair", go.transform), c =>
        {
            c.leftBit = Obj("left", c.transform).AddComponent<UISprite>();
            c.rightBit = Obj("right", c.transform).AddComponent<UISprite>();
            c.bottomBit = Obj("bottom", c.transform).AddComponent<UISprite>();
            c.topBit = Obj("top", c.transform).AddComponent<UISprite>();
            c.leftBit.transform.localPosition = new Vector3(-40, 0, 0);
            c.rightBit.transform.localPosition = new Vector3(40, 0, 0);
            c.bottomBit.transform.localPosition = new Vector3(0, -40, 0);
            c.topBit.transform.localPosition = new Vector3(0, 40, 0);
        });

        GameObject boosts = Obj("boosts", go.transform);
        AugButtonSetup setup = boosts.AddComponent<AugButtonSetup>();
        // Three boost slots, each built with no type and no auto start.
        setup.childButtons = new AugButton[3];
        for (int i = 0; i < 3; i++) setup.childButtons[i] = Boost(boosts.transform, "boost_" + i, AugType.none, false);

        // One panel per TutState, shown while the tutorial is at that step.
        string[] steps =
        {
            "", "", "Drag to aim at the soldier on the right", "Target spotted!", "", "Zoom in on the target",
            "Steady...", "Tap FIRE to shoot!", "Target down!", "Switch to your rifle", "Activate the spotter boost",
            "Finish them!", "", "",
        };
        // One panel is added per TutState, including the states with empty text, which get a panel
        // but no label. This keeps the panel at list index n matched to state n. The steps array
        // is indexed by (int)s, so it needs one entry for every state from nothing (0) to
        // doneFirstLevel: 14 entries.
        ui.tutorialPanels = new List<GameObject>();
        for (TutState s = TutState.nothing; s <= TutState.doneFirstLevel; s++)
        {
            GameObject step = Obj("tutorial_" + s, go.transform);
            if (steps[(int)s] != "") Label(step.transform, "text", steps[(int)s]);
            // Only the activateSpotter panel gets its own boost button: the eagle type, set to
            // start automatically.
            if (s == TutState.activateSpotter) Boost(step.transform, "spotter", AugType.eagle, true);
            ui.tutorialPanels.Add(step);
        }
    }

    /// <summary>One hand's buttons, in IngameUI's order: zoom slider, breath, fire, move, jump.</summary>
    static UIWidget[] HandButtons(Transform hud, string name, IngameCamera cam, List<UILabel> zoomLabels, out WarpedProgressBar slider)
    {
        // The zoom slider, breath button and fire button are made under a child named for the
        // hand.
        Transform hand = Obj(name, hud).transform;
        GameObject zoom = Obj("zoomSlider", hand);
        WarpedProgressBar bar = zoom.AddComponent<WarpedProgressBar>();
        // Each hand's slider passes its own bar to OnSliderZoom, through the closure here.
        EventDelegate.Add(bar.onChange, () => cam.OnSliderZoom(bar));
        slider = bar;
        zoomLabels.Add(Label(zoom.transform, "zoom"));
        GameObject breath = Obj("breath", hand);
        breath.AddComponent<BoxCollider2D>();
        UIWidget breathWidget = breath.AddComponent<UISprite>();
        // The breath sprite is both a returned widget and the button's mainSprite. It also gets a
        // TweenColor.
        Add<BreathButton>(breath, b =>
        {
            b.mainSprite = (UISprite)breathWidget;
            b.colorTweener = breath.AddComponent<TweenColor>();
        });
        Label(breath.transform, "label", "HOLD BREATH");
        // Held: fires on press, stops on release; a click fires once.
        UIButton fire = Delegate(hand, "fire", cam, "sel_Fire");
        fire.onClick.Add(new EventDelegate(cam, "sel_UnFire"));
        UIEventTrigger hold = fire.gameObject.AddComponent<UIEventTrigger>();
        hold.onPress.Add(new EventDelegate(cam, "sel_Fire"));
        hold.onRelease.Add(new EventDelegate(cam, "sel_UnFire"));
        Label(fire.transform, "label", "FIRE");
        // The order must stay zoom, breath, fire, move, jump. The zoom slider gets its UISprite
        // only here, after its progress bar.
        return new UIWidget[]
        {
            zoom.AddComponent<UISprite>(), breathWidget, fire.GetComponent<UIWidget>(),
            Obj("move", hand).AddComponent<UISprite>(), Obj("jump", hand).AddComponent<UISprite>(),
        };
    }

    /// <summary>A boost button (AugButton) for a type, or for whatever AugButtonSetup gives it.</summary>
    static AugButton Boost(Transform parent, string name, AugType type, bool autoStart)
    {
        // Every boost button has the same shop item, a 2D collider, a parent area widget, a
        // placeholder and a counter sprite.
        GameObject go = Obj(name, parent);
        go.AddComponent<BoxCollider2D>();
        AugButton b = go.AddComponent<AugButton>();
        b.myType = type;
        b.autoStart = autoStart;
        b.myShopItem = DefaultItems.stash_variety;
        b.parentArea = go.AddComponent<UIWidget>();
        b.placeholder = Obj("placeholder", go.transform).AddComponent<UIWidget>();
        b.counterProgress = Obj("counter", go.transform).AddComponent<UISprite>();
        return b;
    }

    /// <summary>The won or lost screen: title, XP, the result and its reason, three loot slots, OK
    /// (and retry after a loss) and the double-loot offer.</summary>
    static void EndPanel(GameObject panel, bool won)
    {
        // Every label, slot and button goes directly under the panel.
        Transform t = panel.transform;
        Add<WinLosePanel>(panel, w =>
        {
            w.titleLabel = Label(t, "title", won ? "MISSION COMPLETE" : "MISSION OVER");
            w.bodyLabel = Label(t, "result");
            w.skullLabel = Label(t, "skulls");
            w.XPLabel = Label(t, "xp");
            w.rewardOrConsolationlabel = Label(t, "rewards");
            w.targetSlots = new List<UIWidget>();
            // One loot slot widget for each of WinLosePanel.MAX_LOOT.
            for (int i = 0; i < WinLosePanel.MAX_LOOT; i++) w.targetSlots.Add(Obj("slot_" + i, t).AddComponent<UIWidget>());
            w.particles = new List<ParticleSystem>();
            w.doubleButton = Obj("doubleLoot", t);
            w.doubleButton.AddComponent<BoxCollider2D>();
            // The double-loot button is a reward advert with the doubleloot placement, a sprite
            // and a "DOUBLE LOOT" label.
            Add<RewardAdButton>(w.doubleButton, r =>
            {
                r.myplacement = AdPlacements.doubleloot;
                r.mainWidget = r.gameObject.AddComponent<UISprite>();
                r.subPanels.Add(Label(r.transform, "label", "DOUBLE LOOT"));
            });
            // The same OK button (levelPassedContinue) serves both outcomes. After a win it is the
            // only completed button. After a loss the failed list holds OK and then RETRY, and
            // RETRY is also kept as the special mission fail button.
            GameObject ok = Button(t, ButtonType.levelPassedContinue, "OK").gameObject;
            w.completedButtons = new List<GameObject>();
            w.failedButtons = new List<GameObject>();
            if (won) w.completedButtons.Add(ok);
            else
            {
                w.failedButtonForSpecialMissionFail = Button(t, ButtonType.levelPassedRetry, "RETRY").gameObject;
                w.failedButtons.Add(ok);
                w.failedButtons.Add(w.failedButtonForSpecialMissionFail);
            }
        });
        // Only the lost panel gets FailUI and its reason label, added after WinLosePanel on the
        // same object.
        if (!won) Add<FailUI>(panel, f => f.reasonLabel = Label(t, "reason"));
    }
}
