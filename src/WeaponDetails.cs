/*
 * Keeps one scene-wide instance that holds the weapon prefab lists for each weapon type. It maps
 * each weapon slot to a payload string stored in SaveDataManager's playerAnalytics.weaponInSlot.
 * Awake claims the instance, fills empty slots with default payloads and runs InitUpgradeData on
 * every listed prefab; any later instance deactivates its own GameObject. Lookups go from slot to
 * payload (GetActiveWeaponString), then from payload to prefab (GetWeaponPrefabByPayload over
 * allArrays), then from prefab to a clone attached to the in-game camera or to a menu transform.
 * The active slot index is mirrored into playerAnalytics and saved whenever it changes.
 */
using System.Collections.Generic;
using UnityEngine;




  public class WeaponDetails : MonoBehaviour
  {

	public static WeaponDetails Instance;
    public const int MAX_WEAPON_SLOTS = 2;
	[Header("Public Members")]
	public List<Weapon> available_snipers = new List<Weapon>();
	public List<Weapon> available_rifles = new List<Weapon>();
	public List<Weapon> available_pistols = new List<Weapon>();
    public List<Weapon> available_strawberries = new List<Weapon>();
    [Header("Debug (Readonly)")]
    public bool didPrefillWeaponSlotsWithDefaultPrefabs;
    public int activeWeaponSlot;
    public string dbg_activeWeaponString = "not set";

    [Header("Debug Readonly")]
    public string duuuh = string.Empty;


    public void Awake()
    {
      if (Instance == null)
      {
        Instance = this;
        PrefillWeaponSlotsWithDefaultPrefabs();
        PreInitWeapons();
      }
      else
      {
        gameObject.SetActive(false);
      }
    }

    // S T R I N G S ///
    public static string WeapNameFromIndex(int inIndex, WeaponType inType)
    {
      // Static, so it relies on Instance having been set in Awake; inIndex must be within the list
      // for inType.
      return Instance.ArrayForType(inType)[inIndex].myPayload;
    }

    public void SetActiveWeaponString(string inString)
    {
      SetWeaponString(activeWeaponSlot, inString);
    }

    public void SetWeaponString(int inSlot, string inString)
    {
      // Writes into the existing array without growing it, so inSlot must already be below its
      // length. Persistence here goes through PlayerPrefs.Save, not SaveAnalytics.
      SaveDataManager.Instance.playerAnalytics.weaponInSlot[inSlot] = inString;
      PlayerPrefs.Save();
    }

    [ContextMenu("AddThirdWeapon")]
    public void DBG_AddThirdWeapon()
    {
      EnsureSlotAvailable(2);
    }

    [ContextMenu("Dump Weapons")]
    public void DBG_DumpWeapons()
    {
      for (int i = 0; i < SaveDataManager.Instance.playerAnalytics.weaponInSlot.Length; i++)
      {
        Debug.Log(i + " = " + SaveDataManager.Instance.playerAnalytics.weaponInSlot[i]);
      }
    }



    public void EnsureSlotAvailable(int inSlot)
    {
      // Grows the saved slot array to inSlot + 1 entries, keeping non-empty payloads and filling
      // empty or new entries with DefaultWeaponForSlot. For example, length 2 with inSlot 3 gives
      // length 4, with entries 2 and 3 set to the first rifle. When the array is already long
      // enough nothing changes, not even empty entries.
      if (inSlot >= SaveDataManager.Instance.playerAnalytics.weaponInSlot.Length)
      {
        string[] updatedStringArray = new string[inSlot + 1];

        for (int i = 0; i < updatedStringArray.Length; i++)
        {
          if (i < SaveDataManager.Instance.playerAnalytics.weaponInSlot.Length)
          {
            string originalVal = SaveDataManager.Instance.playerAnalytics.weaponInSlot[i];
            if (string.IsNullOrEmpty(originalVal))
            {
              updatedStringArray[i] = DefaultWeaponForSlot(i);
            }
            else
            {
              updatedStringArray[i] = SaveDataManager.Instance.playerAnalytics.weaponInSlot[i];
            }
          }
          else
          {
            updatedStringArray[i] = DefaultWeaponForSlot(i);
          }
        }
        SaveDataManager.Instance.playerAnalytics.weaponInSlot = updatedStringArray;
        SaveDataManager.SaveAnalytics();
      }
    }

    public string HighestWeaponForType(WeaponType inType)
    {
      List<Weapon> weapons = ArrayForType(inType);
      // Scans from the end of the list, so the owned weapon with the highest index wins. If none
      // is owned, the first entry is returned anyway.
      for (int i = weapons.Count-1; i >= 0; i--)
      {
        if (weapons[i] != null && weapons[i].isOwned)
        {
          return weapons[i].myPayload;
        }
      }
      return weapons[0].myPayload;
    }

    public string GetActiveWeaponString()
    {
        return GetActiveWeaponString(activeWeaponSlot);
    }

    public string GetActiveWeaponString(int inSlot)
    {
        // Growing the array before reading keeps the index valid for any non-negative slot.
        EnsureSlotAvailable(inSlot);

        if (!didPrefillWeaponSlotsWithDefaultPrefabs)
        {
        PrefillWeaponSlotsWithDefaultPrefabs();
        }

        dbg_activeWeaponString = SaveDataManager.Instance.playerAnalytics.weaponInSlot[inSlot];
        return dbg_activeWeaponString;
    }

    ////// P R E F A B S ///////
    public Weapon activeWeaponPrefab() {
        return GetWeaponPrefabByPayload(GetActiveWeaponString());
    }

public Weapon activeWeaponPrefab(int inSlot)
{
  if (!didPrefillWeaponSlotsWithDefaultPrefabs)
  {
    PrefillWeaponSlotsWithDefaultPrefabs();
  }

  return GetWeaponPrefabByPayload(GetActiveWeaponString(inSlot));
}

    //// T Y P E S ////
    public List<Weapon> ArrayForType(WeaponType inType)
    {
      if (inType == WeaponType.sniper)
      {
        return available_snipers;
      }
      if (inType == WeaponType.rifle)
      {
        return available_rifles;
      }
      if (inType == WeaponType.pistol)
      {
        return available_pistols;
      }
      if (inType == WeaponType.strawberry)
      {
        return available_strawberries;
      }

      // Any other value, including COUNT, gives null; allArrays and PreInitWeapons skip null
      // lists.
      return null;
    }

    public static string DefaultWeaponForSlot(int inSlot)
    {
      // Slot 0 defaults to the first sniper; every other slot defaults to the first rifle.
      if (inSlot == 0)
      {
        return WeapNameFromIndex(0, WeaponType.sniper);
      }
      return WeapNameFromIndex(0, WeaponType.rifle);
    }

    //////// A R R A Y S /////////
    public List<Weapon> allArrays
    {
      get {
        // Builds a fresh list on every access by concatenating the per-type lists for values 0 to
        // COUNT - 1.
        List<Weapon> result = new List<Weapon>();
        for (int i = 0; i < (int)WeaponType.COUNT; i++)
        {
          List<Weapon> found = ArrayForType((WeaponType)i);
          if (found != null)
          {
            result.AddRange(found);
          }
        }
        return result;
      }
    }

    private Weapon GetWeaponPrefabByPayload(string inString)
    {
      List<Weapon> allPrefabs = allArrays;
      // Returns the first prefab whose payload matches exactly. An unknown payload logs an error
      // and yields null.
      foreach (var prefab in allPrefabs)
      {
        if (prefab.myPayload == inString)
        {
          return prefab;
        }
      }
      Debug.LogError("Could not find weapon by string " + inString);
      return null;
    }

  
  public void NextWeaponType()
  {
    activeWeaponSlot++;
    // Wraps with MAX_WEAPON_SLOTS = 2: slot 1 becomes 2, which resets to 0.
    if (activeWeaponSlot >= MAX_WEAPON_SLOTS)
    {
      activeWeaponSlot = 0;
    }
    SaveDataManager.Instance.playerAnalytics.activeWeaponSlot = activeWeaponSlot;
    SaveDataManager.SaveAnalytics();
  }

  public void PreviousWeaponType()
  {
    activeWeaponSlot--;
    if (activeWeaponSlot < 0)
    {
      // Wraps to 1, which is the last slot while MAX_WEAPON_SLOTS is 2.
      activeWeaponSlot = 1;
    }
    SaveDataManager.Instance.playerAnalytics.activeWeaponSlot = activeWeaponSlot;
    SaveDataManager.SaveAnalytics();
  }

  // CLIENT SIDE WEAPON INIT ///
	public void PrefillWeaponSlotsWithDefaultPrefabs()
        {
          // GetActiveWeaponString and activeWeaponPrefab only call this method while this flag is
          // false.
          didPrefillWeaponSlotsWithDefaultPrefabs = true;
          // Makes the array at least WeaponType.COUNT long, so the loop below can index every
          // weapon type. Empty entries filled here are not saved by this method.
          EnsureSlotAvailable((int)WeaponType.COUNT-1);
    for (int i = 0; i < (int)WeaponType.COUNT; i++)
          {
            string slotContents = SaveDataManager.Instance.playerAnalytics.weaponInSlot[i];
            if (string.IsNullOrEmpty(slotContents))
            {
              SaveDataManager.Instance.playerAnalytics.weaponInSlot[i] = DefaultWeaponForSlot(i);
            }
          }
          activeWeaponSlot = SaveDataManager.Instance.playerAnalytics.activeWeaponSlot;
          // A saved slot outside 0 to MAX_WEAPON_SLOTS - 1, such as 5 or -1, falls back to slot 0.
          if (activeWeaponSlot >= MAX_WEAPON_SLOTS || activeWeaponSlot < 0)
          {
            activeWeaponSlot = 0;
          }
        }

    public void PreInitWeapons()
    {
      for (int i = 0; i < (int)WeaponType.COUNT; i++)
      {
        List<Weapon> localArray = ArrayForType((WeaponType)i);
          if (localArray != null)
          {
            for (int j = 0; j < localArray.Count; j++)
            {
              localArray[j].InitUpgradeData();
            }
          }
      }
    }

	public Weapon InstantiateCurrentWeaponOntoPlayer(IngameCamera targetCamera)
	{
    var source = activeWeaponPrefab(activeWeaponSlot);
    return SpawnWeaponOntoPlayer(source, targetCamera, activeWeaponSlot);
	}

public Weapon InstantiateWeaponOntoPlayer(IngameCamera targetCamera, int inSlot)
{
    var source = activeWeaponPrefab(inSlot);
    // A special level forces the slot-0 default. The tutorial check runs afterwards, so until the
    // first level is done the slot's own default replaces either choice.
    if (LevelManager.Instance.currentLevelType == LevelType.special)
    {
        source = GetWeaponPrefabByPayload(DefaultWeaponForSlot(0));
    }

    if (!TutorialManager.AtLeast(TutState.doneFirstLevel))
    {
        source = GetWeaponPrefabByPayload(DefaultWeaponForSlot(inSlot));
    }

    return SpawnWeaponOntoPlayer(source, targetCamera, inSlot);
}

	private Weapon SpawnWeaponOntoPlayer(Weapon prefabWeapon, IngameCamera targetCamera, int inSlot)
	{
    GameObject newObj = GameObject.Instantiate(prefabWeapon.gameObject);
    Weapon newWeapon = newObj.GetComponent<Weapon>();
    targetCamera.AttatchWeapon(newWeapon, inSlot);
    newWeapon.AttatchPlayer(targetCamera);
    // Every slot gets a clone, but only the clone for the active slot starts enabled.
    newWeapon.gameObject.SetActive(inSlot == activeWeaponSlot);
    return newWeapon;
	}

    public Weapon InstantiateEquippedWeaponOntoMenu(Transform inTargetTransform, int inSlot)
    {
        return InstantiateWeaponOntoMenu(inTargetTransform, GetActiveWeaponString(inSlot));
    }

	public Weapon InstantiateWeaponOntoMenu(Transform inTargetTransform, string inWeapon)
	{
        var prefabWeapon = GetWeaponPrefabByPayload(inWeapon);
        return SpawnWeaponOntoMenu(prefabWeapon, inTargetTransform);
	}

	private Weapon SpawnWeaponOntoMenu(Weapon prefabWeapon, Transform inTargetTransform)
	{
        GameObject newObj = GameObject.Instantiate(prefabWeapon.gameObject);
		Weapon newWeapon = newObj.GetComponent<Weapon>();
		newWeapon.AttatchMenu(inTargetTransform);
		// Menu clones are always enabled, unlike player clones, which depend on the active slot.
		newWeapon.gameObject.SetActive(true);
        return newWeapon;
	}
}
