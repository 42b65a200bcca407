/*
 * Tracks health for a damageable object and works out how much damage another DamageTaker's type
 * and strength inflict on it. TakeDamageFromDamageSource first runs SimulateDamageFromSource,
 * which writes simulatedHealth, then subtracts the difference through healthSubtracted. Reaching
 * zero health calls sel_Die, which after a real-time delay asks SelectableManager to deal this
 * object's own splash damage, so one death can chain into others. The same fields describe both
 * how the object receives damage (health and the resistance multipliers) and what it deals
 * (myDamageType, damageRadius and damageStrength).
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class DamageTaker : Selectable {
    public bool alwaysDoKillshot;
    public ExplosionGraphics hitscanEntryParticle1;
    public ExplosionGraphics hitscanEntryParticle2;
    public ExplosionGraphics slowmoEntryParticle;
    public ExplosionGraphics slowmoEntryParticle2;
    public ExplosionGraphics bulletGougingParticle1;
    public ExplosionGraphics bulletGougingParticle2;
    public ExplosionGraphics bulletExitParticle1;
    public ExplosionGraphics bulletExitParticle2;

    public enum DamageType { none, explosion, bullet, beingPetTooHard }


    [Header("DAMAGETAKER Public")]
    public float startHealth = 100;
    public bool showDamageLabels = true;
    public float broadcastRadius_Alert = 32;
    public float broadcastRadius_Sound = 16;

    public DamageTaker.DamageType myDamageType;
    [Header("DAMAGETAKER OUTPUT")]
    public float damageRadius = 10;
    public float damageStrength = 500;
    public float deathDamageDelay = 1;
    /// <summary>
    /// This scales incoming explosion damage only; 0.5 halves it and 0 makes the object immune.
    /// </summary>
    public float explosionResistanceMultiplier = 1;
    public float bulletResistanceMultiplier = 1;

    [Header("DAMAGETAKER (Readonly)")]
    public float health;
    public float simulatedHealth;
    /// <summary>
    /// When true, sel_Die starts no damage counter. If StartDamageCounter is started another way,
    /// it waits 0.01 s instead of deathDamageDelay.
    /// </summary>
    public bool useBarrelTimingHack1;

    public float lastDamageTaken;


    public bool showDamageRadius;

    public virtual float defactoDamageStrength {
        get {
            return damageStrength;
        }
    }
    public virtual bool isDecorative() {
        return false;
    }

    public virtual float GetGougingParticleSpeed() {
        return 1;
    }

    public virtual Vector3 cameraTargetPos {
        get {
            return transform.position + Vector3.up * 0.5f;
        }
    }

    public virtual void EnableRayTraceColliders(bool inVal = true) {

    }

    public override void AutoFill() {
        base.AutoFill();
        Debug.Log("DamageTaker autofilled");
    }

    public override void Awake() {
        base.Awake();
        health = startHealth;
    }


    public virtual bool dead {
        get {
            // Zero counts as dead, so an object with startHealth 0 is dead from Awake onward.
            return health <= 0;
        }
    }

    public bool isSpecialMode {
        get {
            // The null check makes this report false, instead of throwing, when no LevelManager
            // exists.
            return LevelManager.Instance != null && LevelManager.Instance.currentLevelType == LevelType.special;
        }
    }

    public virtual void sel_Die() {
        if(myDamageType != DamageType.none && !useBarrelTimingHack1) {
            StartCoroutine(StartDamageCounter());
        }
    }

    public IEnumerator StartDamageCounter() {
        // This is a real-time wait, so the splash lands after the same wall-clock delay at any
        // time scale. Special levels skip splash damage entirely.
        yield return new WaitForSecondsRealtime(useBarrelTimingHack1 ? 0.01f : deathDamageDelay);
        if(LevelManager.Instance.currentLevelType != LevelType.special) {
            sel_DealSplashDamage();
        }
    }

    public virtual void sel_DealSplashDamage() {
        SelectableManager.Instance.DealSplashDamage(this);
    }

    public virtual float TakeDamageFromDamageSource(DamageTaker inDamageTakerSource, Vector3 inSourcePoint, Vector3 inTargPoint, bool inHeadshot) {

        SimulateDamageFromSource(inDamageTakerSource, inSourcePoint, inTargPoint, inHeadshot);
        float damageDealt = health - simulatedHealth;

        if(isSpecialMode) {
            // In special levels, any hit deals twice the current health; for example, 40 health
            // yields 80. The hit therefore kills even when the simulation computed nothing.
            damageDealt = health * 2;
        }

        // Zero or negative amounts skip healthSubtracted, so they neither heal nor trigger the
        // death check.
        if(damageDealt > 0) {
            healthSubtracted(damageDealt);
        }
        return damageDealt;
    }

    public virtual float SimulateDamageFromSource(DamageTaker inDamageSource, Vector3 sourcePoint, Vector3 targPoint, bool headshot) {
        // simulatedHealth is reset first so that it equals health on each early return.
        // lastDamageTaken is left untouched on those paths.
        simulatedHealth = health;
        if(inDamageSource == this) {
            Debug.LogError(this + " tried to damage itsseld ");
            return 0;
        }
        if(inDamageSource.myDamageType == DamageTaker.DamageType.none) {
            Debug.Log("Dealt 0 damage");
            return 0;
        }
        float tempDamageStrength = inDamageSource.defactoDamageStrength;
        if(inDamageSource.myDamageType == DamageTaker.DamageType.explosion) {
            tempDamageStrength *= explosionResistanceMultiplier;
        }
        if(inDamageSource.myDamageType == DamageTaker.DamageType.bullet) {
            tempDamageStrength *= bulletResistanceMultiplier;
        }

        if(inDamageSource.myDamageType == DamageTaker.DamageType.explosion) {
            float distance = (targPoint - sourcePoint).magnitude;
            if(distance < inDamageSource.damageRadius) {
                Debug.Log(" distance " + distance + " of " + inDamageSource.damageRadius + " from " + inDamageSource);
                // Falloff is 1 minus the squared distance ratio. With radius 10, distance 5 and
                // resistance 1, a 500-strength blast deals 500 × (1 − 0.25) = 375.
                float percent = Mathf.Clamp01(distance / inDamageSource.damageRadius);
                percent *= percent;
                percent = 1 - percent;
                tempDamageStrength *= percent;
            }
            else {
                // At or beyond the radius, the blast deals nothing.
                tempDamageStrength *= 0;
            }
        }

        if(headshot) {
            // A headshot overrides everything above with 1.5 times current health, so it kills
            // regardless of resistance or distance. A none-type source still deals 0 because it
            // already returned.
            tempDamageStrength = health * 1.5f;
        }

        simulatedHealth -= tempDamageStrength;

        lastDamageTaken = health - simulatedHealth;
        return lastDamageTaken;
    }


    public virtual void healthSubtracted(float inValue) {
        // Dead objects ignore further damage, so sel_Die runs once per death until sel_RESPAWN
        // restores health.
        if(dead) {
            return;
        }
        health -= inValue;
        if(health <= 0) {
            sel_Die();
        }
    }

    public override void sel_RESPAWN() {
        base.sel_RESPAWN();
        health = startHealth;
    }

    public void sel_SHOWDAMAGE() {
        // This toggles the radius display: turning it on requests ticks from the manager, and
        // turning it off releases them.
        showDamageRadius = !showDamageRadius;
        if(showDamageRadius) {
            SelectableManager.Instance.RequestTicks(this);
        }
        else {
            SelectableManager.Instance.OMGNoMoreTicks(this);
        }
    }

}
