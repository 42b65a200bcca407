// Actors: a selectable registers with the SelectableManager when it wakes, so the manager ticks it
// once it asks, resets it and pauses it by broadcast; a Fragmentable killed by damage breaks into
// its gibs (drift, then explosion), or hands the break to a proxy copy, and a reset puts it back.
// Toasts come one every 0.6 s, at most two stay up, each in its slot, and each leaves when done.
using System;
using UnityEngine;
using Xunit;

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

    static SelectableManager StartManager()
    {
        return new GameObject("selectables").AddComponent<SelectableManager>();
    }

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

        Assert.Contains(taker, manager.completeList);
        Assert.Contains(taker, manager.damageTakerList);
        Assert.Equal(1, taker.autoFills);

        Engine.Step();
        Assert.Equal(0, taker.ticks);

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

        gun.damageStrength = 10;
        prop.TakeDamageFromDamageSource(gun, Vector3.zero, barrel.transform.position, false);
        Assert.False(prop.dead);
        Assert.Equal(GibPhase.inactive, gib.myPhase);

        gun.damageStrength = 500;
        prop.TakeDamageFromDamageSource(gun, Vector3.zero, barrel.transform.position, false);
        Assert.True(prop.dead);
        Assert.Equal(GibPhase.active, gib.myPhase);
        Assert.Same(prop, gib.myFragmentable);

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

        Engine.Run(1f);
        Assert.Equal(GibPhase.inactive, gib.myPhase);
    }

    [Fact]
    public void FragmentableWithAProxyHidesWhileItsProxyBreaksAndResetRemovesTheProxy()
    {
        SelectableManager manager = StartManager();
        LevelBlob.Instance = new GameObject("level").AddComponent<LevelBlob>();
        new GameObject("uicam").AddComponent<Camera>().gameObject.AddComponent<LastUICam>();

        // The effect prefab: a breakable copy with one piece, kept inactive like a prefab.
        GameObject prefab = new GameObject("proxy_glass");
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
        glass.proxyGraphics = ExplosionGraphics.proxy_glass;

        glass.TakeDamageFromDamageSource(Gun(), Vector3.zero, pane.transform.position, false);

        Fragmentable proxy = manager.completeList.Find(s => s.wasProxied) as Fragmentable;
        Assert.NotNull(proxy);
        Assert.NotSame(glass, proxy);
        Assert.True(proxy.dead);
        Assert.Equal(GibPhase.active, proxy.GetComponentInChildren<PhysicsGib>().myPhase);
        Assert.False(paneRenderer.enabled);
        Assert.False(paneCollider.enabled);

        manager.ResetEverything();

        Assert.True(proxy == null);
        Assert.DoesNotContain(manager.completeList, s => s.wasProxied);
        Assert.True(paneRenderer.enabled);
        Assert.True(paneCollider.enabled);
        Assert.False(glass.dead);
    }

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
        Assert.Equal(3, toaster.queue.Count);

        Engine.Run(toaster.interToastDelay1 + 0.05f);
        Assert.Single(toaster.toasties);
        Toast first = toaster.toasties[0];
        Assert.Equal("first", first.topLabel.text);
        Assert.True(first.gameObject.activeSelf);

        Engine.Run(toaster.interToastDelay1);
        Assert.Equal(2, toaster.toasties.Count);
        Toast second = toaster.toasties[1];
        Assert.Equal("second", second.topLabel.text);
        Assert.Equal(proto.transform.localPosition.y - second.spacing, second.transform.localPosition.y, 3);
        Assert.Equal(ToastState.showing, first.myState);

        Engine.Run(toaster.interToastDelay1);
        Assert.Equal(ToastState.fadeout, first.myState);

        Engine.Run(first.fadeTime + 0.1f);
        Assert.True(first == null);
        Assert.Equal(2, toaster.toasties.Count);
        Assert.Same(second, toaster.toasties[0]);

        Engine.Run(5f);
        Assert.Empty(toaster.toasties);
        Assert.Empty(toaster.queue);
        Assert.True(second == null);
    }
}
