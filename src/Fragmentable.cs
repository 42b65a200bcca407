/*
 * A breakable prop (barrel, glass...). When it dies its GibBase pieces are connected to it and
 * start drifting apart from the epicentre (gib mode); after the death damage delay, when a barrel
 * deals its splash damage, they are thrown by the explosion. A prop with a proxy effect instead
 * spawns that effect's prefab as a copy, which breaks in its place while the prop hides.
 * Respawning restores every piece (the manager destroys the copies first).
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A damage taker that breaks into its GibBase pieces when it dies, and is whole again on respawn.
/// </summary>
public class Fragmentable : DamageTaker
{
    /// <summary>
    /// Offset from transform.position of the point the pieces fly away from.
    /// </summary>
    [Header("FRAGMENTABLE Public")]
    public Vector3 epicentre;

    /// <summary>
    /// Speed (units per unscaled second) at which the pieces drift apart in gib mode.
    /// </summary>
    public float primaryExplosionSpeed = 1f;

    /// <summary>
    /// When not none, dying spawns this effect's prefab (ParticleManager.SpawnProxy) as a copy that
    /// breaks in this prop's place, and this prop hides until respawned.
    /// </summary>
    public ExplosionGraphics proxyGraphics = ExplosionGraphics.none;

    /// <summary>
    /// True from death until respawn.
    /// </summary>
    [Header("FRAGMENTABLE (Readonly)")]
    public bool isBroken;

    /// <summary>
    /// The pieces found when it broke.
    /// </summary>
    public List<GibBase> gibs = new List<GibBase>();

    public override void sel_Die()
    {
        base.sel_Die();

        if (proxyGraphics != ExplosionGraphics.none)
        {
            Fragmentable proxy = ParticleManager.Instance.SpawnProxy(gameObject, proxyGraphics);
            proxy.wasProxied = true;
            proxy.health = 0;
            proxy.Break();

            isBroken = true;
            SetIntactVisible(false);
        }
        else
        {
            Break();
        }
    }

    public override void sel_RESPAWN()
    {
        base.sel_RESPAWN();

        if (!isBroken)
        {
            return;
        }
        isBroken = false;
        StopAllCoroutines();

        foreach (GibBase gib in gibs)
        {
            gib.RestoreObject();
        }
        SetIntactVisible(true);
    }

    private void Break()
    {
        isBroken = true;
        gibs = new List<GibBase>(GetComponentsInChildren<GibBase>(true));

        foreach (GibBase gib in gibs)
        {
            gib.PreFillConnections(this);
            gib.ActivateGibMode();
        }
        StartCoroutine(Co_Explode());
    }

    private IEnumerator Co_Explode()
    {
        yield return new WaitForSecondsRealtime(deathDamageDelay);

        foreach (GibBase gib in gibs)
        {
            gib.ActivateExplosionMode();
        }
    }

    private void SetIntactVisible(bool inVisible)
    {
        Renderer intactRenderer = GetComponent<Renderer>();
        if (intactRenderer != null)
        {
            intactRenderer.enabled = inVisible;
        }

        Collider intactCollider = GetComponent<Collider>();
        if (intactCollider != null)
        {
            intactCollider.enabled = inVisible;
        }
    }
}
