/*
 * Base of everything the SelectableManager keeps track of: the damage takers (bipeds, cameras,
 * props) and the weapons. On Awake it registers with the manager (which then resets it, hands it
 * broadcasts and, once it asks, ticks it) and fills its own component references. Subclasses
 * override the ticks, the broadcast hook, pausing and the "sel_" debug commands.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// An object known to the SelectableManager: ticked, reset, paused and told of broadcasts.
/// </summary>
public class Selectable : MonoBehaviour
{
    /// <summary>
    /// Whether the manager lists this object among those that can be picked (debug selection,
    /// things a soldier finds interesting to look at).
    /// </summary>
    [Header("SELECTABLE Public")]
    public bool allowSelection = true;

    /// <summary>
    /// True for a proxy copy spawned in its place (ParticleManager.SpawnProxy); the manager
    /// destroys these on a reset.
    /// </summary>
    [Header("SELECTABLE (Readonly)")]
    public bool wasProxied;

    /// <summary>
    /// The biped this object is, when it is one (set by BipedBase).
    /// </summary>
    public BipedBase cachedBiped;

    /// <summary>
    /// True while paused (setPausedState).
    /// </summary>
    public bool paused;

    /// <summary>
    /// Registers with the SelectableManager when there is one, then fills component references.
    /// </summary>
    public virtual void Awake()
    {
        if (SelectableManager.Instance != null)
        {
            SelectableManager.Instance.Register(this);
        }
        AutoFill();
    }

    /// <summary>
    /// Engine start hook for subclasses.
    /// </summary>
    public virtual void Start()
    {
    }

    /// <summary>
    /// Fills references to components on this object; called from Awake.
    /// </summary>
    public virtual void AutoFill()
    {
    }

    /// <summary>
    /// Called every frame by the SelectableManager once this object asked for ticks.
    /// </summary>
    public virtual void Tick()
    {
    }

    /// <summary>
    /// Called every frame by the SelectableManager while this object is registered as a ragdoll.
    /// </summary>
    public virtual void RagdollTick()
    {
    }

    /// <summary>
    /// Whether this object should run its per-frame behaviour now: not while paused.
    /// </summary>
    public virtual bool shouldTick
    {
        get
        {
            return !paused;
        }
    }

    /// <summary>
    /// Hears a broadcast (alert, sound, level pause...) sent through the SelectableManager.
    /// The base pauses on LEVELPAUSED and resumes on LEVELUNPAUSED.
    /// </summary>
    public virtual void OnBroadcastRecieved(BroadcastAction inAction, Vector3 vectorParam, List<Selectable> ignoreList, Selectable inDamageSource)
    {
        if (inAction == BroadcastAction.LEVELPAUSED)
        {
            setPausedState(true);
        }
        else if (inAction == BroadcastAction.LEVELUNPAUSED)
        {
            setPausedState(false);
        }
    }

    /// <summary>
    /// Called on the target of a kill shot before the slow-motion camera follows the bullet to it.
    /// </summary>
    public virtual void PrepareToBeSlowmotionTarget()
    {
    }

    /// <summary>
    /// Pauses or resumes this object.
    /// </summary>
    public virtual void setPausedState(bool inState)
    {
        paused = inState;
    }

    /// <summary>
    /// Takes this object out of the scene (deactivates it).
    /// </summary>
    public virtual void sel_DESPAWN()
    {
        gameObject.SetActive(false);
    }

    /// <summary>
    /// Puts this object back as it was at the start of the level (SelectableManager.ResetEverything).
    /// </summary>
    public virtual void sel_RESPAWN()
    {
    }

    /// <summary>
    /// Debug command: toggles the paused state.
    /// </summary>
    public virtual void sel_PAUSE()
    {
        setPausedState(!paused);
    }
}
