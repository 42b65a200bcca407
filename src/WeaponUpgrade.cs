/*
 * Models one upgradeable weapon part as a list of tiers (subs), tracking the owned tier
 * (actualTier) apart from the previewed tier (previewTier). Initialize must run first: it spawns
 * extra tier objects from solo prefabs, records the bone's rest position, and reads the owned tier
 * from SimpleSerial save keys and shop purchases through GetUpgradeTier. Prices, buyability and
 * slider values derive from the two tiers, while ShowTier, Slide and SetOpacity drive what the
 * upgrade screen shows. The stat attribute read by UpgradeTypeExtensions and the stat-to-upgrade
 * lookups also live here.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

	[Serializable]
	public class WeaponUpgrade
  {
    public override string ToString() { return base.ToString() + " ( " + myType +"/" + upgradeName +"weap=" + myWeapon + " ) "; }

    [SerializeField]
    private int _previewTier = 0;
    [SerializeField]
    private int _actualTier = 0;

    /// <summary>
    /// Both properties index subs directly, so a tier outside 0 to subs.Count - 1 throws.
    /// </summary>
    public Sub previewSub { get { return subs[_previewTier]; } }
    public Sub actualSub { get { return subs[_actualTier]; } }
    public int previewTier { get { return _previewTier; } set { _previewTier = value; } }
    public int actualTier { get { return _actualTier; } set { _actualTier = value; } }

    [Space]
    [Header(" NAME ")]
    public string upgradeName = "unset";
    /// <summary>
    /// COUNT serves as the unset value; ShowTier leaves every tier object visible while myType is
    /// still COUNT.
    /// </summary>
    public UpgradeType myType = UpgradeType.COUNT;
    [Header("Debug (ReadOnly)")]
    public bool previewTierDirty;
    public bool actualTierDirty;

    // ACCESSIBLE FEATURES
    public bool canBuy
    {
      get {
        // Order matters: owned tiers are never buyable, and gold-only and IAB tiers are buyable
        // whatever tier is owned. Any other tier is buyable only when it sits directly above the
        // owned one; for example, owned tier 1 allows preview 2 but not 3.
        if (isThisTierOwned)
        {
          return false;
        }

        if (goldOnly)
        {
          return true;
        }

        if (IABOnly)
        {
          return true;
        }

        if (GetUpgradeTier(StatType.ACTUAL) == _previewTier-1)
        {
          return true;          
        }
        return false;
      }
    }
    public bool isThisTierOwned{
      get{
        return _previewTier <= GetUpgradeTier(StatType.ACTUAL);
      }
    }
    public bool goldOnly {
      get {
        return !isThisTierOwned && previewSub.goldOnly;
      }
    }

    public bool IABOnly
    {
      get
      {
        // A tier counts as an IAB tier when its sub names a shop item other than NOTHING.
        return !isThisTierOwned && (previewSub.shopItem != DefaultItems.NOTHING);
      }
    }
    [Header(" PRICE ")]
    public int silverPrice1 = 100;
    public float silverFormula1 = 1.5f;
    public int goldPrice1 = 1;
    public float goldFormula1 = 1.5f;

    public int GetSilverPrice(bool preview)
    {
      if (isThisTierOwned)
      {
        return 0;
      }

      if (goldOnly || IABOnly)
      {
        return 66666666;
      }
      // The price grows geometrically with the previewed tier and is truncated: 100 * 1.5^2 = 225
      // for tier 2.
      return (int)((float)silverPrice1 * Mathf.Pow(silverFormula1, _previewTier));
    }

    public int GetGoldPrice(bool preview)
    {
      if (isThisTierOwned)
      {
        return 0;
      }

      if (IABOnly)
      {
        return 66666666;
      }

      // With the defaults, tier 2 costs 1 * 1.5^2 = 2.25, truncated to 2.
      return (int)((float)goldPrice1 * Mathf.Pow(goldFormula1, _previewTier));
    }

    public int maxUpgrades {
      get{ return subs.Count; }
    }

    [Header(" EDITOR ZOOM ")]
    public Vector3 slideVector = Vector3.up * 0.1f;
    public float slideActual = 0f;
    private Vector3 originalBonePosition = Vector3.zero;
    public float slideTarg = 1f;

    public void Slide(bool doSlide)
    {
      // slideVector is given in the weapon's local axes and is converted here to a world-space
      // offset.
      Vector3 totalVector = Vector3.zero;
      totalVector += myWeapon.transform.forward * slideVector.z;
      totalVector += myWeapon.transform.right * slideVector.x;
      totalVector += myWeapon.transform.up * slideVector.y;

      if (doSlide)
      {
        slideTarg = 1f;
      }else{
        slideTarg = 0f;
      }

      // Frame-rate-scaled easing toward 0 or 1; at 60 fps each frame closes about 4/60, roughly 7
      // percent, of the remaining gap.
      slideActual += (slideTarg - slideActual)*Time.deltaTime*4;

      // Resetting to the rest position captured in Initialize before adding the offset keeps
      // repeated calls from accumulating.
      boneOrParentTransform.transform.localPosition = originalBonePosition;
      boneOrParentTransform.transform.position += totalVector* slideActual;
    }

    public void SpawnPrefabs()
    {
      // Each solo prefab becomes a new tier appended after the subs already in the list, parented
      // to the bone with a zeroed local transform.
      for (int i = 0; i < solos.Count; i++)
      {
        SoloUpgrade newSolo = GameObject.Instantiate(solos[i]);
        newSolo.transform.parent = boneOrParentTransform.transform;
        newSolo.transform.localPosition = Vector3.zero;
        newSolo.transform.localEulerAngles = Vector3.zero;
        newSolo.transform.localScale = Vector3.one;
        Sub newSub = new Sub();
        newSub.myObject = newSolo.myRenderer;
        if (!string.IsNullOrEmpty(newSolo.myName))
        {
          newSub.name = newSolo.myName;
        }
        subs.Add(newSub);
      }
    }

    private bool hasInitialised;
    private bool hasInitialisedUpgrades;
    private Weapon myWeapon;
    public void Initialize(Weapon inParentWeapon)
    {
      SpawnPrefabs();
      // These flags make the first GetUpgradeTier call below skip the SimpleSerial keys and check
      // shop purchases instead.
      this.hasCheckedSimpleSerial = true;
      this.checkShopData = true;
      myWeapon = inParentWeapon;
      originalBonePosition = boneOrParentTransform.transform.localPosition;
      // InitClone runs on authored and spawned subs alike, before hasInitialised is set.
      for (int i = 0; i < subs.Count; i++)
      {
        subs[i].InitClone();
      }
      hasInitialised = true;
      InitializeUpgrades(inParentWeapon);
    }

    public void InitializeUpgrades(Weapon inParentWeapon)
    {
      myWeapon = inParentWeapon;
      // Runs once per instance; the preview starts at the owned tier.
      if (!hasInitialisedUpgrades)
      {
        hasInitialisedUpgrades = true;
        actualTier = GetUpgradeTier(StatType.ACTUAL);
        previewTier = actualTier;
      }
    }

    public void Tick()
    {
      // Eases opacity toward the target at a rate of 6 per second and reapplies it on every tick.
      opacityActual += (opacityTarget - opacityActual)*Time.deltaTime * 6f;
      SetOpacity(opacityActual);
    }
    
public float opacityTarget = 1f;
public float opacityActual = 1f;

public Shader dbg_LastFoundShader;

public void SetOpacityTarget(float inVal)
{
  opacityTarget = inVal;
}

    public void SetOpacity(float inVal)
    {
      float epsilon = 0.99f;
      Shader altShader =null;
      // Opacity of 0.99 or more uses the solid shader, and anything lower uses the transparent
      // highlight shader. If Shader.Find finds nothing, shaders stay as they are and only _Opacity
      // changes.
      if (inVal >= epsilon)
      {
        altShader = Shader.Find("Custom/WeaponShader_Solid");
        dbg_LastFoundShader = (altShader);
      }
      if (inVal < epsilon)
      {
        altShader = Shader.Find("Custom/WeaponShader_Highlight (Transparent)");
        dbg_LastFoundShader = (altShader);
      }

      if (onlyChangeMaterials)
      {
        
        
        for (int i = 0; i < subs.Count; i++)
        {
          var targSub = subs[i];
          targSub.myMaterial.SetFloat("_Opacity", inVal);
          if (altShader != null)
          {
            targSub.myMaterial.shader = altShader;
          }
          // In material mode, the single renderer materialOnlyTarget shows the material of the
          // previewed tier.
          if (i == _previewTier)
          {
            materialOnlyTarget.sharedMaterial = targSub.myMaterial;
          }
        }

      }

      if (!onlyChangeMaterials)
      for (int i = 0; i < subs.Count; i++)
      {
          if (subs[i].myObject != null)
          {
            if (altShader != null)
            {
              // Edits the first shared material, which Unity shares with every renderer that uses
              // the same material asset.
              subs[i].myObject.sharedMaterials[0].shader = altShader;
            }
              subs[i].myObject.sharedMaterials[0].SetFloat("_Opacity", inVal);
          }
      }
    }

    public bool onlyChangeMaterials;

    public Renderer materialOnlyTarget;
    public Transform boneOrParentTransform;
    public Transform lineTarget;
    public Transform rotationalExtent;
    [Space]
    [Header(" SUBS ")]
    public List<SoloUpgrade> solos;
    public List<Sub> subs;

    public bool hasCheckedSimpleSerial;

    private void ShowTier(int inTier)
    {
      if (!onlyChangeMaterials)
      {
        // hide all
        for (int i = 0; i < subs.Count; i++)
        {
          if (subs[i].myObject != null)
          {
            // Hides every tier object unless myType is still COUNT.
            subs[i].myObject.gameObject.SetActive(1 == 0 || myType == UpgradeType.COUNT);
          }
        }
        // unhide target
        int toActiveIndex = inTier  < subs.Count ? inTier : subs.Count - 1;
        // The index computed above clamps the tier to the last sub: tier 5 with 3 subs shows index
        // 2. With no subs the index is -1 and nothing is shown.
        if (toActiveIndex >= 0 && toActiveIndex<subs.Count)
        if (subs[toActiveIndex].myObject != null)
        subs[toActiveIndex].myObject.gameObject.SetActive(true);
      }
    }

    public float GetUpgradepercent(StatType inType)
    {
      if (inType == StatType.MAXED)
      {
        return 1f;
      }
      float myLevel = inType == StatType.PREVIEW ? (float)_previewTier : GetUpgradeTier(StatType.ACTUAL);
      float dividedByThis = (float)maxUpgrades;
      // Maps tier 0 to 0 and the last tier to 1: with 4 subs, tier 2 gives 2/3. With one sub or
      // none, the result is 1.
      return dividedByThis > 1f ? myLevel / (dividedByThis-1f) : 1f;
    }

    public float GetSliderPercent(StatType inType)
    {
      // Keeps sliders at least a quarter full: 2/3 maps to 0.25 + 0.5 = 0.75.
      return 0.25f + GetUpgradepercent(inType) * 0.75f;
    }

    public string GetSaveString(int inTier)
    {
      if (myWeapon == null)
      {
        Debug.LogError("Null weapon assignment!");
        return "NULL_" + upgradeName + "/" + actualTier + "/" + previewTier;
      }
      // Keys take the form payload_type_tier, for example p_3_2. They are built once, for tiers 0
      // to maxUpgrades, using the weapon and the subs count at the time of that first call.
      if (cachedSaveStrings.Count == 0)
      {
        for (int i = 0; i<= maxUpgrades; i++)
        {
          cachedSaveStrings.Add(myWeapon.myPayload + "_" + (int)myType + "_" + i);
        }
      }
      if (inTier >= cachedSaveStrings.Count)
      {
        Debug.LogError("WeaponUpgrade list index out of bounds");
        // An out-of-range tier logs an error and falls back to the tier-0 key.
        return cachedSaveStrings[0];
      }
      return cachedSaveStrings[inTier];
    }

    public int GetFirstAvailableTier()
    {
      // Returns the tier directly above the owned one if it exists: with 4 subs, owned 1 gives 2
      // and owned 3 gives -1.
      int tierStart = GetUpgradeTier(StatType.ACTUAL)+1;
      for (int i = tierStart; i < maxUpgrades; i++)
      {
        return i;
      }
      return -1;
    }

    public int GetUpgradeTier(StatType inType, bool doDebug = false)
    {
      if (inType == StatType.MAXED)
      {
        if (doDebug)
          UnityEngine.Debug.Log("WU: " + this + " Tier " + inType + " = " + (maxUpgrades-1));
        return maxUpgrades-1;
      }else if (inType == StatType.PREVIEW)
      {
        if (doDebug)
          UnityEngine.Debug.Log("WU: " + this + " Tier " + inType + " = " + previewTier);
        return previewTier;
      }
      else if (!hasInitialisedUpgrades)
      {
        Debug.LogError("Tried to get numUpgrades count from Upgrade " + upgradeName + " before it has initialised!");
      }

      // For ACTUAL, scans from the highest tier down and returns the first tier found owned, so
      // higher tiers win.
      for (int i = maxUpgrades - 1; i >= 0; i--)
      {
        // SimpleSerial keys are read only while playing, and only when the upgrade is not yet
        // initialised or hasCheckedSimpleSerial is false.
        if (Application.isPlaying && (!hasCheckedSimpleSerial || !hasInitialised))
        {
          string saveString = GetSaveString(i);
          bool thisSerial = SimpleSerial.GetBool(saveString, false);
          if (thisSerial)
          {
            // When initialised, a found tier is written back through SetTierOwned, which also
            // updates actualTier.
            if (hasInitialised)
            {
              // store it in the share all file
              SetTierOwned(i);
            }
            if (doDebug)
              UnityEngine.Debug.Log("Returning highest SimpleSerial " + i);
                  hasCheckedSimpleSerial = true;
                  checkShopData = false;
            return i;
          }
        }


        // Shop ownership is checked first in SaveDataManager's payload cache, then in ShopData if
        // an instance exists.
        if (checkShopData && subs[i].shopItem != DefaultItems.NOTHING)
        {
          string itemKey = DefaultItemsExtensions.GetShopItemAttribute(subs[i].shopItem).payload;
          if (SaveDataManager.Instance.CacheHasPayload(itemKey))
          {

            if (hasInitialised)
            {
              // store it in the share all file
              SetTierOwned(i);
            }
            hasCheckedSimpleSerial = false;
            checkShopData = false;
            return i;
          }
          else if (ShopData.Instance != null && ShopData.Instance.PayloadOwned(itemKey))
          {
            if (hasInitialised)
            {
              // store it in the share all file
              SetTierOwned(i);
            }
            hasCheckedSimpleSerial = false;
            checkShopData = false;
            return i;
          }
        }


      }
          // No tier found: returns the stored actualTier and leaves both flags false, so later
          // calls read the SimpleSerial keys again but no longer check shop data.
          hasCheckedSimpleSerial = true;
       if (doDebug)
         UnityEngine.Debug.Log("WU: " + this + " Tier " + inType + " = " + actualTier);
          hasCheckedSimpleSerial = false;
          checkShopData = false;
      return actualTier;
    }

    public List<string> cachedSaveStrings = new List<string>();
    public bool checkShopData = true;

    public void ShowPreviewTier(int inValue)
    {
      previewTier = inValue;
      ShowTier(inValue);
    }

    public void ShowActualTier()
    {
      // Called for its side effect: finding an owned tier may update actualTier through
      // SetTierOwned before the next line reads it.
      var dbgReturn = GetUpgradeTier(StatType.ACTUAL);
      previewTier = actualTier;
      ShowTier(actualTier);
    }

    public void SetTierOwned(int inValue)
    {
      if (!hasInitialised)
      {
        // Only logs when not initialised; the tier and its save key are written regardless.
        Debug.LogError("Tried to set numUpgrades count from Upgrade " + upgradeName + " before it has initialised!");
      }
      actualTier = inValue;
      SimpleSerial.SetBool(GetSaveString(inValue), true, true);
    }

    public void ClearTiers()
    {
      // Clears the save keys of tiers 0 to maxUpgrades - 1 but leaves actualTier unchanged.
      for (int i = 0; i < maxUpgrades; i++)
      {
        SimpleSerial.SetBool(GetSaveString(i), false, true);
      }
    }

    public string GetShownUpgradeName()
    {
      // Out-of-range or unnamed preview tiers fall back to upgradeName.
      if (_previewTier >= 0 && _previewTier < subs.Count)
      {
        if (string.IsNullOrEmpty(subs[_previewTier].name))
        {
          return upgradeName;
        }else
          return subs[_previewTier].name;
      }
      return upgradeName;
    }
  }

/// <summary>
/// Extendable attribute that allows us to store stat data for the weapons
/// </summary>
public class UpgradeStatsAttribute : Attribute
{
  public WeaponStat primaryStat = WeaponStat.NOTHING;
  public WeaponStat secondaryStat = WeaponStat.NOTHING;

  public UpgradeStatsAttribute(WeaponStat inPrimaryStat, WeaponStat inSecondaryStat)
  {
    primaryStat = inPrimaryStat;
    secondaryStat = inSecondaryStat;
  }
}

public static class WeaponStatExtensions
{
  public static string GetDescription(this WeaponStat inType)
  {
    object[] attributes = inType.GetType().GetField(inType.ToString()).GetCustomAttributes(typeof(MutableDescriptionAttribute), false);
    foreach (var attb in attributes)
    {

      MutableDescriptionAttribute DAttrib = attb as MutableDescriptionAttribute;
      if (DAttrib != null)
      {

        return DAttrib.DescriptionValue;
      }
    }

    return "Stat Type Error";
  }

  public static UpgradeType GetFirstUpgradeThatAffectsMe(this WeaponStat inType)
  {
    for (int i = 0; i < (int)UpgradeType.COUNT; i++)
    {
      var upgradeType = (UpgradeType)i;
      // Scans in enum order and returns COUNT when nothing matches. A type without stats matches
      // NOTHING.
      if (upgradeType.AffectsStat(inType))
      {
        return upgradeType;
      }
    }
    return UpgradeType.COUNT;
  }

  public static UpgradeType GetSecondUpgradeThatAffectsMe(this WeaponStat inType)
  {
    bool hitFirst = false;
    for (int i = 0; i < (int)UpgradeType.COUNT; i++)
    {

      var upgradeType = (UpgradeType)i;
      // Returns the second matching upgrade type in enum order, or COUNT if fewer than two match.
      if (upgradeType.AffectsStat(inType) && hitFirst)
      {
        return upgradeType;
      }
      if (upgradeType.AffectsStat(inType) && !hitFirst)
      {
        hitFirst = true;
      }
    }
    return UpgradeType.COUNT;
  }
}
