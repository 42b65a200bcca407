/*
 * A Unity weapon component that works out each gameplay stat by interpolating between a serialized
 * base and max value according to the share of upgrade tiers bought, then scaling it by augment,
 * tutorial, breath and zoom multipliers. It plays the animator states and sounds for show, hide,
 * fire, reload, zoom and breach. Its completion callbacks forward to the attached IngameCamera and
 * reset the ammo counters. The WeaponUpgrade slots in myUpgrades are initialised in Awake, and
 * FocusUpgrade dims all but one of them through an endless per-frame coroutine. AttatchPlayer or
 * AttatchMenu must run before Start, or Start deactivates the weapon.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System;


public class Weapon : Selectable
{
    /// <summary>
    /// Shared by every weapon instance; FocusUpgrade sets it to whichever weapon it last ran on.
    /// </summary>
    public static Weapon lastFocusedWeapon;
    /// <summary>
    /// Created on first read of actualSpawnPosition as a sibling of bulletSpawnPosition, then moved
    /// onto the muzzle attachment when one is shown.
    /// </summary>
    public Transform _actualSpawnPosition;

    [Header("Upgrades")]
    [SerializeField]
    private List<WeaponUpgrade> myUpgrades;

    [Header("Deets")]
    public bool isDefaultWeapon;
    public Texture myTexture;
    public WeaponType myWeaponType;

    [Header("Components")]
    public Animator myAnimator;
    public Laser myLaser;
    public Transform bulletSpawnPosition;
    public Camera myScopeCamera;
    public Transform zoomedCameraPoint;
    public Transform rotationalCentre;
    public Transform arms;
    public bool useDoubleReloadAnim;
    public Coroutine lastFadeCoroutine;

    [Header("Debug (Readonly)")]
    public IngameCamera myPlayer;
    public Transform lerpTargetTransform;
    public bool initialisedProperly;
    public float startTime;
    public bool disabledCamera;
    public List<SkinnedMeshRenderer> combinableArmMeshes;
    public List<SkinnedMeshRenderer> combinableWeaponMeshes;
    /// <summary>
    /// While true, the next read of actualSpawnPosition recomputes the spawn point and clears this
    /// flag. FocusUpgrade, ShowMaxedValues and Awake set it, so anything else that changes the
    /// shown muzzle must set it too.
    /// </summary>
    public bool _actualSpawnPositionDirty = true;
    public string myName = "DEFAULT_WEAPON_NAME";
    public string myPayload = "DEFAULT_WEAPON_PAYLOAD";
    public int goldCost = 500;
    public float trainingDifficulty = 1f;
    public string minumumVersion = string.Empty;

    /// <summary>
    /// Each stat pairs a base with a max, and the upgraded* methods return base + (max - base) *
    /// upgrade percent. For example, a chamber with base 4 and max 8 at percent 0.5 gives 6.
    /// </summary>
    [Header("BASE STATS - See WeaponStat.CS")]
    [Space]
    [SerializeField]
    private float baseChamberSize = 4f;
    [SerializeField]
    private float maxChamberSize = 8f;
    [Space]
    [SerializeField]
    private float baseSpeed = 0.8f;
    [SerializeField]
    private float maxSpeed = 1.5f;
    [Space]
    [SerializeField]
    private float baseZoom = 1.6f;
    [SerializeField]
    private float maxZoom = 2.4f;
    [Space]
    [SerializeField]
    private float baseStability = 0.5f;
    [SerializeField]
    private float maxStability = 2f;
    [Space]
    [SerializeField]
    private float baseRange = 300f;
    [SerializeField]
    private float maxRange = 450f;
    [Space]
    [SerializeField]
    private float baseDamage = 50f;
    [SerializeField]
    private float maxDamage = 85f;
    [Space]
    [SerializeField]
    private float baseNoiseReduction = 1f;
    [SerializeField]
    private float maxNoiseReduction = 6f;
    [Space]
    public bool isBoltOrBreachAction = true;
    public int baseBulletsBetweenBreaches = 1;
    /// <summary>
    /// COUNT stands for no single focus; Co_FocusUpgrade treats it as every slot at full opacity.
    /// Starting at COUNT means the first FocusUpgrade call with a real type starts the fade
    /// coroutine.
    /// </summary>
    public UpgradeType focusedUpgradeType = UpgradeType.COUNT;

    [Header("Options")]
    public Vector3 positionOffset = Vector3.zero;
    public bool laserAutoRaytrace = true;
    public float lerpSpeed = 18f;
    /// <summary>
    /// sel_Anim_Fire decrements both counters. ReloadComplete resets both, and OnBreechComplete
    /// resets only bulletsLeftTillBreach.
    /// </summary>
    public int bulletsLeftInClip = 1;
    public int bulletsLeftTillBreach = 2;
    public float debugDamageMulitplier = 1f;

    /// <summary>
    /// The getter checks four sources in order (the default flag, the save cache, the SimpleSerial
    /// bool, the shop data), and any true answer wins. The setter drops the cache entry and writes
    /// the bool, so setting false does not unown a default weapon or one the shop data reports as
    /// owned.
    /// </summary>
    public bool isOwned
    {
        get
        {
            if (isDefaultWeapon)
                return true;
            if (SaveDataManager.Instance.CacheHasPayload(myPayload))
                return true;
            if (SimpleSerial.GetBool(myPayload, false))
                return true;
            if (ShopData.Instance != null && ShopData.Instance.PayloadOwned(myPayload))
                return true;
            return false;
        }
        set
        {
            SaveDataManager.Instance.CachRemovePayload(myPayload);
            SimpleSerial.SetBool(myPayload, value, true);
        }
    }

    /// <summary>
    /// Reads the muzzle's previewTier rather than its actual tier, so it follows what is currently
    /// shown in the upgrade preview.
    /// </summary>
    public bool isSilenced
    {
        get
        {
            var muzzle = UpgradeForType(UpgradeType.muzzle);
            return muzzle != null && muzzle.previewTier > 0;
        }
    }

    # region GetActualSpawnPosition

    /// <summary>
    /// Requires bulletSpawnPosition. On first use it clones that transform's parent, scale,
    /// position and rotation into a new object. The world position is only refreshed while the
    /// dirty flag is set.
    /// </summary>
    public Transform actualSpawnPosition {
        get
        {
            if (_actualSpawnPosition == null) 
			{
                _actualSpawnPosition = new GameObject("actualSpawnPosition").transform;
                _actualSpawnPosition.transform.parent = bulletSpawnPosition.transform.parent;
                _actualSpawnPosition.transform.localScale = bulletSpawnPosition.transform.localScale;
                _actualSpawnPosition.transform.localPosition = bulletSpawnPosition.transform.localPosition; 
                _actualSpawnPosition.transform.localEulerAngles = bulletSpawnPosition.transform.localEulerAngles;
            }   

            if (_actualSpawnPositionDirty)
            {
                _actualSpawnPositionDirty = false;
                _actualSpawnPosition.transform.position = getActualSpawnPosition();
            }
            
            return _actualSpawnPosition;
        }
    }

	/// <summary>
	/// Uses the muzzle attachment's world position only when a muzzle is previewed, it changes
	/// geometry rather than just materials, and its preview sub-object has a mesh. Every other case
	/// falls back to bulletSpawnPosition.
	/// </summary>
	private Vector3 getActualSpawnPosition()
	{
		if (isSilenced)
		{
			var muzzle = UpgradeForType(UpgradeType.muzzle);
			var previewTier = muzzle.GetUpgradeTier(StatType.PREVIEW);
			if (!muzzle.onlyChangeMaterials)
			{
				var previewSub = muzzle.previewSub;
				if (previewSub != null && previewSub.cachedSharedMesh != null)
				{
					return previewSub.myObject.transform.position;
				}
			}
		}
		return bulletSpawnPosition.transform.position;
	}
	# endregion

	/// <summary>
	/// True only for a weapon whose name contains "ba50" (case-insensitive) and whose muzzle
	/// upgrade's actual tier is exactly 1.
	/// </summary>
	public bool hasMuzzleBrake 
	{
        get {
            var muzzle = UpgradeForType(UpgradeType.muzzle);
            if (muzzle != null &&
                this.myName.ToLowerInvariant().Contains("ba50") &&
                muzzle.actualTier == 1)
            {
                return true;
            }
            return false;
        }
    }

    /// <summary>
    /// Linear search that returns the first slot with that type, or null. FocusUpgrade,
    /// ShowMaxedValues and sel_Anim_Reload dereference the result directly, so the types they ask
    /// for must be present.
    /// </summary>
    public WeaponUpgrade UpgradeForType(UpgradeType inType)
    {
        foreach (var upgrade in myUpgrades)
        {
            if (upgrade.myType == inType)
                return upgrade;
        }
        return null;
    }

    /// <summary>
    /// Returns the raw bulletSpawnPosition, not the muzzle-adjusted actualSpawnPosition.
    /// </summary>
    public Transform muzzleSmokePosition {
        get { return bulletSpawnPosition; }
    }

    # region ValueForStats

    /// <summary>
    /// Dispatches through functionForStat to the matching upgraded* method.
    /// </summary>
    public float ValueForStat(WeaponStat inStat, StatType inType)
    {
        Func<StatType, float> func = functionForStat(inStat);
        return func(inType);
    }

    /// <summary>
    /// Speed maps to upgradedReloadStat rather than upgradedFiringSpeed, and any unlisted stat
    /// falls back to chamber size.
    /// </summary>
    private Func<StatType, float> functionForStat(WeaponStat inStat)
    {
        switch (inStat)
        {
            case WeaponStat.chamberSize:
                return upgradedChamberSize;
            case WeaponStat.maxZoom:
                return upgradedZoomMax;
            case WeaponStat.stability:
                return upgradedStability;
            case WeaponStat.range:
                return upgradedRange;
            case WeaponStat.damage:
                return upgradedDamage;
            case WeaponStat.speed:
                return upgradedReloadStat;
            case WeaponStat.noise:
                return upgradedNoiseReduction;
            default:
                return upgradedChamberSize;
        }
    }

    private float upgradedChamberSize(StatType inType)
    {
        return baseChamberSize + (maxChamberSize - baseChamberSize) * GetStatUpgradePercent(WeaponStat.chamberSize, inType);
    }

    /// <summary>
    /// Same value scaled by the augment chamber multiplier; sel_Refill and ReloadComplete truncate
    /// it to whole bullets.
    /// </summary>
    public float defactoChamberSize(StatType inType)
    {
        return upgradedChamberSize(inType) * AugManager.Instance.defactoChamberSize;
    }

    /// <summary>
    /// Multiplies by (1 + percent), so this starts at maxSpeed and exceeds it. With the defaults,
    /// percent 0 gives 0.8 + 0.7 * 1 = 1.5 and percent 1 gives 0.8 + 0.7 * 2 = 2.2.
    /// </summary>
    public float upgradedReloadStat(StatType inType)
    {
        return baseSpeed + (maxSpeed - baseSpeed) * (1f + GetStatUpgradePercent(WeaponStat.speed, inType));
    }

    /// <summary>
    /// Maps the reload stat to an animator speed just above 1. For example, 1.5 gives 1 + 1.5 / 40
    /// = 1.0375.
    /// </summary>
    public float upgradedReloadSpeed(StatType inType)
    {
        return 1f + upgradedReloadStat(inType) / 40f;
    }

    public float defactoReloadSpeed(StatType inType)
    {
        return upgradedReloadSpeed(inType) * AugManager.Instance.defactoReloadSpeed;
    }

    /// <summary>
    /// With the defaults this spans 0.8 at percent 0 to 1.5 at percent 1.
    /// </summary>
    public float upgradedFiringSpeed(StatType inType)
    {
        return baseSpeed + (maxSpeed - baseSpeed) * GetStatUpgradePercent(WeaponStat.speed, inType);
    }

    /// <summary>
    /// Returns the reciprocal, so a faster weapon gives a smaller value. A firing speed of 0.8 with
    /// multiplier 1 gives 1.25, and 1.5 gives about 0.67.
    /// </summary>
    public float defactoFiringSpeed(StatType inType)
    {
        return 1f / (upgradedFiringSpeed(inType) * AugManager.Instance.defactoFiringSpeedMultiplier);
    }

    public float upgradedZoomMax(StatType inType)
    {
        return baseZoom + (maxZoom - baseZoom) * GetStatUpgradePercent(WeaponStat.maxZoom, inType);
    }

    /// <summary>
    /// Combines the augment, hold-breath and tutorial multipliers.
    /// </summary>
    public float defactoZoomMax(StatType inType)
    {
        return upgradedZoomMax(inType) * AugManager.Instance.defactoZoomMaxMultiplier * holdBreathZoomMultiplier * tutorialZoomMultiplier;
    }

    /// <summary>
    /// The howToZoom..howToFire range is tested first, so it wins if the two ranges overlap.
    /// </summary>
    public float tutorialZoomMultiplier
    {
        get
        {
            if (TutorialManager.BetweenInclusive(TutState.howToZoom, TutState.howToFire))
                return 1.4f;
            if (TutorialManager.BetweenInclusive(TutState.activateSpotter, TutState.watchingSequence))
                return 0.5f;
            return 1f;
        }
    }

    public float upgradedStability(StatType inType)
    {
        return baseStability + (maxStability - baseStability) * GetStatUpgradePercent(WeaponStat.stability, inType);
    }

    /// <summary>
    /// zoomedInMultiplier is currentZoomPercent + 1, so stability grows as the scope zooms in.
    /// </summary>
    public float defactoStability(StatType inType)
    {
        return upgradedStability(inType) * AugManager.Instance.defactoStabilityMultiplier * holdBreathZoomMultiplier * zoomedInMultiplier;
    }

    /// <summary>
    /// Clamping to 1..10 keeps wobble between 0.1 and 1. For example, stability 0.5 clamps to 1 and
    /// gives a wobble of 1, while stability 4 gives 0.25.
    /// </summary>
    public float defactoWobble(StatType inType)
    {
        return 1f / Mathf.Clamp(defactoStability(inType), 1f, 10f);
    }

    public float upgradedRange(StatType inType)
    {
        return baseRange + (maxRange - baseRange) * GetStatUpgradePercent(WeaponStat.range, inType);
    }

    /// <summary>
    /// Reads CameraManager.Instance.cam_ingame directly, so unlike holdBreathZoomMultiplier it
    /// needs a camera manager to exist.
    /// </summary>
    public float defactoMaxRange(StatType inType)
    {
        return upgradedRange(inType) * AugManager.Instance.defactoRangeMultiplier * CameraManager.Instance.cam_ingame.breathRangeScale;
    }

    public float upgradedDamage(StatType inType)
    {
        return baseDamage + (maxDamage - baseDamage) * GetStatUpgradePercent(WeaponStat.damage, inType);
    }

    public float defactoDamage(StatType inType)
    {
        return upgradedDamage(inType) * AugManager.Instance.defactoDamageMultiplier * tutorialDamageMultiplier;
    }

    /// <summary>
    /// Quadruples damage from howToFire through doneFiring, inclusive.
    /// </summary>
    public float tutorialDamageMultiplier
    {
        get { return TutorialManager.BetweenInclusive(TutState.howToFire, TutState.doneFiring) ? 4f : 1f; }
    }

    public float upgradedNoiseReduction(StatType inType)
    {
        return baseNoiseReduction + (maxNoiseReduction - baseNoiseReduction) * GetStatUpgradePercent(WeaponStat.noise, inType);
    }

    public float defactoNoise(StatType inType)
    {
        return upgradedNoiseReduction(inType) * AugManager.Instance.defactoSilenceMultiplier;
    }

    /// <summary>
    /// Integer product of the base count and the augment count.
    /// </summary>
    public int defactoBulletsBetweenBreaches
    {
        get { return baseBulletsBetweenBreaches * AugManager.Instance.defactoBulletsBetweenBreaches; }
    }

    /// <summary>
    /// Returns 1 during the finishThem tutorial state or for MAXED, and otherwise returns upgraded
    /// tiers divided by max tiers. A zero max logs an error and returns 0. For example, one slot
    /// tied to the stat with maxUpgrades 3 at tier 0 gives (1 + 0) / 3 ≈ 0.33, and at tier 2 gives
    /// 3 / 3 = 1.
    /// </summary>
    public float GetStatUpgradePercent(WeaponStat inStat, StatType inType, bool doDebug = false)
    {
        if (TutorialManager.currentState == TutState.finishThem)
            return 1f;
        if (inType == StatType.MAXED)
            return 1f;

        float actual = GetUpgradedTiersForStat(inStat, inType, doDebug);
        float max = GetMaxTiersForStat(inStat);
        if (doDebug)
        {
            Debug.Log("actual = " + actual);
            Debug.Log("max = " + max);
        }
        if (max == 0f)
        {
            Debug.LogError("Max tiers for stat " + inStat + " on weapon " + gameObject + " == 0!");
            return 0f;
        }
        return actual / max;
    }

    /// <summary>
    /// Averages over all slots by summing MAXED and ACTUAL tiers. An owned weapon is clamped to at
    /// least 0.1, so it never shows as having no progress.
    /// </summary>
    public float GetUpgradeProgress()
    {
        float maxTiers = 0f;
        float actualTiers = 0f;
        foreach (var upgrade in myUpgrades)
        {
            maxTiers += upgrade.GetUpgradeTier(StatType.MAXED);
            actualTiers += upgrade.GetUpgradeTier(StatType.ACTUAL);
        }
        float progress = actualTiers / maxTiers;
        if (isOwned)
            progress = Mathf.Clamp(progress, 0.1f, 1f);
        return progress;
    }

    /// <summary>
    /// Same sums as GetUpgradeProgress but kept as integers, for example "3/12".
    /// </summary>
    public string GetUpgradeProgressString()
    {
        int maxTiers = 0;
        int actualTiers = 0;
        foreach (var upgrade in myUpgrades)
        {
            maxTiers += upgrade.GetUpgradeTier(StatType.MAXED);
            actualTiers += upgrade.GetUpgradeTier(StatType.ACTUAL);
        }
        return actualTiers + "/" + maxTiers;
    }

    /// <summary>
    /// Each slot whose primary or secondary stat matches adds 1 plus its tier, so a slot matching
    /// both counts twice. The tier is read through UpgradeForType, so with duplicate types the
    /// first slot's tier is used. The primary and secondary counts only feed the debug log.
    /// </summary>
    public float GetUpgradedTiersForStat(WeaponStat inStat, StatType inType, bool doDebug = false)
    {
        if (inType == StatType.MAXED)
            return GetMaxTiersForStat(inStat);

        float tiers = 0f;
        int numPrimary = 0;
        int numSecondary = 0;
        foreach (var upgrade in myUpgrades)
        {
            WeaponStat primary = UpgradeTypeExtensions.GetPrimaryStat(upgrade.myType);
            if (primary == inStat)
            {
                tiers++;
                tiers += UpgradeForType(upgrade.myType).GetUpgradeTier(inType, doDebug);
                numPrimary++;
            }
            WeaponStat secondary = UpgradeTypeExtensions.GetSecondaryStat(upgrade.myType);
            if (secondary == inStat)
            {
                tiers++;
                tiers += UpgradeForType(upgrade.myType).GetUpgradeTier(inType, doDebug);
                numSecondary++;
            }
        }
        if (doDebug)
            Debug.Log("Num primary " + numPrimary + " numSecondary " + numSecondary);
        return tiers;
    }

    /// <summary>
    /// The denominator for GetStatUpgradePercent: it adds maxUpgrades once for a primary match and
    /// again for a secondary match.
    /// </summary>
    public float GetMaxTiersForStat(WeaponStat inStat)
    {
        float tiers = 0f;
        foreach (var upgrade in myUpgrades)
        {
            WeaponStat primary = UpgradeTypeExtensions.GetPrimaryStat(upgrade.myType);
            if (primary == inStat)
                tiers += upgrade.maxUpgrades;
            WeaponStat secondary = UpgradeTypeExtensions.GetSecondaryStat(upgrade.myType);
            if (secondary == inStat)
                tiers += upgrade.maxUpgrades;
        }
        return tiers;
    }

    # endregion

    /// <summary>
    /// Falls back to 1 when no CameraManager exists, so stat queries still work outside the game
    /// camera setup.
    /// </summary>
    public float holdBreathZoomMultiplier
    {
        get
        {
            if (CameraManager.Instance != null)
                return CameraManager.Instance.cam_ingame.breathZoomScale;
            return 1f;
        }
    }

    /// <summary>
    /// Stops every coroutine on this component, including the endless focus loop and any pending
    /// one-frame scope camera toggle.
    /// </summary>
    public void OnDisable()
    {
        StopAllCoroutines();
    }

    /// <summary>
    /// Editor-only helper that forces every upgrade to full opacity.
    /// </summary>
    [ContextMenu("Editor Set Opacity")]
    public void EditorSetOpacity()
    {
        foreach (var upgrade in myUpgrades)
        {
            upgrade.SetOpacity(1f);
        }
    }

    /// <summary>
    /// Restarts the fade coroutine only when the focused type changes, so repeated calls for the
    /// same type leave it running. Every slot is then reset: owned weapons show actual tiers and
    /// unowned ones show their top preview tier. Finally, on an owned weapon, the focused slot
    /// shows inTier, or its actual tier when inTier is -1.
    /// </summary>
    public void FocusUpgrade(UpgradeType inUpgrade, int inTier = -1)
    {
        lastFocusedWeapon = this;
        _actualSpawnPositionDirty = true;
        if (inUpgrade != focusedUpgradeType)
        {
            if (lastFadeCoroutine != null)
                StopCoroutine(lastFadeCoroutine);
            lastFadeCoroutine = StartCoroutine(Co_FocusUpgrade(inUpgrade));
        }

        // Casts the index to UpgradeType, so it relies on the slots' types covering 0..Count-1.
        for (int i = 0; i < myUpgrades.Count; i++)
        {
            var upgrade = UpgradeForType((UpgradeType)i);
            if (isOwned)
                upgrade.ShowActualTier();
            else
                upgrade.ShowPreviewTier(upgrade.maxUpgrades - 1);
        }

        focusedUpgradeType = inUpgrade;
        // Unowned weapons skip this step, so inTier has no effect on them.
        if (isOwned && UpgradeForType(inUpgrade) != null)
        {
            var focused = UpgradeForType(inUpgrade);
            if (inTier == -1)
                focused.ShowActualTier();
            else
                focused.ShowPreviewTier(inTier);
        }
    }

    /// <summary>
    /// Never finishes on its own; FocusUpgrade's StopCoroutine or OnDisable ends it. Each frame it
    /// sets targets of 1 for the focused slot (or every slot when COUNT) and 0.25 for the rest,
    /// then calls Tick on each slot.
    /// </summary>
    public IEnumerator Co_FocusUpgrade(UpgradeType inUpgrade)
    {
        while (true)
        {
            for (int i = 0; i < myUpgrades.Count; i++)
            {
                if (myUpgrades[i].myType == inUpgrade || inUpgrade == UpgradeType.COUNT)
                {
                    myUpgrades[i].SetOpacityTarget(1f);
                }
                else
                {
                    myUpgrades[i].SetOpacityTarget(0.25f);
                }
                myUpgrades[i].Tick();
            }
            yield return new WaitForEndOfFrame();
        }
    }

    /// <summary>
    /// Uses unscaled time, so it still runs when timeScale is 0. Over 1.2 s the focused slots rise
    /// from 0.25 to 1 and the others fall from 1 to 0.25. At 0.6 s, frac 0.5 gives 0.625 for both.
    /// After that it holds 1 and 0.25 forever.
    /// </summary>
    public IEnumerator OLD_Co_FocusUpgrade(UpgradeType inUpgrade)
    {
        float fadeTime = 1.2f;
        float startTime = Time.unscaledTime;
        Func<float> timePassed = () => Time.unscaledTime - startTime;

        while (timePassed() < fadeTime)
        {
            var frac = Mathf.Clamp01(timePassed() / fadeTime);
            var dFrac = 0.25f + frac * 0.75f;
            var iFrac= 1f - frac * 0.75f;
            for (int i = 0; i < myUpgrades.Count; i++)
            {
                if (myUpgrades[i].myType == inUpgrade || inUpgrade == UpgradeType.COUNT)
                {
                    myUpgrades[i].SetOpacity(dFrac);
                }
                else
                {
                    myUpgrades[i].SetOpacity(iFrac);
                }
            }                        
            yield return new WaitForEndOfFrame();
        }

        while (true)
        {
            for (int i = 0; i < myUpgrades.Count; i++)
            {
                if (myUpgrades[i].myType == inUpgrade || inUpgrade == UpgradeType.COUNT)
                {
                    myUpgrades[i].SetOpacity(1f);
                }
                else
                {
                    myUpgrades[i].SetOpacity(0.25f);
                }
            }
            yield return new WaitForEndOfFrame();
        }
    }

    /// <summary>
    /// Walks every UpgradeType below COUNT, so each one must have a slot in myUpgrades.
    /// </summary>
    public void ShowMaxedValues()
    {
        _actualSpawnPositionDirty = true;
        for (int i = 0; i < (int)UpgradeType.COUNT; i++)
        {
            var slot = (UpgradeType)i;
            var upgrade = UpgradeForType(slot);
            upgrade.ShowPreviewTier(upgrade.maxUpgrades - 1);
        }
    }

    /// <summary>
    /// Adds 1 to the zoom percent; a zoom percent of 0.5 gives 1.5.
    /// </summary>
    public float zoomedInMultiplier
    {
        get
        {
            if (CameraManager.Instance != null)
                return CameraManager.Instance.cam_ingame.currentZoomPercent + 1f;
            return 1f;
        }
    }

    public float defactoFiringAnimationSpeed
    {
        get { return 1f; }
    }

    //=========
    // MONO
    //=========
    public override void Awake() 
    {
        // Each slot is bound to this weapon and shows its actual tier. Meshes are combined only
        // while some game state is in progress, so other copies keep separate renderers.
        base.Awake();
        foreach (var upgrade in myUpgrades)
        {
            upgrade.Initialize(this);
            _actualSpawnPositionDirty = true;
            upgrade.ShowActualTier();
        }
        if (GameState.anyInGame)
            CombineSelected();
    }

    /// <summary>
    /// Separate from Awake's Initialize call; it runs InitializeUpgrades on each slot whenever a
    /// caller invokes it.
    /// </summary>
    public void InitUpgradeData()
    {
        foreach (var upgrade in myUpgrades)
        {
            upgrade.InitializeUpgrades(this);
        }
    }

    /// <summary>
    /// A weapon that no AttatchPlayer or AttatchMenu call has set up by Start is switched off.
    /// Otherwise the unscaled start time is recorded.
    /// </summary>
    public override void Start()
    {
        if (!initialisedProperly)
        {
            gameObject.SetActive(false);
            Debug.Log("left a weapon in the scene");
        }
        else
        {
            startTime = Time.unscaledTime;
        }
    }

    public void OnEnable()
    {
        CameraForOneFrame();
    }

    /// <summary>
    /// Called after enable, reload, zoom, unzoom, breach and show, so the scope view renders again
    /// after each of these.
    /// </summary>
    public void CameraForOneFrame()
    {
        StartCoroutine(Co_CameraForOneFrame());
    }

    /// <summary>
    /// Sets the far clip plane to 200, turns the scope camera on, waits for the end of the frame
    /// and turns it off, so it is active for a single frame.
    /// </summary>
    public IEnumerator Co_CameraForOneFrame()
    {
        myScopeCamera.farClipPlane = 200f;
        myScopeCamera.gameObject.SetActive(true);
        yield return new WaitForEndOfFrame();
        myScopeCamera.gameObject.SetActive(false);
    }

    /// <summary>
    /// Needs an external per-frame caller. It only follows the target in INGAME mode.
    /// </summary>
    public void ManualUpdate()
    {
        if (CameraManager.Instance.currentMode == CamMode.INGAME)
            ProcessLerpToTarget();
    }

    /// <summary>
    /// Position snaps to the target plus positionOffset, while rotation eases by deltaTime *
    /// lerpSpeed * 0.5 (at 60 fps with speed 18, about 0.15 of the remaining angle per frame). In
    /// BULLET mode the rotation snaps instead.
    /// </summary>
    public void ProcessLerpToTarget()
    {
        Quaternion current = transform.rotation;
        Quaternion target = lerpTargetTransform.rotation;
        Quaternion next = Quaternion.Lerp(current, target, Time.deltaTime * lerpSpeed * 0.5f);
        if (CameraManager.Instance.currentMode == CamMode.BULLET)
            next = target;
        transform.position = lerpTargetTransform.position + positionOffset;
        transform.rotation = next;
    }

    /// <summary>
    /// Clip count comes from baseChamberSize truncated (4.0 becomes 4), not the upgraded size; the
    /// later refill uses the augmented size. Setting initialisedProperly keeps Start from
    /// deactivating the weapon.
    /// </summary>
    public virtual void AttatchPlayer(IngameCamera targetCamera)
    {
        myPlayer = targetCamera;
        lerpTargetTransform = targetCamera.weaponTargPoint;
        if (myLaser != null)
            myLaser.autoRayTrace = laserAutoRaytrace;
        bulletsLeftInClip = (int)baseChamberSize;
        initialisedProperly = true;
        arms.gameObject.SetActive(true);
    }

    /// <summary>
    /// Menu display: no player, the laser stops auto-tracing, the arms are hidden and the show
    /// animation plays at 4x.
    /// </summary>
    public virtual void AttatchMenu(Transform inTargetTransform)
    {
        myPlayer = null;
        ShowFast();
        lerpTargetTransform = inTargetTransform;
        if (myLaser != null)
            myLaser.autoRayTrace = false;
        bulletsLeftInClip = (int)baseChamberSize;
        arms.gameObject.SetActive(false);
        initialisedProperly = true;
    }

    // ============== ACTIONS ================

    public virtual void sel_DoubleDamage()
    {
        debugDamageMulitplier = 2f;
    }

    /// <summary>
    /// Truncates the augmented chamber size, so 6.7 gives 6 bullets.
    /// </summary>
    public virtual void sel_Refill()
    {
        bulletsLeftInClip = (int)defactoChamberSize(StatType.ACTUAL);
    }

    /// <summary>
    /// Re-enables the animator at normal speed and picks the rifle or sniper equip sound by weapon
    /// type.
    /// </summary>
    public virtual void sel_Anim_Show()
    {
        myAnimator.enabled = true;
        myAnimator.speed = 1f;
        myAnimator.CrossFadeInFixedTime("Show", 0.1f);
        SoundManager.Instance.PlaySound(myWeaponType == WeaponType.rifle ? SoundID.assrifle_equip : SoundID.sniper_equip, transform.position);
    }

    /// <summary>
    /// Same Show state at four times speed and without a sound.
    /// </summary>
    public void ShowFast()
    {
        myAnimator.enabled = true;
        myAnimator.speed = 4f;
        myAnimator.CrossFadeInFixedTime("Show", 0.1f);
    }

    public virtual void Anim_Hide()
    {
        myAnimator.speed = 1f;
        myAnimator.CrossFadeInFixedTime("Hide", 0.1f);
        SoundManager.Instance.PlaySound(myWeaponType == WeaponType.rifle ? SoundID.assrifle_unequip : SoundID.sniper_unequip, transform.position);
    }

    public virtual void sel_Anim_Idle()
    {
        myAnimator.speed = 1f;
        myAnimator.CrossFadeInFixedTime("Idle", 0.1f);
    }

    /// <summary>
    /// The animator speed follows defactoReloadSpeed. The double reload plays only when the flag is
    /// set and the magazine slot's actual tier is above 0, which also needs a magazine slot.
    /// </summary>
    public virtual void sel_Anim_Reload()
    {
        myAnimator.speed = defactoReloadSpeed(StatType.ACTUAL);
        string animName = "Reload";
        if (useDoubleReloadAnim && UpgradeForType(UpgradeType.magazine).actualTier > 0)
            animName = "Reload Double";
        myAnimator.CrossFadeInFixedTime(animName, 0.4f);
    }

    /// <summary>
    /// A rifle fired while zoomed plays FireHigh, and every other case plays FireSingle. When
    /// consumeBullets is set, both counters drop by one with no lower bound.
    /// </summary>
    public virtual void sel_Anim_Fire(bool consumeBullets, bool inZoomed = false)
    {
        myAnimator.speed = defactoFiringAnimationSpeed * 1f;
        if (myWeaponType == WeaponType.rifle && inZoomed)
            myAnimator.CrossFadeInFixedTime("FireHigh", 0.2f);
        else
            myAnimator.CrossFadeInFixedTime("FireSingle", 0.2f);

        if (consumeBullets)
        {
            bulletsLeftInClip--;
            bulletsLeftTillBreach--;
        }
    }

    public virtual void sel_Anim_Zoomin()
    {
        myAnimator.speed = 1f;
        myAnimator.CrossFadeInFixedTime("Zoom", 0.1f);
        SoundManager.Instance.PlaySound(myWeaponType == WeaponType.rifle ? SoundID.assrifle_zoom : SoundID.sniper_zoom, transform.position);
    }

    public virtual void sel_Anim_Zoomout()
    {
        myAnimator.speed = 1f;
        myAnimator.CrossFadeInFixedTime("UnZoom", 0.1f);
        SoundManager.Instance.PlaySound(SoundID.assrifle_unzoom, transform.position);
    }

    /// <summary>
    /// Plays at the reload animator speed, so reload upgrades also quicken the breach slide.
    /// </summary>
    public virtual void sel_Anim_Breech()
    {
        SoundManager.Instance.PlaySound(SoundID.sniper_reload, transform.position);
        myAnimator.speed = defactoReloadSpeed(StatType.ACTUAL);
        myAnimator.CrossFadeInFixedTime("Slide", 0.1f);
    }

    /// <summary>
    /// Requires myPlayer, since it is not null-checked here. It notifies the player first, then
    /// sets the clip to the truncated augmented chamber size and resets the breach counter before
    /// refreshing the scope view.
    /// </summary>
    public void ReloadComplete()
    {
        myPlayer.OnReloadComplete();
        sel_Refill();
        bulletsLeftInClip = (int)defactoChamberSize(StatType.ACTUAL);
        bulletsLeftTillBreach = defactoBulletsBetweenBreaches;
        CameraForOneFrame();
    }
            
    public void OnFireComplete() 
	{
        myPlayer.OnFireComplete();
    }

   
    /// <summary>
    /// Null-checks myPlayer, so it also works for menu weapons.
    /// </summary>
    public void OnZoomComplete()
    {
        CameraForOneFrame();
        if (myPlayer != null)
        { 
            myPlayer.OnZoomComplete();
        }
    }

    public void OnUnZoomComplete() 
	{
        myPlayer.OnUnZoomComplete();
        CameraForOneFrame();
    }

    /// <summary>
    /// Resets only the breach counter; the clip count is left alone.
    /// </summary>
    public void OnBreechComplete() {
        myPlayer.OnBreechComplete();
        bulletsLeftTillBreach = defactoBulletsBetweenBreaches;
        CameraForOneFrame();
    }

	public void OnHideComplete() 
	{
        myPlayer.OnHideComplete();
    }

    /// <summary>
    /// Null-checks myPlayer, so the show from AttatchMenu completes without a player.
    /// </summary>
    public void OnShowComplete()
	{
        CameraForOneFrame();
        if (myPlayer != null)
            myPlayer.OnShowComplete();
    }

	/// <summary>
	/// Empty overrides that do not call base, so a weapon does nothing on despawn or respawn.
	/// </summary>
	public override void sel_DESPAWN()
    {
    }

    public override void sel_RESPAWN()
    {
    }
    
    public override void sel_PAUSE()
    {
        base.sel_PAUSE();
    }

    # region Combining Meshes

    /// <summary>
    /// Merges the listed arm renderers into one COMBINED_ARMS object under this transform, hides
    /// the sources and points arms at the result. That way AttatchPlayer and AttatchMenu toggle the
    /// combined mesh. Gun meshes are merged the same way, but no reference to them is kept, and an
    /// empty list skips its step.
    /// </summary>
    public void CombineSelected()
    {
        if (combinableArmMeshes.Count > 0)
        {
            var combo = SkinnedMeshCombiner.CombineSkinnedMeshes(base.transform, combinableArmMeshes);
            combo.gameObject.name = "COMBINED_ARMS";
            foreach(var e in combinableArmMeshes)
            {
                e.gameObject.SetActive(false);
            }

            arms = combo.transform;
        }

        if (combinableWeaponMeshes.Count > 0)
        {
            var combo = SkinnedMeshCombiner.CombineSkinnedMeshes(base.transform, combinableWeaponMeshes);
            combo.gameObject.name = "COMBINED_GUN";
            foreach (var e in combinableWeaponMeshes)
            {
                e.gameObject.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Collects only renderers that are active both locally and in the hierarchy, merges them and
    /// hides the sources. It then reparents the result to this weapon's parent, so it becomes a
    /// sibling and no longer follows this transform.
    /// </summary>
    public void CombineALL()
    {
        var meshes = GetComponentsInChildren<SkinnedMeshRenderer>();
        var list = new List<SkinnedMeshRenderer>();
        for(int i = 0; i < meshes.Length; i++)
        {
            if (meshes[i].gameObject.activeSelf && meshes[i].gameObject.activeInHierarchy)
            {
                list.Add(meshes[i]);
            }
        }

        var combo = SkinnedMeshCombiner.CombineSkinnedMeshes(this.transform, list);
        var combo_obj = combo.gameObject;
        foreach (var e in list)
        {
            e.gameObject.SetActive(false);
        }

        combo_obj.transform.parent = transform.parent;
    }

    #endregion

}
