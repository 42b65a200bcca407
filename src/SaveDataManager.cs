/*
 * Keeps the player's save: the analytics blob (progress and counters), the settings blob, a
 * key/value store (inventory slots, currencies, XP...) and the cache of purchased payloads.
 * Awake loads everything from PlayerPrefs and raises OnDataLoaded; the boot waits on
 * dataHasLoaded. Blobs are JsonUtility JSON, stored as Base64 of its UTF-8 bytes.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using UnityEngine;

public class SaveDataManager : MonoBehaviour
{
    /// <summary>
    /// The blobs SaveSingle can write on their own.
    /// </summary>
    public enum SaveDataTypes
    {
        SavedData_Analytics,
        SavedData_Settings
    }

    /// <summary>
    /// The key/value store and payload cache as saved (JsonUtility cannot write a dictionary).
    /// </summary>
    [Serializable]
    private class SavedData_Store
    {
        public List<string> keys = new List<string>();
        public List<string> values = new List<string>();
        public List<string> payloads = new List<string>();
    }

    private const string ANALYTICS_KEY = "SavedData_Analytics";
    private const string SETTINGS_KEY = "SavedData_Settings";
    private const string STORE_KEY = "SavedData_Store";
    private const string CAN_SHOW_ADS_KEY = "canShowAds";

    public static SaveDataManager Instance;

    /// <summary>
    /// True once Awake has loaded the save.
    /// </summary>
    public static bool dataHasLoaded;

    /// <summary>
    /// Raised when Awake has loaded the save.
    /// </summary>
    public static event Action OnDataLoaded;

    private static Dictionary<string, string> store;
    private static List<string> payloadCache;

    /// <summary>
    /// Saved progress and counters (written by SaveAnalytics).
    /// </summary>
    [Header("Debug (ReadOnly)")]
    public SavedData_Analytics playerAnalytics = new SavedData_Analytics();

    /// <summary>
    /// Saved options (written by SaveSingle(SavedData_Settings) or SaveData).
    /// </summary>
    public SavedData_Settings playerSettings = new SavedData_Settings();

    /// <summary>
    /// False once the player has made any shop purchase ("Any purchase disables all ads
    /// forever!"); the shop clears it. Saved at once.
    /// </summary>
    public bool canShowAds
    {
        get
        {
            return GetInt(CAN_SHOW_ADS_KEY, 1) != 0;
        }
        set
        {
            SetInt(CAN_SHOW_ADS_KEY, value ? 1 : 0);
            SaveAnalytics();
        }
    }

    public void Awake()
    {
        if (Instance != null && Instance != this)
        {
            gameObject.SetActive(false);
            return;
        }
        Instance = this;

        playerAnalytics = (SavedData_Analytics)DecryptString(PlayerPrefs.GetString(ANALYTICS_KEY, string.Empty), new SavedData_Analytics());
        playerSettings = (SavedData_Settings)DecryptString(PlayerPrefs.GetString(SETTINGS_KEY, string.Empty), new SavedData_Settings());
        LoadStore();

        dataHasLoaded = true;
        if (OnDataLoaded != null)
        {
            OnDataLoaded();
        }
    }

    #region Key/value store
    /// <summary>
    /// The stored string for inKey, or inDefault when none was set.
    /// </summary>
    public static string GetString(string inKey, string inDefault)
    {
        string rv;
        if (Store.TryGetValue(inKey, out rv))
        {
            return rv;
        }
        return inDefault;
    }

    /// <summary>
    /// The stored int for inKey, or inDefault when none was set.
    /// </summary>
    public static int GetInt(string inKey, int inDefault)
    {
        string stored;
        int rv;
        if (Store.TryGetValue(inKey, out stored) && int.TryParse(stored, NumberStyles.Integer, CultureInfo.InvariantCulture, out rv))
        {
            return rv;
        }
        return inDefault;
    }

    /// <summary>
    /// Sets inKey in memory; SaveAnalytics or SaveData writes it.
    /// </summary>
    public static void SetString(string inKey, string inValue)
    {
        Store[inKey] = inValue;
    }

    /// <summary>
    /// Sets inKey in memory; SaveAnalytics or SaveData writes it.
    /// </summary>
    public static void SetInt(string inKey, int inValue)
    {
        Store[inKey] = inValue.ToString(CultureInfo.InvariantCulture);
    }

    /// <summary>
    /// The store, read from PlayerPrefs on first use (a caller's Awake may run before ours).
    /// </summary>
    private static Dictionary<string, string> Store
    {
        get
        {
            if (store == null)
            {
                LoadStore();
            }
            return store;
        }
    }

    /// <summary>
    /// The purchase cache, read with the store.
    /// </summary>
    private static List<string> Payloads
    {
        get
        {
            if (store == null)
            {
                LoadStore();
            }
            return payloadCache;
        }
    }

    private static void LoadStore()
    {
        SavedData_Store saved = (SavedData_Store)Decode(PlayerPrefs.GetString(STORE_KEY, string.Empty), new SavedData_Store());
        store = new Dictionary<string, string>();
        for (int i = 0; i < saved.keys.Count && i < saved.values.Count; i++)
        {
            store[saved.keys[i]] = saved.values[i];
        }
        payloadCache = saved.payloads;
    }

    private static void WriteStore()
    {
        SavedData_Store saved = new SavedData_Store();
        foreach (KeyValuePair<string, string> pair in Store)
        {
            saved.keys.Add(pair.Key);
            saved.values.Add(pair.Value);
        }
        saved.payloads = Payloads;
        PlayerPrefs.SetString(STORE_KEY, Encode(saved));
    }
    #endregion

    #region Saving
    /// <summary>
    /// Writes the analytics blob and the key/value store to PlayerPrefs.
    /// </summary>
    public static void SaveAnalytics()
    {
        if (Instance != null)
        {
            PlayerPrefs.SetString(ANALYTICS_KEY, Encode(Instance.playerAnalytics));
        }
        WriteStore();
        PlayerPrefs.Save();
    }

    /// <summary>
    /// Writes both blobs and the key/value store to PlayerPrefs.
    /// </summary>
    public void SaveData()
    {
        PlayerPrefs.SetString(SETTINGS_KEY, Encode(playerSettings));
        SaveAnalytics();
    }

    /// <summary>
    /// Writes one blob (the analytics one with the key/value store) to PlayerPrefs.
    /// </summary>
    public void SaveSingle(SaveDataTypes inType)
    {
        if (inType == SaveDataTypes.SavedData_Settings)
        {
            PlayerPrefs.SetString(SETTINGS_KEY, Encode(playerSettings));
            PlayerPrefs.Save();
        }
        else
        {
            SaveAnalytics();
        }
    }
    #endregion

    #region Payload cache
    /// <summary>
    /// True when inPayload (a bought weapon or shop item) is in the purchase cache.
    /// </summary>
    public bool CacheHasPayload(string inPayload)
    {
        return Payloads.Contains(inPayload);
    }

    /// <summary>
    /// Records a purchase of inPayload and saves.
    /// </summary>
    public void CacheAddPayload(string inPayload)
    {
        if (!Payloads.Contains(inPayload))
        {
            Payloads.Add(inPayload);
        }
        SaveAnalytics();
    }

    /// <summary>
    /// Drops inPayload from the purchase cache (once it is kept elsewhere) and saves.
    /// </summary>
    public void CachRemovePayload(string inPayload)
    {
        Payloads.Remove(inPayload);
        SaveAnalytics();
    }
    #endregion

    #region Encoding
    /// <summary>
    /// The save-file form of inObject: Base64 of its UTF-8 JsonUtility JSON.
    /// </summary>
    public string EncryptData(object inObject)
    {
        return Encode(inObject);
    }

    /// <summary>
    /// Reads a string made by EncryptData into inTemplate and returns it; an empty or unreadable
    /// string returns inTemplate unchanged.
    /// </summary>
    public object DecryptString(string inString, object inTemplate)
    {
        return Decode(inString, inTemplate);
    }

    private static string Encode(object inObject)
    {
        return Convert.ToBase64String(Encoding.UTF8.GetBytes(JsonUtility.ToJson(inObject)));
    }

    private static object Decode(string inString, object inTemplate)
    {
        if (string.IsNullOrEmpty(inString))
        {
            return inTemplate;
        }
        string json;
        try
        {
            json = Encoding.UTF8.GetString(Convert.FromBase64String(inString));
        }
        catch (FormatException)
        {
            Debug.LogError("SaveDataManager: unreadable save data, using defaults");
            return inTemplate;
        }
        JsonUtility.FromJsonOverwrite(json, inTemplate);
        return inTemplate;
    }
    #endregion
}
