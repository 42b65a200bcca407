/*
 * Stores all adverts plus the list of ready ones, saved as base64-encoded JsonUtility JSON under
 * one PlayerPrefs key. LoadFromDisk falls back to an empty, initialised cache when the saved data
 * is missing or bad. ProcessSlotData merges server slots into ads and counts ready adverts per
 * type. It then walks a filtered, shuffled copy of ads, loading ready adverts from disk and
 * starting downloads on MIAS.Instance for the rest, within per-type limits; SetOfflineMode instead
 * loads every advert from its saved file.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Text.RegularExpressions;
using UnityEngine;

[System.Serializable]
public class MIASCache
{
    /// <summary>
    /// Saved with the cache, so the five-second save throttle also applies across restarts.
    /// </summary>
    public long lastSaveTimestamp;

    public List<Advert> ads = new List<Advert>();

    /// <summary>
    /// Init, ProcessSlotData and SetOfflineMode all replace this list, so a saved copy is dropped
    /// on load.
    /// </summary>
    public List<Advert> readyList = new List<Advert>();

    /// <summary>
    /// Indexed by typeInt and padded with zeros, so type 3 needs four entries.
    /// </summary>
    public List<int> numAvailableForType = new List<int>();

    /// <summary>
    /// Per type, counts the downloads started beyond numPerType, up to a maximum of two.
    /// </summary>
    public List<int> randomExtraDownloadsForSlot = new List<int>();

    /// <summary>
    /// Removes null entries walking backwards, so RemoveAt never shifts an index that has not been
    /// visited yet.
    /// </summary>
    public MIASCache Init()
    {
        if (ads == null) ads = new List<Advert>();

        readyList = new List<Advert>();

        if (ads.Count > 0)
        {
            for (int i = ads.Count - 1; i >= 0; i--)
            {
                if (ads[i] == null)
                {
                    ads.RemoveAt(i);
                }
            }
        }

        return this;
    }

    /// <summary>
    /// Slots are matched by slotid; new ids get a new Advert, and adverts missing from the server
    /// list stay in ads. Counting runs after CheckForUpdate, so invalidated adverts are not counted
    /// as ready. Example: with numPerType 5 and a type with three ready adverts and six not ready,
    /// two downloads raise the count to 5, two more use the extra budget, and the last two wait for
    /// a later run.
    /// </summary>
    public void ProcessSlotData(List<JSON_SlotData> inList, int numPerType = 5)
    {
        foreach (var slot in inList)
        {
            if (slot != null)
            {
                var existingSlotData = GetSlot(slot.slotid);

                if (existingSlotData == null)
                {
                    existingSlotData = new Advert();
                    ads.Add(existingSlotData);
                }

                existingSlotData.CheckForUpdate(slot);
            }
        }



        numAvailableForType = new List<int>();
        randomExtraDownloadsForSlot = new List<int>();

        foreach (var slot in ads)
        {
            int slotTypeInt = slot.typeInt;

            while (numAvailableForType.Count < slotTypeInt + 1)
            {
                numAvailableForType.Add(0);
            }

            while (randomExtraDownloadsForSlot.Count < slotTypeInt + 1)
            {
                randomExtraDownloadsForSlot.Add(0);
            }

            if (slot.textureReady)
            {
                numAvailableForType[slotTypeInt]++;
            }
        }


        List<Advert> shuffledList = MIASCache.shuffleAndFilterList(ads);

        readyList = new List<Advert>();

        foreach (var slot in shuffledList)
        {
            int slotTypeInt = slot.typeInt;

            if (slot.textureReady)
            {

                // A READY state loaded from the saved cache still needs its texture read from
                // disk. If the file is unreadable or not an image, the state becomes FAILED, it no
                // longer counts as available and the check below schedules a download.
                if (slot.LoadTexFromCache())
                {
                    MIAS.Instance.AddToReadyList(slot);
                }
                else
                {
                    numAvailableForType[slotTypeInt]--;
                }
                
            }

            if(!slot.isBusy && !slot.textureReady)
            {

                if (numAvailableForType[slotTypeInt] < numPerType || MIAS.Instance.dbg_alwaysDownloadAllTextures)
                {
                    MIAS.Instance.StartCoroutine(MIAS.Instance.DownloadAdvert(slot));
                    numAvailableForType[slotTypeInt]++;
                }
                else if (randomExtraDownloadsForSlot[slotTypeInt] < 2)
                {
                    MIAS.Instance.StartCoroutine(MIAS.Instance.DownloadAdvert(slot));
                    randomExtraDownloadsForSlot[slotTypeInt]++;
                }

            }

        }

    }

    /// <summary>
    /// Every advert, whatever its state, tries its saved file; those without one end up FAILED.
    /// </summary>
    public void SetOfflineMode()
    {
     
        readyList = new List<Advert>();

        foreach (var ad in ads)
        {
           ad.DownloadFailed();
        }
    }

    /// <summary>
    /// Returns the first match, relying on Init having removed null entries.
    /// </summary>
    public Advert GetSlot(string inString)
    {
        foreach(var thisSlot in ads)
        {
            if (thisSlot.slotid == inString)
            {
                return thisSlot;
            }
        }
        return null;
    }

    /// <summary>
    /// Init also runs on a freshly deserialised cache, clearing readyList and dropping null
    /// adverts.
    /// </summary>
    public static MIASCache LoadFromDisk()
    {
        string savedPrefs =  PlayerPrefs.GetString("MIASCache", string.Empty);

        MIASCache rv = Deserialize(savedPrefs);
        rv.Init();

        return rv;
    } 
   
    /// <summary>
    /// Calls made within five seconds of the last save return true without writing. For example,
    /// after a save at t=100, a call at t=104 is skipped and a call at t=105 writes. It returns
    /// false when serialisation produced an empty string.
    /// </summary>
    public bool SaveToDisk()
    {
        long sinceLastSave = MIAS.timestamp - lastSaveTimestamp;

        if (sinceLastSave < 5)
            return true;

        lastSaveTimestamp = MIAS.timestamp;
        string savedPrefs = Serialize(this);

        PlayerPrefs.SetString("MIASCache", savedPrefs);
        PlayerPrefs.Save();

        

        MIAS.Log("Saved");

        return !string.IsNullOrEmpty(savedPrefs);
    }

    /// <summary>
    /// Drops nulls, adverts whose adURL package is this app (ignoring case), and installed
    /// packages. It then makes twenty random pair swaps, and a swap may pick the same index twice.
    /// </summary>
    public static List<Advert> shuffleAndFilterList(List<Advert> inList)
    {
         List<Advert> rv = new List<Advert>();

        for (int i = 0; i < inList.Count; i++ )
        {
            if (inList[i] != null)
            {
                string packageID = PackageFromURL(inList[i].adURL);

                if (Application.identifier.ToLowerInvariant() != packageID.ToLowerInvariant())
                {
                    if (MIAS.Instance.installedApps.Contains(packageID.ToLowerInvariant()) == false)
                    {
                        rv.Add(inList[i]);
                    }
                }
            }
        }

        if (MIAS.Instance.dbg_alwaysDownloadAllTextures == false && rv.Count > 0)
        {
            for (int shuffle = 0; shuffle < 20; shuffle++)
            {
                //SHUFFLE THE LIST SO THE ads ARE DIFFERENT EVERY TIME
                int swap = UnityEngine.Random.Range(0, rv.Count);
                int swap2 = UnityEngine.Random.Range(0, rv.Count);
                Advert swapAd = rv[swap];
                rv[swap] = rv[swap2];
                rv[swap2] = swapAd;
            }
        }

        return rv;
    }

    /// <summary>
    /// Returns the text after "id=" up to the next &amp; or ?, or empty if there is none; for
    /// example, ...details?id=com.a.b&amp;hl=en gives com.a.b.
    /// </summary>
    public static string PackageFromURL(string inString)
    {
        return Regex.Match(inString, @"(?<=id=)((?!(&|\?)).)*").Value;
    }

    /// <summary>
    /// Empty input, bad base64 (FormatException) and JSON rejected by JsonUtility
    /// (ArgumentException) all give a new empty cache, and a null result also falls back, so
    /// loading never returns null.
    /// </summary>
    static MIASCache Deserialize(string base64Prefs)
    {
        if (string.IsNullOrEmpty(base64Prefs) || MIAS.angryGremlin)
        {
            MIAS.Log("Empty MIAS Prefs!");
            return new MIASCache().Init();
        }

        try
        {
            if (MIAS.angryGremlin)
            {
                throw new System.FormatException("Test error");
            }

            byte[] bytes = Convert.FromBase64String(base64Prefs);
            string json = Encoding.UTF8.GetString(bytes);

            try
            {
                if (MIAS.angryGremlin)
                {
                    throw new ArgumentException("Test error");
                }


                MIASCache cache = JsonUtility.FromJson<MIASCache>(json);
                if (cache == null)
                {
                    return new MIASCache().Init();
                }
                return cache;
            }
            catch (ArgumentException e)
            {
                MIAS.LogError("Deserialisation Exception (Loading): " + e.Message);
                return new MIASCache().Init();
            }
        }
        catch(System.FormatException e)
        {
            MIAS.LogError("Format Exception (Loading): " + e.Message);
            return new MIASCache().Init();
        }
    }

    /// <summary>
    /// Returns an empty string when one of the caught exceptions occurs, which makes SaveToDisk
    /// return false.
    /// </summary>
    static string Serialize(MIASCache inCache)
    {
        try
        {

            if (MIAS.angryGremlin)
            {
                throw new System.Runtime.Serialization.SerializationException("Test error");
            }

            string json = JsonUtility.ToJson(inCache);

            try
            {
                if (MIAS.angryGremlin)
                {
                    throw new System.FormatException("Test error");
                }

                return System.Convert.ToBase64String(Encoding.UTF8.GetBytes(json));
            }
            catch(System.FormatException e)
            {
                MIAS.LogError("Format Exception (Saving): " + e.Message);
                return string.Empty;
            }


       }
       catch(System.Runtime.Serialization.SerializationException e)
       {
        MIAS.LogError("Serialisation Exception (Saving): " + e.Message);
        return string.Empty;
       }
    }
}
