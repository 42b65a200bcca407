/*
 * Runs the cross-promotion flow as a single shared component. Start loads the saved MIASCache,
 * then DownloadJSON fetches the slot list. If that fails, Retry waits five seconds and tries
 * again, and the third failure switches to cache-only mode. On success, ContinueOnline hands the
 * slots to the cache, which starts DownloadAdvert coroutines on this instance; these coroutines
 * limit how many downloads run at once, pass results to Advert and save the cache. MIAS_Handler
 * polls getRandomAd and getAdSlot to pick ready adverts from cache.readyList, and the dbg_ flags
 * and angryGremlin inject simulated failures.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class MIAS : MonoBehaviour
{
    /// <summary>
    /// Set by the first instance to reach Start. Advert and MIASCache call through it without a
    /// null check, so it must be set before they run.
    /// </summary>
    public static MIAS Instance;
    
    [Header("Enable random errors?")]
        public bool dbg_gremlinIsAwake = false;

        /// <summary>
        /// Makes DownloadJSON go straight to cache-only mode without sending any request.
        /// </summary>
        public bool dbg_simulateNoConnection;

        /// <summary>
        /// Skips the shuffle in shuffleAndFilterList and removes the per-type download limit in
        /// MIASCache.ProcessSlotData.
        /// </summary>
        public bool dbg_alwaysDownloadAllTextures;

        /// <summary>
        /// Only stops the quit and pause saves; DownloadAdvert still saves after each download.
        /// </summary>
        public bool dbg_doNotSaveOnExit;

    [Header("Debug (ReadOnly)")]
        [SerializeField]
        MIASCache cache;

        [SerializeField]
        State myState;

        [SerializeField]
        int retries;

        /// <summary>
        /// shuffleAndFilterList compares lower-cased package ids against this list, so entries only
        /// match if they are stored in lower case.
        /// </summary>
        [SerializeField]
        public List<string> installedApps = new List<string>();

        [SerializeField]
        JSON_SlotData_Lists slotDataLists;

    /// <summary>
    /// Adverts waiting to download, in arrival order; only the first two entries may start, and
    /// only while fewer than two downloads are active.
    /// </summary>
    [SerializeField]
    List<Advert> dbg_pendingAdDownloads;

    [SerializeField]
    List<Advert> dbg_activeAdDownloads;

    /// <summary>
    /// LoadTexFromBytes appends every texture it creates, so this list grows with each load.
    /// </summary>
    [SerializeField]
    public List<Texture> dbg_loadedTextures;

    /// <summary>
    /// SetState stores these values for inspection; no method here branches on them.
    /// </summary>
    public enum State
    {
        INIT,
        CACHE,
        INSTALLEDPACKAGES,
        JSON,
        RETRYING,
        UNUSED,
        DOWNLOADING,
        READY,
        READY_CACHEONLY,
    }

        public string JSONURL = "https://ias.example/ad/1.json"; 

   public void OnValidate() {
        if (JSONURL.IndexOf("http://") > -1)
        {
            JSONURL = JSONURL.Replace("http://", "https://");
        }
    }

    public void Start()
    {

    // A second controller disables its own GameObject before touching Instance, so the first
    // controller keeps running.
    if (Instance != null)
    {
        Debug.Log("Disabling duplicate MIAS instance: " + gameObject);
        gameObject.SetActive(false);
        return;
    }
    Instance = this;

        // The cache loads before the download so that ProcessSlotData can match new slot data
        // against saved adverts, and so offline mode has files to fall back on.
        SetState(State.CACHE);
        cache = MIASCache.LoadFromDisk();

        SetState(State.INSTALLEDPACKAGES);
        UpdateInstalledPackages();

        SetState(State.JSON);
        StartCoroutine(DownloadJSON());
    }

    public void SetState(State inState)
    {
        myState = inState;
    }

    /// <summary>
    /// Each failed check starts Retry and ends this coroutine, so only one download or wait is ever
    /// in progress. The checks run in order: transport error, then server error page, then empty
    /// body, then the parse.
    /// </summary>
    public IEnumerator DownloadJSON()
    {
        if (dbg_simulateNoConnection)
        {
            ContinueOffline();
            yield break;
        }

        // No network counts as a failure and uses up a retry, so three unreachable checks in a row
        // lead to cache-only mode.
        if (Application.internetReachability == NetworkReachability.NotReachable || angryGremlin)
        {
            StartCoroutine(Retry());
            yield break;
        }
        
        WWW wwwJSON = new WWW(JSONURL);
        yield return wwwJSON;

        if (!string.IsNullOrEmpty(wwwJSON.error) || angryGremlin)
        {
            LogError("JSON download error! " + wwwJSON.error);
            StartCoroutine(Retry());
            yield break;
        }

        if (wwwJSON.text.Contains("There was an error") || angryGremlin)
        {
            LogError("JSON download error! Serverside system error!");
            StartCoroutine(Retry());
            yield break;
        }

        if (string.IsNullOrEmpty(wwwJSON.text) || angryGremlin)
        {
            LogError("JSON download error! Empty JSON!");
            StartCoroutine(Retry());
            yield break;
        }

        slotDataLists = new JSON_SlotData_Lists();

        try
        {
            slotDataLists = JsonUtility.FromJson<JSON_SlotData_Lists>(wwwJSON.text.Replace("http://", "https://").Replace("http:\\/\\/", "https:\\/\\/"));
        }
        catch (ArgumentException)
        {
            slotDataLists = null;
        }
        
        wwwJSON.Dispose();

        if (slotDataLists == null)
        {
            LogError("Slot list was null!");
            StartCoroutine(Retry());
            yield break;
        }

        // An empty slots list is treated as a failure and retried, not as a valid list with no
        // adverts.
        if (slotDataLists.slots.Count == 0)
        {
            LogError("Downloaded slot list, but data was empty");
            StartCoroutine(Retry());
            yield break;
        }

        ContinueOnline();
    }

    public void ContinueOnline()
    {
        // 5 is numPerType: ProcessSlotData keeps up to five ready or downloading adverts per type,
        // plus at most two extra downloads.
        cache.ProcessSlotData(slotDataLists.slots, 5);

        SetState(State.READY);
    }

    public void ContinueOffline()
    {
        cache.SetOfflineMode();

        SetState(State.READY_CACHEONLY);
    }

    /// <summary>
    /// Example: the first two failures raise retries to 1 and then 2, and each waits five real-time
    /// seconds before calling DownloadJSON. The third failure raises it to 3 and goes offline
    /// without waiting.
    /// </summary>
    public IEnumerator Retry()
    {
        Log("No internet connectivity - retrying in 5");

        SetState(State.RETRYING);

        retries++;

        if (retries > 2)
        {
            ContinueOffline();
            yield break;
        }

        yield return new WaitForSecondsRealtime(5);

        StartCoroutine(DownloadJSON());
    }

    /// <summary>
    /// Each read makes a fresh roll, so one guarded branch can fail while the next one passes. It
    /// returns false whenever there is no instance or the flag is off.
    /// </summary>
    public static bool angryGremlin { get {
        if (Instance == null) return false;
        if (Instance.dbg_gremlinIsAwake == false) return false;        
        bool isAngry = UnityEngine.Random.Range(0, 100) > 80;
        if (isAngry) Debug.LogError("Angry Gremlin! - the next error MAY be simulated");
        return isAngry;
        }

    }

    private void OnApplicationQuit()
    {
        if (dbg_doNotSaveOnExit == false)
        {
            cache.SaveToDisk();
        }
    }


    /// <summary>
    /// Saving on pause as well as on quit matters on mobile, where a paused app can be closed
    /// without OnApplicationQuit ever running.
    /// </summary>
    private void OnApplicationPause(bool inState)
    {
        if (inState == true)
        {
            if (dbg_doNotSaveOnExit == false)
            {
                cache.SaveToDisk();
            }
        }
        
    }   

    /// <summary>
    /// Logs a view event tagged with this app's identifier and with "(backscreen)" for fixed-slot
    /// tiles or "(main)" for random ones.
    /// </summary>
    public void OnImpression(string packageName, bool isBackscreen)
    {
         GoogleAnalytics.Instance.IASLogEvent("IAS Views (mias)", Application.identifier + " " + (isBackscreen ? "(backscreen)" : "(main)"), packageName, 0);
    }


    public void OnClick(string packageName, bool isBackscreen)
    {
         GoogleAnalytics.Instance.IASLogEvent("IAS Clicks (mias)", Application.identifier + " " + (isBackscreen ? "(backscreen)" : "(main)"), packageName, 0);
    }


    public static void Log(string inString)
    {
        Debug.Log("MIAS: " + inString);
    }
    
    /// <summary>
    /// Always writes to the Unity console, and also to analytics when a GoogleAnalytics instance
    /// exists; isFatal only changes the message text.
    /// </summary>
    public static void LogError(string inString, bool isFatal = false)
    {
        Debug.LogError("MIAS: " + inString + " (fatal=" + isFatal + ")");
        if (GoogleAnalytics.Instance != null)
        {
            GoogleAnalytics.Instance.IASLogError("MIAS: " + inString + " (fatal=" + isFatal + ")", false);
        }
       
    }

    /// <summary>
    /// Whole seconds since the Unix epoch in UTC, with the fraction dropped by the cast. It is used
    /// for save throttling, lastUpdateTime and file name prefixes.
    /// </summary>
    public static long timestamp {
        get {
            DateTime epochStart = new DateTime(1970, 1, 1, 0, 0, 0, System.DateTimeKind.Utc);
            return (long) (DateTime.UtcNow - epochStart).TotalSeconds;
        }
    }


    [ContextMenu("Save Cache To Disk")]
    public void Editor_SaveToDisk()
    {
        cache.SaveToDisk();   
    }

    [ContextMenu("Load Cache From Disk")]
    public void Editor_LoadFromDisk()
    {
        cache = MIASCache.LoadFromDisk();   
    }


    void UpdateInstalledPackages()
    {
    }

    /// <summary>
    /// An advert that is already pending or active is ignored. Example: with two downloads active
    /// and pending [A,B,C], C stays QUEUED even after one active download finishes, until A or B
    /// moves out of the pending list.
    /// </summary>
    public IEnumerator DownloadAdvert(Advert inAd)
    {
        if (dbg_pendingAdDownloads.Contains(inAd) || dbg_activeAdDownloads.Contains(inAd))
        {
            // Advert already with a coroutine, will be done soon!
            yield break;
        }

        dbg_pendingAdDownloads.Add(inAd);

        while (dbg_activeAdDownloads.Count >= 2 || dbg_pendingAdDownloads.IndexOf(inAd) >= 2)
        {
            if (inAd.myState != Advert.AdState.QUEUED)
            {
                inAd.myState = Advert.AdState.QUEUED;
            }
            
            yield return new WaitForEndOfFrame();
        }

        inAd.myState = Advert.AdState.DOWNLOADING;

        dbg_pendingAdDownloads.Remove(inAd);
        dbg_activeAdDownloads.Add(inAd);

        WWW loader = new WWW(inAd.imgURL);
        yield return loader;

        // Every failure path removes the advert from the active list so that queued downloads can
        // start, and falls back to the saved file through DownloadFailed.
        if (!string.IsNullOrEmpty(loader.error))
        {
            GoogleAnalytics.Instance.IASLogError("Image download error! " + loader.error, false);
            dbg_activeAdDownloads.Remove(inAd);
            inAd.DownloadFailed();
            yield break;
        }

        if (loader.text.Contains("There was an error"))
        {
            GoogleAnalytics.Instance.IASLogError("Image download error! Serverside system error!", false);
            dbg_activeAdDownloads.Remove(inAd);
            inAd.DownloadFailed();
            yield break;
        }

        if (string.IsNullOrEmpty(loader.text))
        {
            GoogleAnalytics.Instance.IASLogError("Image download error! Empty result!", false);
            dbg_activeAdDownloads.Remove(inAd);
            inAd.DownloadFailed();
            yield break;
        }
        
        // For a simulated failure, the advert leaves both lists. Below two attempts it is
        // restarted in a new coroutine after six real-time seconds; otherwise DownloadFailed tries
        // the saved file.
        if (angryGremlin)
        {
            inAd.downloadAttempts++;

            dbg_pendingAdDownloads.Remove(inAd);
            dbg_activeAdDownloads.Remove(inAd);

            if (inAd.downloadAttempts < 2)
            {
                yield return new WaitForSecondsRealtime(6);
                StartCoroutine(DownloadAdvert(inAd));
                yield break;
            }
            
            inAd.DownloadFailed();
            yield break;
        }

        inAd.DownloadComplete(loader);


        // The pause uses scaled time and keeps the advert counted as active, which spaces out the
        // start of the next queued download.
        yield return new WaitForSeconds(0.25f);
        dbg_activeAdDownloads.Remove(inAd);




        // This save may be skipped by SaveToDisk's five-second throttle.
        cache.SaveToDisk();
    }

    public void AddToReadyList(Advert inAd)
    {
        cache.readyList.Add(inAd);
    }

    /// <summary>
    /// Takes the first entry of a filtered, shuffled copy of readyList that is ready, has a typeInt
    /// equal to the enum's integer value, and is not excludeMe. If only excludeMe qualifies, it
    /// calls itself once with no exclusion, so the tile repeats its advert rather than staying
    /// empty.
    /// </summary>
    public Advert getRandomAd(AdType inType, Advert excludeMe = null)
    {
        List<Advert> shuffledList = MIASCache.shuffleAndFilterList(cache.readyList);

        for (int i = 0; i < shuffledList.Count; i++)
        {
            if (shuffledList[i] != null)
            {
                if (shuffledList[i].textureReady == true)
                {
                    if (shuffledList[i].typeInt == (int) inType)
                    {
                       if (shuffledList[i] != excludeMe) return shuffledList[i];
                    }
                }
            }
        }


        if (excludeMe != null)
        {
            Debug.Log("Couldn't find another suitable ad!");
            return getRandomAd(inType, null);
        }


        return null;
    }

    /// <summary>
    /// Unlike getRandomAd, this reads readyList unshuffled and unfiltered: slot 1 returns the
    /// second ready advert of the type in insertion order, and it returns null while fewer exist.
    /// </summary>
    public Advert getAdSlot(int inSlot, AdType inType, Advert excludeMe = null)
    {
        if (inSlot == -1)
        {
            return getRandomAd(inType, excludeMe);
        }

        int matchingSlots = 0;

        for (int i = 0; i < cache.readyList.Count; i++)
        {

            Advert ad = cache.readyList[i];

            if (cache.readyList[i] != null)
            {
                if (cache.readyList[i].textureReady == true)
                {
                    if (cache.readyList[i].typeInt == (int) inType)
                    {
                        if (matchingSlots == inSlot) return ad;
                        matchingSlots++;
                    }
                }
            }
        }
    
        return null;
    }
}
