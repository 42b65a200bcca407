// Actors: a selectable registers with the SelectableManager when it wakes, so the manager ticks it
// once it asks, resets it and pauses it by broadcast; a Fragmentable killed by damage breaks into
// its gibs (drift, then explosion), or hands the break to a proxy copy, and a reset puts it back.
// Toasts come one every 0.6 s, at most two stay up, each in its slot, and each leaves when done.
// A soldier's aim pitch follows the target's height over its flat distance; a spawned soldier's
// combined parts keep their bones and weights, and its highlight changes its own skin only; the
// material reference cycles its materials.
using System;
using System.Collections.Generic;
using UnityEngine;
using Xunit;

/// <summary>
/// xUnit makes a new instance for each test, so the constructor runs before each test and Dispose
/// runs after it. Engine.Reset runs at both ends, and the constructor also unpauses GameState, so
/// objects, time and pause state left by one test do not carry into the next.
/// </summary>
public class ActorsTests : IDisposable
{
    public ActorsTests()
    {
        Engine.Reset();
        GameState.Pause(false);
    }

    public void Dispose()
    {
        Engine.Reset();
    }

    /// <summary>
    /// A DamageTaker that still runs the base AutoFill and Tick but counts each call, so the tests
    /// can see when the manager fills and ticks it.
    /// </summary>
    class CountingTaker : DamageTaker
    {
        public int ticks;
        public int autoFills;

        public override void AutoFill()
        {
            base.AutoFill();
            autoFills++;
        }

        public override void Tick()
        {
            base.Tick();
            ticks++;
        }
    }

    /// <summary>
    /// Each test makes the manager before any selectable, because the selectables are expected to
    /// register with it as they wake.
    /// </summary>
    static SelectableManager StartManager()
    {
        return new GameObject("selectables").AddComponent<SelectableManager>();
    }

    /// <summary>
    /// A bullet source of strength 500, enough for one hit to leave a default DamageTaker dead in
    /// ResetReachesEveryRegisteredSelectable. The fragmentable test lowers it to 10 for a hit that
    /// must not kill.
    /// </summary>
    static DamageTaker Gun()
    {
        DamageTaker gun = new GameObject("gun").AddComponent<DamageTaker>();
        gun.myDamageType = DamageTaker.DamageType.bullet;
        gun.damageStrength = 500;
        return gun;
    }

    [Fact]
    public void SelectableRegistersWhenItWakesAndIsTickedOnceItAsks()
    {
        SelectableManager manager = StartManager();
        CountingTaker taker = new GameObject("taker").AddComponent<CountingTaker>();

        // The object is active, so adding the component wakes it at once. Registration in both
        // lists and exactly one AutoFill are therefore expected before any frame runs.
        Assert.Contains(taker, manager.completeList);
        Assert.Contains(taker, manager.damageTakerList);
        Assert.Equal(1, taker.autoFills);

        // Registered but not yet asking, the taker is not ticked: a frame leaves ticks at 0.
        Engine.Step();
        Assert.Equal(0, taker.ticks);

        // Once sel_SHOWDAMAGE is called, each Engine.Step ticks the taker once, so two steps give
        // 2.
        taker.sel_SHOWDAMAGE();
        Engine.Step();
        Engine.Step();
        Assert.Equal(2, taker.ticks);
    }

    [Fact]
    public void ResetReachesEveryRegisteredSelectable()
    {
        SelectableManager manager = StartManager();
        DamageTaker taker = new GameObject("taker").AddComponent<DamageTaker>();
        // A single 500-strength hit must leave the taker dead. ResetEverything must then bring it
        // back alive with health equal to startHealth.
        taker.TakeDamageFromDamageSource(Gun(), Vector3.zero, Vector3.one, false);
        Assert.True(taker.dead);

        manager.ResetEverything();

        Assert.False(taker.dead);
        Assert.Equal(taker.startHealth, taker.health);
    }

    [Fact]
    public void LevelPauseBroadcastPausesTickedSelectablesAndUnpauseResumes()
    {
        SelectableManager manager = StartManager();
        CountingTaker taker = new GameObject("taker").AddComponent<CountingTaker>();
        taker.sel_SHOWDAMAGE();
        // sel_SHOWDAMAGE sets shouldTick. LEVELPAUSED is expected to set paused and clear
        // shouldTick, LEVELUNPAUSED to set shouldTick again, and sel_PAUSE to clear it directly
        // without a broadcast.
        Assert.True(taker.shouldTick);

        manager.BroadcastSoundOrAlert(BroadcastAction.LEVELPAUSED);
        Assert.True(taker.paused);
        Assert.False(taker.shouldTick);

        manager.BroadcastSoundOrAlert(BroadcastAction.LEVELUNPAUSED);
        Assert.True(taker.shouldTick);

        taker.sel_PAUSE();
        Assert.False(taker.shouldTick);
    }

    [Fact]
    public void KilledFragmentableBreaksIntoItsGibsAndRespawnRestoresThem()
    {
        SelectableManager manager = StartManager();
        GameObject barrel = new GameObject("barrel");
        // The barrel's one gib is a kinematic child placed 1 unit along x. That lets the test see
        // three things: the gib drifts outward from the epicentre at the barrel's origin, turns
        // non-kinematic in phase 2, and returns to exactly (1, 0, 0) on reset.
        GameObject piece = new GameObject("piece");
        piece.transform.parent = barrel.transform;
        piece.transform.localPosition = new Vector3(1, 0, 0);
        Rigidbody body = piece.AddComponent<Rigidbody>();
        body.isKinematic = true;
        piece.AddComponent<BoxCollider>();
        PhysicsGib gib = piece.AddComponent<PhysicsGib>();

        Fragmentable prop = barrel.AddComponent<Fragmentable>();
        prop.primaryExplosionSpeed = 2f;
        prop.deathDamageDelay = 0.5f;
        DamageTaker gun = Gun();

        // A 10-strength hit must leave the prop alive and the gib inactive. The following
        // 500-strength hit kills the prop and activates the gib, and the gib's myFragmentable is
        // then the prop.
        gun.damageStrength = 10;
        prop.TakeDamageFromDamageSource(gun, Vector3.zero, barrel.transform.position, false);
        Assert.False(prop.dead);
        Assert.Equal(GibPhase.inactive, gib.myPhase);

        gun.damageStrength = 500;
        prop.TakeDamageFromDamageSource(gun, Vector3.zero, barrel.transform.position, false);
        Assert.True(prop.dead);
        Assert.Equal(GibPhase.active, gib.myPhase);
        Assert.Same(prop, gib.myFragmentable);

        // deathDamageDelay is 0.5 s. At 0.2 s the gib is still active and, with
        // primaryExplosionSpeed 2, has drifted past x = 1.1. At 0.6 s it has moved to phase2 and
        // its body is no longer kinematic.
        Engine.Run(0.2f);
        Assert.Equal(GibPhase.active, gib.myPhase);
        Assert.True(piece.transform.localPosition.x > 1.1f, "the piece drifts away from the epicentre");

        Engine.Run(0.4f);
        Assert.Equal(GibPhase.phase2, gib.myPhase);
        Assert.False(body.isKinematic);

        manager.ResetEverything();

        Assert.False(prop.dead);
        Assert.Equal(GibPhase.inactive, gib.myPhase);
        Assert.Equal(new Vector3(1, 0, 0), piece.transform.localPosition);
        Assert.True(body.isKinematic);

        // One more second after the reset checks that nothing left over from the first break takes
        // the gib out of inactive.
        Engine.Run(1f);
        Assert.Equal(GibPhase.inactive, gib.myPhase);
    }

    [Fact]
    public void FragmentableWithAProxyHidesWhileItsProxyBreaksAndResetRemovesTheProxy()
    {
        SelectableManager manager = StartManager();
        // Before the hit that spawns the proxy, the test sets up a LevelBlob instance, a UI camera
        // carrying LastUICam, and a ParticleManager whose sourcePrefabs hold the proxy prefab.
        LevelBlob.Instance = new GameObject("level").AddComponent<LevelBlob>();
        new GameObject("uicam").AddComponent<Camera>().gameObject.AddComponent<LastUICam>();

        // The effect prefab: a breakable copy with one piece, kept inactive like a prefab.
        GameObject prefab = new GameObject("proxy_glass");
        // The prefab stays inactive, as a prefab asset would, and only serves as the source of the
        // copy.
        prefab.SetActive(false);
        ParticleBase particle = prefab.AddComponent<ParticleBase>();
        particle.destroyOnMainMenu = false;
        particle.myFragmentable = prefab.AddComponent<Fragmentable>();
        GameObject shard = new GameObject("shard");
        shard.transform.parent = prefab.transform;
        shard.AddComponent<Rigidbody>();
        shard.AddComponent<PhysicsGib>();
        ParticleManager particles = new GameObject("particles").AddComponent<ParticleManager>();
        particles.sourcePrefabs.Add(particle);

        GameObject pane = new GameObject("pane");
        Renderer paneRenderer = pane.AddComponent<MeshRenderer>();
        Collider paneCollider = pane.AddComponent<BoxCollider>();
        Fragmentable glass = pane.AddComponent<Fragmentable>();
        // With proxyGraphics set, the killing hit is expected to hide the pane itself by turning
        // off its renderer and collider. The break is instead carried out by a separate
        // Fragmentable, flagged wasProxied and registered with the manager, which is dead and has
        // its gib active.
        glass.proxyGraphics = ExplosionGraphics.proxy_glass;

        glass.TakeDamageFromDamageSource(Gun(), Vector3.zero, pane.transform.position, false);

        // The test holds no reference to the spawned copy, so it finds it in the manager's list by
        // its wasProxied flag.
        Fragmentable proxy = manager.completeList.Find(s => s.wasProxied) as Fragmentable;
        Assert.NotNull(proxy);
        Assert.NotSame(glass, proxy);
        Assert.True(proxy.dead);
        Assert.Equal(GibPhase.active, proxy.GetComponentInChildren<PhysicsGib>().myPhase);
        Assert.False(paneRenderer.enabled);
        Assert.False(paneCollider.enabled);

        manager.ResetEverything();

        // A destroyed Unity object compares equal to null through its == operator, so this checks
        // that the reset destroyed the copy. Assert.Null would not see that.
        Assert.True(proxy == null);
        Assert.DoesNotContain(manager.completeList, s => s.wasProxied);
        Assert.True(paneRenderer.enabled);
        Assert.True(paneCollider.enabled);
        Assert.False(glass.dead);
    }

    /// <summary>
    /// Makes a child GameObject with the given name under parent, adds T to it and returns that
    /// component.
    /// </summary>
    static T Child<T>(GameObject parent, string name) where T : Component
    {
        GameObject go = new GameObject(name);
        go.transform.parent = parent.transform;
        return go.AddComponent<T>();
    }

    [Fact]
    public void ToastsComeOneEveryInterToastDelayAndAtMostTwoStayUp()
    {
        GameObject toasterObject = new GameObject("toaster");
        // The toaster starts inactive and is activated only after protoToast and its labels are
        // assigned, so they are already set when it wakes. The prototype itself stays inactive.
        toasterObject.SetActive(false);
        Toaster toaster = toasterObject.AddComponent<Toaster>();
        Toast proto = Child<Toast>(toasterObject, "toast");
        proto.gameObject.SetActive(false);
        proto.myWidget = proto.gameObject.AddComponent<UIWidget>();
        proto.topLabel = Child<UILabel>(proto.gameObject, "title");
        proto.bodyLabel = Child<UILabel>(proto.gameObject, "body");
        proto.iconSprite = Child<UISprite>(proto.gameObject, "icon");
        toaster.protoToast = proto;
        toasterObject.SetActive(true);

        toaster.MakeToast("first", "1", "a");
        toaster.MakeToast("second", "2", "b");
        toaster.MakeToast("third", "3", "c");
        // All three toasts are queued before any frame runs.
        Assert.Equal(3, toaster.queue.Count);

        // The first toast shows after one interToastDelay1; the extra 0.05 s is a margin for frame
        // steps. Each later toast follows one more delay after that.
        Engine.Run(toaster.interToastDelay1 + 0.05f);
        Assert.Single(toaster.toasties);
        Toast first = toaster.toasties[0];
        Assert.Equal("first", first.topLabel.text);
        Assert.True(first.gameObject.activeSelf);

        Engine.Run(toaster.interToastDelay1);
        Assert.Equal(2, toaster.toasties.Count);
        Toast second = toaster.toasties[1];
        Assert.Equal("second", second.topLabel.text);
        // The second toast sits one spacing below the prototype's y, checked to 3 decimals. For
        // example, a prototype at y 0 with spacing 50 puts it at -50.
        Assert.Equal(proto.transform.localPosition.y - second.spacing, second.transform.localPosition.y, 3);
        Assert.Equal(ToastState.showing, first.myState);

        // By the third delay the first toast is fading out rather than a third slot opening. Once
        // fadeTime has passed, the first is destroyed and the list still holds two, with the
        // second moved to index 0, so the third has taken the freed place.
        Engine.Run(toaster.interToastDelay1);
        Assert.Equal(ToastState.fadeout, first.myState);

        Engine.Run(first.fadeTime + 0.1f);
        Assert.True(first == null);
        Assert.Equal(2, toaster.toasties.Count);
        Assert.Same(second, toaster.toasties[0]);

        // Five more seconds are expected to be enough for every toast to finish, leaving both the
        // list and the queue empty.
        Engine.Run(5f);
        Assert.Empty(toaster.toasties);
        Assert.Empty(toaster.queue);
        Assert.True(second == null);
    }

    /// <summary>A soldier as its spawner makes it: not yet awake while its parts are set, then woken
    /// with the manager there to tick it.</summary>
    static BipedBase Soldier()
    {
        GameObject go = new GameObject("soldier");
        // The object is inactive while its components are added and wired, so BipedBase does not
        // wake until the test activates it.
        go.SetActive(false);
        Animator animator = go.AddComponent<Animator>();
        go.AddComponent<AI_Targeting>().soldier = animator;
        go.AddComponent<AI_LookingAbout>().soldier = animator;
        BipedBase soldier = go.AddComponent<BipedBase>();
        soldier.myWeaponType = NPCWeaponTypes.none;
        soldier.myWobbler = go.AddComponent<Wobbler>();
        soldier.myWobbler.shakeLerpSpeed = 0;
        return soldier;
    }

    /// <summary>The aim pitch (aim_y, in ySpread steps) is the target's elevation, whichever way it lies.</summary>
    [Fact]
    public void AimingSoldierPitchesByTheTargetsHeightOverItsFlatDistance()
    {
        StartManager();
        BipedBase soldier = Soldier();
        // The static flag is raised only around the activation and cleared right after, so it does
        // not stay set for any later code.
        SoldierSpawner.isLoadingCharacter = true;
        soldier.gameObject.SetActive(true);
        SoldierSpawner.isLoadingCharacter = false;

        // Cover fire at a camera 4 m up and 4 m ahead: 45 degrees up.
        Transform target = new GameObject("camera").transform;
        // A height of 4 over a flat distance of 4 gives atan(4/4) = 45 degrees, which the test
        // expects to read as aim_y 1. A point ahead at the soldier's own height gives 0.
        target.position = new Vector3(0, 4, 4);
        // The scripts are cleared before each ManualStart, so the earlier script is not still
        // running in the step that reads aim_y.
        soldier.clearAIScripts();
        soldier.GetAIScript<AI_Targeting>().SetTarget(target).ManualStart("shooting_coverFire");
        Engine.Step();
        Assert.Equal(1f, soldier.myAnimator.GetFloat("aim_y"), 3);

        // Looking about at a point ahead at its own height: level.
        soldier.clearAIScripts();
        soldier.GetAIScript<AI_LookingAbout>().SetTarget(soldier.transform.position + soldier.transform.forward).ManualStart("investigate_look");
        Engine.Step();
        Assert.Equal(0f, soldier.myAnimator.GetFloat("aim_y"), 3);
    }

    /// <summary>A body part with one vertex on its own one bone, wearing the given skin.</summary>
    static SkinnedMeshRenderer Part(PartsManager parts, List<Mesh> choices, Material skin)
    {
        SkinnedMeshRenderer r = Child<SkinnedMeshRenderer>(parts.gameObject, "part");
        r.sharedMaterial = skin;
        GameObject bone = new GameObject("bone");
        bone.transform.parent = r.transform;
        r.bones = new[] { bone.transform };
        // The single vertex is fully weighted to index 0 of this part's own one-bone array. After
        // combining, the test expects vertex i to point at bone i among all five.
        Mesh mesh = new Mesh { vertices = new Vector3[1], boneWeights = new[] { new BoneWeight { boneIndex0 = 0, weight0 = 1 } } };
        r.sharedMesh = mesh;
        // Each choices list gets only this one mesh, so index 0 in SetPartsArray is its only
        // entry.
        choices.Add(mesh);
        return r;
    }

    /// <summary>Two soldiers share their skin material: each one's parts, set and combined as its spawner
    /// does, stay on their own bones at full weight, and the outline or killshot of one changes its own
    /// combined skin only, with the killshot shader only for a killshot.</summary>
    [Fact]
    public void CombinedSoldierPartsKeepTheirBonesAndAHighlightChangesThatSoldierOnly()
    {
        Material skin = new Material(Shader.Find("regular"));
        Material outline = new Material(Shader.Find("outline"));
        PartsManager[] soldiers = new PartsManager[2];
        for (int i = 0; i < 2; i++)
        {
            GameObject go = new GameObject("soldier");
            go.SetActive(false);
            PartsManager parts = soldiers[i] = go.AddComponent<PartsManager>();
            parts.myBiped = go.AddComponent<BipedBase>();
            parts.myBiped.myWeaponType = NPCWeaponTypes.none;
            parts.outlineMaterial = outline;
            parts.regularShader = skin.shader;
            parts.killshotShader = Shader.Find("killshot");
            parts.r_hands = Part(parts, parts.parts_hands, skin);
            parts.r_body = Part(parts, parts.parts_body, skin);
            parts.r_head = Part(parts, parts.parts_head, skin);
            parts.r_pants = Part(parts, parts.parts_pants, skin);
            parts.r_shoes = Part(parts, parts.parts_shoes, skin);
            parts.SetPartsArray(0, 0, 0, 0, 0, 0);
        }
        PartsManager a = soldiers[0], b = soldiers[1];

        SkinnedMeshRenderer combined = a.combinedPartsRenderer;
        // Five parts of one bone each give five bones. Each of the five vertices must keep weight
        // 1 on its own bone's new index.
        Assert.Equal(5, combined.bones.Length);
        for (int i = 0; i < 5; i++)
        {
            Assert.Equal(i, combined.sharedMesh.boneWeights[i].boneIndex0);
            Assert.Equal(1f, combined.sharedMesh.boneWeights[i].weight0);
        }

        // With the outline on, a's first material keeps the regular shader but gets renderQueue
        // 3010, and its second material is the shared outline. b's first material is still at
        // 2000, so the change landed on a material of a's own, not on one shared with b.
        a.outlineEnabled = true;
        Assert.Same(a.regularShader, combined.sharedMaterials[0].shader);
        Assert.Equal(3010, combined.sharedMaterials[0].renderQueue);
        Assert.Same(outline, combined.sharedMaterials[1]);
        Assert.Equal(2000, b.combinedPartsRenderer.sharedMaterials[0].renderQueue);

        // The killshot swaps the shader on a's combined material only; b keeps the regular shader.
        a.killshotEnabled = true;
        Assert.Same(a.killshotShader, combined.sharedMaterials[0].shader);
        Assert.Same(b.regularShader, b.combinedPartsRenderer.sharedMaterials[0].shader);
    }

    /// <summary>Each call moves the material reference's renderer on to its next material, round again at the end.</summary>
    [Fact]
    public void MaterialReferenceCyclesItsMaterials()
    {
        GameObject go = new GameObject("materialReference");
        MeshRenderer renderer = go.AddComponent<MeshRenderer>();
        MaterialReference reference = go.AddComponent<MaterialReference>();
        Material first = new Material(Shader.Find("first")), second = new Material(Shader.Find("second"));
        reference.references.Add(first);
        reference.references.Add(second);

        // SpawnOrIncrement is static and takes no instance, so it reaches the reference through
        // the scene. Three calls with two materials go first, second, then back to first.
        MaterialReference.SpawnOrIncrement();
        Assert.Same(first, renderer.sharedMaterial);
        MaterialReference.SpawnOrIncrement();
        Assert.Same(second, renderer.sharedMaterial);
        MaterialReference.SpawnOrIncrement();
        Assert.Same(first, renderer.sharedMaterial);
    }
}
