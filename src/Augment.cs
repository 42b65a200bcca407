/*
 * Declares attribute classes that each hold one constructor value (a sprite name, an augment type,
 * a quantity, flags, texts or delegates) for tagging members. AugManager is a shared MonoBehaviour
 * holding the default Augment assets in defaultAugs and the active ones in activeDefaultAugs.
 * Activating a type adds its default asset and triggers side effects: camera cache invalidation, a
 * time bonus, spotter and outline broadcasts, and analytics. The defacto properties combine active
 * augments into stat values by taking the largest, with 1 as the floor. The cooldown properties
 * compare unscaled time since the last activation with cooldownTime1. Augment is the
 * ScriptableObject describing one item's effects, stacking, value and loot weights.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Each attribute stores its constructor argument in a settable property. No AttributeUsage is
/// declared, so C#'s defaults apply: any target, one use per member, inherited.
/// </summary>
public class SpriteNameAttribute : System.Attribute {
   public SpriteNameAttribute(string inName) {
      SpriteNameText = inName;
   }
   public string SpriteNameText { get; set; }

}

public class AugTypeAttribute : System.Attribute {
   public AugTypeAttribute(AugType inType) {
      AugValue = inType;
   }
   public AugType AugValue { get; set; }

}

public class QuantityReqAttribute : System.Attribute {
   public QuantityReqAttribute(int inVal) {
      QuantityValue = inVal;
   }
   public int QuantityValue { get; set; }

}

public class CanBeDailyAttribute : System.Attribute {
   public CanBeDailyAttribute(bool inVal) {
      CanBeDailyValue = inVal;
   }
   public bool CanBeDailyValue { get; set; }

}
public class ChallengeTypeAttribute : System.Attribute {
   public ChallengeTypeAttribute(ChallengeType inType) {
      ChallengeTypeValue = inType;
   }
   public ChallengeType ChallengeTypeValue { get; set; }

}

public class ClearSessionAttribute : System.Attribute {
   public ClearSessionAttribute(bool inClearOnSession) {
      ClearSessionValue = inClearOnSession;
   }
   public bool ClearSessionValue { get; set; }

}

public class PostFixAttribute : System.Attribute {
   public PostFixAttribute(string inPostfix) {
      PostfixValue = inPostfix;
   }
   public string PostfixValue { get; set; }

}

public class ShowCameraAttribute : System.Attribute {
   public ShowCameraAttribute(bool doShowCamera) {
      ShowCameraValue = doShowCamera;
   }
   public bool ShowCameraValue { get; set; }

}

public class MutableDescriptionAttribute : System.Attribute {
   public MutableDescriptionAttribute(string inVal) {
      DescriptionValue = inVal;
   }
   public string DescriptionValue { get; set; }

}

public class MutableNameAttribute : System.Attribute {
   public MutableNameAttribute(string inVal) {
      NameValue = inVal;
   }
   public string NameValue { get; set; }

}

public class StatCompleteAttribute : System.Attribute {
   public StatCompleteAttribute(string inVal) {
      DescriptionValue = inVal;
   }
   public string DescriptionValue { get; set; }

}
public class WeaponListAttribute : System.Attribute {
   public WeaponListAttribute(List<Weapon> inVal) {
      TestValue = inVal;
   }
   public List<Weapon> TestValue { get; set; }
}

public class FunctionCallAttribute : System.Attribute {
    public FunctionCallAttribute(FunctionCall inCall) {
        myCall = inCall;
    }
    public FunctionCall myCall { get; set; }

}

public class ActionCallAttribute : System.Attribute {
   public ActionCallAttribute(Action inAction) {
      myAction = inAction;
   }
   public Action myAction { get; set; }

}

public class FuncCallAttribute : System.Attribute {
   public FuncCallAttribute(Func<bool> inFunc) {
      myFunc = inFunc;
   }
   public Func<bool> myFunc { get; set; }

}

/// <summary>
/// Awake keeps the first instance and deactivates the GameObject of any later one.
/// </summary>
public class AugManager : MonoBehaviour {
   public static AugManager Instance;
   [Header("Public Members")]
   public GameObject iconSourcePrefab;

   [Header("Debug (Readonly)")]
   public bool spotterActive = false;
   /// <summary>
   /// A value of 0 means nothing has been activated yet, and countingDown stays false until
   /// ActivateAugment sets this.
   /// </summary>
   public float augmentActivatedTimeStamp = 0;
   public Augment _defaultEmptyAugment;

   /// <summary>
   /// Created on first access with the Augment field defaults and a name built from ToString. It is
   /// what DefaultAugForType returns for AugType.none.
   /// </summary>
   Augment defaultEmptyAugment {
      get {
         if(_defaultEmptyAugment == null) {
            _defaultEmptyAugment = ScriptableObject.CreateInstance<Augment>();
            _defaultEmptyAugment.UpdateName();
         }
         return _defaultEmptyAugment;
      }
   }

   public void Awake() {
      if(Instance == null)
         Instance = this;
      else {
         gameObject.SetActive(false);
         return;
      }
   }

   /// <summary>
   /// In edit mode, OnValidate and Reset point Instance at this object when its scene name is
   /// non-null.
   /// </summary>
   public void OnValidate() {
      if(!Application.isPlaying) {
         if(gameObject.scene.name != null)
            Instance = this;
      }
   }

   public void Reset() {
      if(!Application.isPlaying) {
         if(gameObject.scene.name != null)
            Instance = this;
      }
   }

   [ContextMenu("SelectInstance")]
   public void SelectInstance() {
   }

   public List<Augment> defaultAugs = new List<Augment>();

   public List<Augment> activeDefaultAugs = new List<Augment>();

   /// <summary>
   /// Length of the countdown in seconds. For example, activating at unscaled time 100 gives
   /// countdownTimer 5 at time 103, and countingDown turns false from time 108.
   /// </summary>
   public float cooldownTime1 = 8;

   /// <summary>
   /// Assigns a new list instead of clearing the old one; augmentActivatedTimeStamp is left as it
   /// is.
   /// </summary>
   public void Cleanup() {
      activeDefaultAugs = new List<Augment>();
      spotterActive = false;
   }

   /// <summary>
   /// The source prefab is deactivated before cloning, so the clone starts inactive. The prefab is
   /// left inactive too.
   /// </summary>
   public ItemIcon GetDefaultIcon() {
    iconSourcePrefab.gameObject.SetActive(false);
      GameObject newObj = Instantiate(iconSourcePrefab);
      return newObj.GetComponent<ItemIcon>();
   }

   /// <summary>
   /// Replaces every entry of the same myType up to the first null slot. The first null slot is
   /// then filled and ends the loop, and the augment is appended only when nothing was replaced or
   /// filled.
   /// </summary>
   public void AddOrUpdate(Augment inAugment) {
      bool foundOne = false;
      for(int i = 0; i < defaultAugs.Count; i++) {
         Augment existing = defaultAugs[i];
         if(defaultAugs[i] == null) {
            defaultAugs[i] = inAugment;
            foundOne = true;
            break;
         }
         if(existing.myType == inAugment.myType) {
            defaultAugs[i] = inAugment;
            foundOne = true;
         }
      }
      if(!foundOne)
         defaultAugs.Add(inAugment);
   }

   public bool anyAugsActive {
      get {
         return activeDefaultAugs != null && activeDefaultAugs.Count >= 1;
      }
   }

   /// <summary>
   /// Does nothing if an augment of this type is already active. It adds the shared default asset,
   /// not a clone, which lets DeactivateAugment remove it by reference.
   /// </summary>
   public void ActivateAugment(AugType inType) {
      if(!IsAugmentActive(inType)) {
         if(CameraManager.Instance != null)
            CameraManager.Instance.cam_ingame.InvalidateCache();
         activeDefaultAugs.Add(DefaultAugForType(inType));
         Debug.Log("Activating item " + DefaultAugForType(inType));


         // Restarts the cooldown that countdownTimer and countingDown measure.
         augmentActivatedTimeStamp = Time.unscaledTime;

         if (DefaultAugForType(inType).broadcastSpotter)
         {
            spotterActive = true;
            SelectableManager.Instance.BroadcastSoundOrAlert(BroadcastAction.SpotterActive, -1);
         }

         // Time is added only when extraTimeSeconds exceeds 1, so a value of 1 adds nothing.
         if (DefaultAugForType(inType).extraTimeSeconds > 1)
         {
               LevelBlob.Instance.addTime(DefaultAugForType(inType).extraTimeSeconds);
               TimerUI.Instance.PulseTimer();
         }

         if (DefaultAugForType(inType).broadcastXray)
         {
               SelectableManager.Instance.BroadcastSoundOrAlert(BroadcastAction.OutlineActive, -1);
         }

         GoogleAnalytics.Instance.LogEvent("Augment", "Activated", inType.ToString(), 0);
      }
   }

   /// <summary>
   /// Logs an error and returns when the type is not active; otherwise it removes the current
   /// default asset for the type from the active list.
   /// </summary>
   public void DeactivateAugment(AugType inType) {
      if(!IsAugmentActive(inType)) {
         Debug.LogError("Tried to deactivate augment of type " + inType + " but it is not active. Such nonsense");
         return;
      }

      Augment myAug       = DefaultAugForType(inType);
      activeDefaultAugs.Remove(myAug);

      if(CameraManager.Instance != null)
         CameraManager.Instance.cam_ingame.InvalidateCache();
   }

   public float cooldownActivationTime {
      get {
         return (Time.unscaledTime - augmentActivatedTimeStamp);
      }
   }

   public float countdownTimer {
      get {
         return (cooldownTime1 - cooldownActivationTime);
      }
   }

   public bool countingDown {
      get {
         return (augmentActivatedTimeStamp > 0 && countdownTimer > 0);
      }
   }

   /// <summary>
   /// Returns an Instantiate copy of the default asset, so changes to it don't touch the shared
   /// default.
   /// </summary>
   public Augment UniqueAugmentForType(AugType inType) {
      Augment AugItem = DefaultAugForType(inType);
      Augment NwAugItem = AugItem.CloneMe();

      return NwAugItem;
   }

   /// <summary>
   /// AugType.none gives the empty augment; other types give the first non-null match in
   /// defaultAugs, or null if none matches.
   /// </summary>
   public Augment DefaultAugForType(AugType inType) {
      if(inType == AugType.none)
         return defaultEmptyAugment;

      foreach(Augment item in defaultAugs) {
         if (item == null)
            continue;

         if(item.myType == inType)
            return item;
      }
      return null;
   }

   public bool IsAugmentActive(AugType inType) {
      for (int i = 0; i < activeDefaultAugs.Count; i++) {
         Augment item = activeDefaultAugs[i];
         if(item == null)
            continue;
         if(item.myType == inType)
            return true;
      }
      return false;
   }

   /// <summary>
   /// Each defacto property takes the largest value among active augments and never goes below 1,
   /// so values under 1 have no effect and multipliers don't stack. For example, reload values of
   /// 1.5 and 2 give 2, and an empty list gives 1.
   /// </summary>
   public float defactoReloadSpeed {
      get {
         float ret = 1;
         foreach(Augment item in activeDefaultAugs) {
            ret = Mathf.Max(item.reloadSpeedMultiplier, ret);
         }
         return ret;
      }
   }


   /// <summary>
   /// The integer properties use the same largest-value rule with an int floor of 1.
   /// </summary>
   public int defactoChamberSize {
      get {
         int ret = 1;
         foreach(Augment item in activeDefaultAugs) {
            ret = Mathf.Max(item.chamberSizeMultiplier, ret);
         }
         return ret;
      }
   }

   public int defactoBulletsBetweenBreaches {
      get {
         int ret = 1;
         foreach(Augment item in activeDefaultAugs) {
            ret = Mathf.Max(item.bulletsBetweenBreachesMultiplier, ret);
         }
         return ret;
      }
   }

   public float defactoZoomMaxMultiplier {
      get {
         float ret = 1;
         foreach(Augment item in activeDefaultAugs) {
            ret = Mathf.Max(item.zoomMaxMultiplier, ret);
         }
         return ret;
      }
   }

   public float defactoStabilityMultiplier {
      get {
         float ret = 1;
         foreach(Augment item in activeDefaultAugs) {
            ret = Mathf.Max(item.stabilityMultiplier, ret);
         }
         return ret;
      }
   }

   public float defactoAccuracyMultiplier {
      get {
         float ret = 1;
         foreach(Augment item in activeDefaultAugs) {
            ret = Mathf.Max(item.accuracyMultiplier, ret);
         }
         return ret;
      }
   }

   public float defactoRangeMultiplier {
      get {
         float ret = 1;
         foreach(Augment item in activeDefaultAugs) {
            ret = Mathf.Max(item.rangeMultiplier, ret);
         }
         return ret;
      }
   }

   public float defactoDamageMultiplier {
      get {
         float ret = 1;
         foreach(Augment item in activeDefaultAugs) {
            ret = Mathf.Max(item.damageMultiplier, ret);
         }
         return ret;
      }
   }

   public float defactoFiringSpeedMultiplier {
      get {
         float ret = 1;
         foreach(Augment item in activeDefaultAugs) {
            ret = Mathf.Max(item.speedMultiplier, ret);
         }
         return ret;
      }
   }

   public float defactoSilenceMultiplier {
      get {
         float ret = 1;
         foreach(Augment item in activeDefaultAugs) {
            ret = Mathf.Max(item.silenceMultiplier, ret);
         }
         return ret;
      }
   }

}

/// <summary>
/// Data asset for one item type; myType is the key AugManager uses for lookups and activation.
/// Multipliers default to 1, which is neutral under AugManager's largest-value rule.
/// </summary>
[System.Serializable]
public class Augment: ScriptableObject {
    public bool isUpdatedVersion = false;

    public AugType myType;
    public bool canActivate = false;
    public int extraTimeSeconds = 0;
    public bool broadcastSpotter = false;
   public bool broadcastXray = false;

    public int defaultStackSize = 1;
    public int actualStackSize = 1;
    public string myName = "Nothing Selected.";
   public string description = "Tap an item for more info.";
    public int value = 123;

    public int chamberSizeMultiplier = 1;
    public int bulletsBetweenBreachesMultiplier = 1;
    public int ingameLootProbability = 1;
    public int smallChestLootProbability = 1;
    public int medChestLootProbability = 1;
    public int largeChestLootProbability = 1;
    public int unk1ChestLootProbability = 1;
    public int unk2ChestLootProbability = 1;
    public float reloadSpeedMultiplier = 1;
    public float zoomMaxMultiplier = 1;
    public float stabilityMultiplier = 1;
    public float accuracyMultiplier = 1;
    public float rangeMultiplier = 1;
    public float damageMultiplier = 1;
    public float speedMultiplier = 1;
    public float silenceMultiplier = 1;
    public int crateTimeMinutes = 1;

    /// <summary>
    /// Instantiate copies the serialized fields, and the "_INST" suffix tells the copy apart from
    /// the shared default asset by name.
    /// </summary>
    public Augment CloneMe() {
        Augment NwAugItem   = Instantiate(this);

        NwAugItem.name      = base.name + "_INST";
        return NwAugItem;
    }

    public override string ToString() {
        return base.ToString() + myName + "(" + actualStackSize + ") " + myType + " | ";
    }

    /// <summary>
    /// Always 999; the setter ignores the assigned value.
    /// </summary>
    public int maxStackSize {
        get {
            return 999;
        }

        set {
        }
    }

    /// <summary>
    /// Total worth of the stack, e.g. 3 items at value 123 give 369.
    /// </summary>
    public int defactoValue {
        get {
            return (actualStackSize * value);
        }
    }


    /// <summary>
    /// Only the small, medium and large crate types count as chests.
    /// </summary>
    public bool isChest {
        get {
            return (this.myType == AugType.crate_small || this.myType == AugType.crate_med || this.myType == AugType.crate_large);
        }
    }

    public bool isCash {
        get {
            return (this.myType == AugType.gold || this.myType == AugType.silver);
        }
    }

    /// <summary>
    /// Converts minutes to seconds using long arithmetic, e.g. 1 minute gives 60.
    /// </summary>
    public long defaultUnlockTime {
        get {
            return crateTimeMinutes * 60L;
        }
    }

   /// <summary>
   /// Sets the asset name to the ToString summary of name, stack size and type.
   /// </summary>
   public void UpdateName() {
      name = ToString();
   }
}
