/*
 * Holds one advert slot: its URLs, its image state and its on-disk copy. CheckForUpdate merges new
 * server data and calls Invalidate when the image or app URL changes or a ready advert's file has
 * gone; Invalidate deletes the old file and sets a new prefix, so the next file gets a new name.
 * MIAS.DownloadAdvert calls DownloadComplete or DownloadFailed, which load a texture from the
 * downloaded bytes or from the file and add the advert to the controller's ready list.
 */
using System;
using System.IO;
using System.Text.RegularExpressions;
using UnityEngine;

[System.Serializable]
public class Advert
{
    public string slotid;
    public long lastUpdateTime;
    public bool isActive;
    public string package;
    public string adURL;
    public string imgURL;

    /// <summary>
    /// In-memory copy of the file, filled by readFileContents. It is not saved, so after a restart
    /// the first check reads the file again.
    /// </summary>
    [NonSerialized]
    [Header("Stuff we can't or won't serialize")]
    byte[] _cachedFileBytes;

    /// <summary>
    /// Counts only simulated failures in DownloadAdvert; Invalidate resets it.
    /// </summary>
    [NonSerialized]
    public int downloadAttempts;

    [NonSerialized]
    public Texture2D myTexture;

    [Header("Public Members")]
        public string name = "Advert Name";

        /// <summary>
        /// Timestamp set by Invalidate and saved with the cache. myFilename includes it, so
        /// changing it points the advert at a new file.
        /// </summary>
        public string filenamePrefix = string.Empty;

        public enum AdState
        {
            UNINIT,
            QUEUED,
            DOWNLOADING,
            FAILED,
            INVALIDATED_OR_FIRST_RUN,
            READY,
            READY_WRITEFAILED,
            READY_FROMCACHE,
        }

        /// <summary>
        /// Public so that JsonUtility saves it. A READY state saved here makes ProcessSlotData load
        /// the file instead of downloading the image again.
        /// </summary>
        public AdState _myState;

    public override string ToString()
    {
        return "Advert name=" + name + " slot=" + slotid + " package=" + package;
    }

        public byte[] cachedFileBytes {

        get {
            return _cachedFileBytes;
        }

        set {
            _cachedFileBytes = value;
        }

    }


    /// <summary>
    /// Only the state decides readiness; myTexture itself is not checked.
    /// </summary>
    public bool textureReady { get { return (myState == AdState.READY || myState == AdState.READY_WRITEFAILED || myState == AdState.READY_FROMCACHE); } }
    
    public bool isBusy { get { return myState == AdState.DOWNLOADING; } }

    /// <summary>
    /// Setting the state also renames the advert to "slotid STATE", so slot 3a becomes "3a QUEUED"
    /// in the inspector.
    /// </summary>
    public AdState myState { get { return _myState; } set { _myState = value; name = slotid + " " + _myState; } }

    /// <summary>
    /// Deletetexture must run before filenamePrefix changes, because myFilename is built from the
    /// prefix and must still name the old file.
    /// </summary>
    public void Invalidate()
    {
        myState = AdState.INVALIDATED_OR_FIRST_RUN;

        Deletetexture();

        filenamePrefix = MIAS.timestamp.ToString();

        cachedFileBytes = null;
        downloadAttempts = 0;
    }

    /// <summary>
    /// Query strings are stripped before comparing image URLs, so a.png?v=1 and a.png?v=2 count as
    /// the same image and do not trigger a new download; app URLs (details?id=...) are compared
    /// whole. A ready advert whose file is missing or empty is also invalidated.
    /// </summary>
    public void CheckForUpdate(JSON_SlotData inData)
    {
        slotid = inData.slotid;
        isActive = inData.active;

        lastUpdateTime = MIAS.timestamp;
        
        string adPackage = MIASCache.PackageFromURL(inData.adurl);

        bool needsUpdate = (noQuery(imgURL) != noQuery(inData.imgurl) || adURL != inData.adurl || (textureReady && myFileAccessable == false));

        if (needsUpdate)
        {
            imgURL = inData.imgurl;
            adURL = inData.adurl;
            package = adPackage;

            Invalidate();
        }


    }

    /// <summary>
    /// Null or empty input becomes empty, so a new advert with no imgURL always differs from a
    /// non-empty server URL.
    /// </summary>
    public string noQuery(string inString)
    {
        if (string.IsNullOrEmpty(inString)) return string.Empty;

        if (inString.Contains("?"))
        {
            return inString.Split('?')[0];
        }
        return inString;
    }

    /// <summary>
    /// The type is the first character of slotid read as a digit, so "3abc" gives 3. A non-digit
    /// first character, an empty slotid or a null slotid throws, is caught and gives 0.
    /// </summary>
    public int typeInt
    {
        get {
            try {
                return int.Parse(slotid[0].ToString());
            }catch (Exception) {
                return 0;
            }
        }
    }

    /// <summary>
    /// The texture joins the ready list before the file write, so the advert can still be shown if
    /// saving fails, in which case the state becomes READY_WRITEFAILED. Only IOException is caught.
    /// Bytes that are not an image go to DownloadFailed and are not saved.
    /// </summary>
    public void DownloadComplete(WWW loader)
    {

        if (LoadTexFromBytes(loader.bytes))
        {
            MIAS.Instance.AddToReadyList(this);
        }
        else
        {
            DownloadFailed();
            return;
        }


        try {

            if (MIAS.angryGremlin)
            {
                throw new IOException("The gremlin is ragin.");
            }
            File.WriteAllBytes(myFilename, loader.bytes);

            myState = AdState.READY;

        }
        catch (IOException e) {
            GoogleAnalytics.Instance.IASLogError("Failed to write file to disk! Continuing anyway! Message:" + e.Message, false);
            myState = AdState.READY_WRITEFAILED;
        }
    }

    /// <summary>
    /// Falls back to the saved file; if there is no usable file, LoadTexFromCache sets the state to
    /// FAILED.
    /// </summary>
    public void DownloadFailed()
    {
        if (LoadTexFromCache())
        {
            MIAS.Instance.AddToReadyList(this);
        }
    }

    /// <summary>
    /// LoadImage resizes the 2x2 starting texture to the decoded image. The method returns false
    /// when the bytes are not an image, so callers do not add the advert.
    /// </summary>
    public bool LoadTexFromBytes(byte[] inBytes)
    {
        myTexture = new Texture2D(2, 2, Advert.GetBestTextureFormat(), false);
        bool decoded = myTexture.LoadImage(inBytes);
        myTexture.name = "Slot: " + slotid + "_" + adURL;

        MIAS.Instance.dbg_loadedTextures.Add(myTexture);

        return decoded;
    }

    /// <summary>
    /// The state becomes READY_FROMCACHE only when the file's bytes load as an image; otherwise
    /// it becomes FAILED.
    /// </summary>
    public bool LoadTexFromCache()
    {
        if (myFileAccessable && LoadTexFromBytes(cachedFileBytes))
        {
            myState = AdState.READY_FROMCACHE;
            return true;
        }

        myState = AdState.FAILED;

        return false;
    }

    /// <summary>
    /// Every exception is logged and not rethrown, so Invalidate always carries on with its
    /// remaining steps.
    /// </summary>
    public void Deletetexture()
    {

        try {

            if (MIAS.angryGremlin)
            {
                throw new IOException("Test IO exception");
            }

            File.Delete(myFilename);

        }catch(Exception e){

            MIAS.LogError("Error deleting slot " + slotid + " with filename " + myFilename + "Exception Type " + e.GetType() + " Exception: " + e.Message);

        }
    }

    /// <summary>
    /// Goes through readFileContents, which may read the disk and log errors unless the bytes are
    /// already held in memory.
    /// </summary>
    public bool myFileAccessable { get { var data = readFileContents; return (data != null && data.Length > 0); } }

    /// <summary>
    /// Checks memory first, then the file, and returns null on any failure. After a successful read
    /// the bytes are kept, so later calls do not notice changes to the file.
    /// </summary>
    public byte[] readFileContents {
        get {

            if (cachedFileBytes != null && cachedFileBytes.Length > 0)
            {
                return cachedFileBytes;
            }

            if (!File.Exists(myFilename) || MIAS.angryGremlin)
            {
                Debug.LogError("Slot " + slotid + " texture in state " + myState + " is inaccessible!");
                return null;
            }

            try {

            if (MIAS.angryGremlin)
            {
                throw new IOException("test error!");
            }

            byte[] allBytes = File.ReadAllBytes(myFilename);

            if (allBytes.Length == 0 || MIAS.angryGremlin)
            {
                MIAS.LogError("Slot " + slotid + " texture in state " + myState + " is empty");
                return null;
            }

            cachedFileBytes = allBytes;
            return cachedFileBytes;

            }catch(IOException e){
                MIAS.LogError("Slot " + slotid + " texture in state " + myState + " encountered an IOException: " + e.Message);
                return null;
            }

        }
    }

    /// <summary>
    /// Example: imgURL .../uploads/adverts/x.png?v=2 with prefix 123 and slot 3a gives
    /// persistentDataPath/IAS_123_3a.png. If the URL lacks that path, the match is empty and the
    /// name has no extension.
    /// </summary>
    public string myFilename {
        get {
            string fileNameWithExtension = Regex.Match(imgURL, @"(?<=/uploads/adverts/.*)\.[A-z]*[^(\?|\"")]").Value;
            string path = Application.persistentDataPath + Path.AltDirectorySeparatorChar;
            string outString = "IAS_" + filenamePrefix + "_" + slotid + fileNameWithExtension;

            return path + outString;
        }
    }

    /// <summary>
    /// Returns the first supported format in this order of preference, and RGB24 when none of the
    /// earlier formats is supported.
    /// </summary>
    public static TextureFormat GetBestTextureFormat()
    {
        TextureFormat outFormat;

        if (SystemInfo.SupportsTextureFormat(TextureFormat.PVRTC_RGBA2))
        {
            outFormat = TextureFormat.PVRTC_RGBA2;
        }
        else if (SystemInfo.SupportsTextureFormat(TextureFormat.ETC2_RGBA1))
        {
            outFormat = TextureFormat.ETC2_RGBA1;
        }
        else if (SystemInfo.SupportsTextureFormat(TextureFormat.ETC2_RGBA8))
        {
            outFormat = TextureFormat.ETC2_RGBA8;
        }
        else if (SystemInfo.SupportsTextureFormat(TextureFormat.RGBA32))
        {
            outFormat = TextureFormat.RGBA32;
        }
        else
        {
            outFormat = TextureFormat.RGB24;
        }

        return outFormat;
    }
}
