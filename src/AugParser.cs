using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;
using System.Collections;
using System.Globalization;

public class AugParser : MonoBehaviour
{
    /// <summary>
    /// Set by the first Awake, or in the editor by OnValidate and Reset, so context-menu commands
    /// and other code reach one parser.
    /// </summary>
    public static AugParser Instance;

    /// <summary>
    /// Ordinals are CSV column indexes, read by casting to int in stringData, so member order must
    /// match the sheet's column order; inserting a member shifts every later column.
    /// </summary>
    public enum StatsV1
    {
        type = 0,              // 0
        canActivate,         // 1
        isEnabled,           // 2

        name,               // 3
        description,          // 4

        lootProbability,                // 5
        smallChestProbability,          // 6
        mediumChestProbability,          // 7
        largeChestProbability,          // 8
        unk1ChestProbability,           // 9
        unk2ChestProbability,           // 10

        itemValue,                       // 11
        defaultStackSize,                // 12
        maxStackSize,                    // 13

        chamberSize,                     // 14
        bulletsBeforeBreach,              // 15
        extraTime,                        // 16
        reloadSpeed,                      // 17
        zoomMax,                          // 18
        stability,                        // 19
        accuracy,                         // 20
        range,                            // 21
        damage,                          // 22
        fireSpeed,                       // 23
        silenceMultiplier,               // 24
        enableSpotter,                   // 25
        enableXRay,                      // 26
        crateTime,                       // 27

        /// <summary>
        /// The spare members name columns 28 to 34, which ReadLineCallbackV1 never reads into an
        /// augment.
        /// </summary>
        spare2,                  //  28
        spare3,                  //  29
        spare4,                  //  30
        spare5,                  //  31
        spare6,                  //  32
        spare7,                  //  33
        spare8,                  //  34
    };


    [Header("Debug EDITOR ONLY")]
    public bool debugLines;
    public bool debugEverything;


    /// <summary>
    /// Static raw CSV text; CoDownloadUpdateAugments parses lastUpdatedRawData once its download
    /// finishes.
    /// </summary>
    public static string lastDefaultRawData = string.Empty;
    public static string lastUpdatedRawData = string.Empty;


    public List<string> defaultValues = new List<string>();


    /// <summary>
    /// Rebuilt from the bundled resource by ParseDataFromDiskAndSendToAugManager.
    /// </summary>
    [Header("These are applied immediately at runtime.")]
    public List<Augment> preloadedAugments = new List<Augment>();


    /// <summary>
    /// Emptied at the start of every LoadDataFromWeb, so an earlier update list is dropped before
    /// the new rows are parsed.
    /// </summary>
    [Header("These ones aren't used untill redownloaded.")]
    public List<Augment> updatedAugments = new List<Augment>();


    /// <summary>
    /// Only the first instance loads: it parses the bundled defaults synchronously, then starts the
    /// asynchronous update download.
    /// </summary>
    public void Awake()
    {
        // singleton stuff
        if (Instance == null)
        {
            Instance = this;
            ParseDataFromDiskAndSendToAugManager();

            DownloadUpdatedAugments();
        }
        else
        {
            // A duplicate deactivates its own GameObject, so its loading never runs.
            this.gameObject.SetActive(false);
        }
    }

    #region editor stuff
    /// <summary>
    /// Outside play mode, grabs Instance for editor commands; the scene-name check skips objects
    /// whose scene has no name.
    /// </summary>
    public void OnValidate()
    {
        if (!Application.isPlaying && gameObject.scene.name != null)
            Instance = this;
    }
    public void Reset()
    {
        if (!Application.isPlaying && gameObject.scene.name != null)
            Instance = this;
    }
    [ContextMenu("SelectInstance")]
    public void SelectInstance()
    {
    }

    [ContextMenu("Load DEFAULT Augments from google doc")]
    public void DownloadDefaultAugments()
    {
        StartCoroutine(CoDownloadDefaultAugments());
    }

    /// <summary>
    /// Waits for the download to finish, then re-parses the bundled resource instead of the
    /// downloaded text.
    /// </summary>
    IEnumerator CoDownloadDefaultAugments()
    {
        yield return StartCoroutine(LoadDataFromWeb(true));
        ParseDataFromDiskAndSendToAugManager();
    }

    [ContextMenu("Load Augments from assets_resources__augs.csv")]
    public void ParseDataFromDiskAndSendToAugManager()
    {
        // Replaced rather than cleared, so augments from an earlier parse are not added a second
        // time.
        preloadedAugments = new List<Augment>();
        TextAsset augsCsv = Resources.Load<TextAsset>("augs");
        // The true flag marks rows as hardcoded, so their enabled column is ignored and they go
        // into preloadedAugments.
        fgCSVReader.LoadFromString(augsCsv.text, ReadLineCallbackV1, true);

        for (int i = 0; i < preloadedAugments.Count; i++)
        {
            // Unlike ParseRawData, there is no null check here, so AugManager.Instance must exist
            // before this parser's Awake.
            AugManager.Instance.AddOrUpdate(preloadedAugments[i]);
        }
    }

    [ContextMenu("Load UPDATE Augments google doc")]
    public void DownloadUpdatedAugments()
    {
        StartCoroutine(CoDownloadUpdateAugments());
    }
    IEnumerator CoDownloadUpdateAugments()
    {
        yield return StartCoroutine(LoadDataFromWeb(false));
        // The false flag sends rows to updatedAugments and lets a "false" enabled cell drop a row.
        ParseRawData(lastUpdatedRawData, false);
    }

    public IEnumerator LoadDataFromWeb(bool isDefault = false)
    {
        updatedAugments = new List<Augment>();
        WWW downloader = new WWW(@"https://docs.google.com/spreadsheets/d/SPREADSHEET_ID/export?format=csv");

        // Yielding the WWW object suspends the coroutine until the request completes.
        yield return downloader; //...and wait util the file is actually downloaded.
        if (downloader.progress >= 1.0f)
        {
        }
        // Releases the request's resources after the wait.
        downloader.Dispose();
    }

    #endregion

    public void ParseRawData(string inString, bool isDefault)
    {

        // Runs synchronously, so the chosen list is fully built before the loop below pushes it.
        fgCSVReader.LoadFromString(inString, ReadLineCallbackV1, isDefault);

        if (AugManager.Instance != null)
        {
            // Picks the list that ReadLineCallbackV1 filled for this flag.
            var augList = isDefault ? preloadedAugments : updatedAugments;
            Debug.Log("Parsing raw data Augment data: isDefault=" + isDefault + " count=" + augList.Count);
            foreach (var aug in augList)
            {
                AugManager.Instance.AddOrUpdate(aug);
            }
        }
        else
        {
            Debug.LogError("No AugManager Instance!");
        }


    }


    public void ReadLineCallbackV1(int inLine, List<string> inList, bool isHardcodedDefaultValues)
    {
        // A first cell of "end", in any case, is skipped entirely; the row needs at least one
        // cell.
        if (inList[0].ToLowerInvariant() == "end")
        {
            if (debugEverything)
                Debug.Log("AugParser EOF ");
            return;
        }

        if (debugEverything) Debug.Log("===================Line Begins: " + inList[0]);
        if (debugLines || debugEverything) Debug.Log(string.Format("\n========> Line {0}, {1} column(s)", inLine, inList.Count));

        //Default line
        if (inLine == 1)
        {
            if (debugEverything) Debug.Log(" This is the new default line ");
            defaultValues = CopyList(inList);
        }

        for (int i = 0; i < inList.Count; i++)
        {
            StatsV1 type = (StatsV1)i;
            if (debugEverything) Debug.Log(string.Format("Cell {0}: Type={1}* Value={2}", i, type.ToString(), inList[i]));

            // Casting past spare8 gives an unnamed StatsV1 value, which only shows up in debug
            // output.
            if (inList[i] == string.Empty)
            {
                inList[i] = defaultValues[i];
                if (debugEverything) Debug.Log("Defaulting to line 1 " + defaultValues[i]);
            }
        }

        if (inLine >= 2)
        {
            // Hardcoded rows are always kept; only update rows can be disabled by writing "false"
            // in the enabled column, any case.
            bool shouldAdd = true;
            // hack: isHardcodedDefaultValues means it came from the hardcoded csv rather than an update. lame
            if (!isHardcodedDefaultValues && stringData(StatsV1.isEnabled, inList).ToLowerInvariant() == "false")
            {
                // reason the condition above is here is so you can disable entries by not just deleting them but by deselected "enabled" in the csv
                shouldAdd = false;
            }

            if (shouldAdd)
            {
                Augment parsedAugment = ScriptableObject.CreateInstance<Augment>();

                // Unknown type text logs an error and yields AugType.none rather than throwing.
                parsedAugment.myType = AugEnumExtensions.FromString(AugType.none, stringData(StatsV1.type, inList));
                parsedAugment.canActivate = boolData(StatsV1.canActivate, inList);

                parsedAugment.myName = stringData(StatsV1.name, inList);
                parsedAugment.description = stringData(StatsV1.description, inList);

                // Probability, value and stack cells go through int.Parse, so "2.5" or a
                // still-blank cell throws FormatException and stops the row.
                parsedAugment.ingameLootProbability = intData(StatsV1.lootProbability, inList);
                parsedAugment.smallChestLootProbability = intData(StatsV1.smallChestProbability, inList);
                parsedAugment.medChestLootProbability = intData(StatsV1.mediumChestProbability, inList);
                parsedAugment.largeChestLootProbability = intData(StatsV1.largeChestProbability, inList);
                parsedAugment.unk1ChestLootProbability = intData(StatsV1.unk1ChestProbability, inList);
                parsedAugment.unk2ChestLootProbability = intData(StatsV1.unk2ChestProbability, inList);

                parsedAugment.value = intData(StatsV1.itemValue, inList);
                parsedAugment.defaultStackSize = intData(StatsV1.defaultStackSize, inList);
                parsedAugment.maxStackSize = intData(StatsV1.maxStackSize, inList);

                // These three are parsed as whole numbers even though two are named as
                // multipliers.
                parsedAugment.chamberSizeMultiplier = intData(StatsV1.chamberSize, inList);
                parsedAugment.bulletsBetweenBreachesMultiplier = intData(StatsV1.bulletsBeforeBreach, inList);
                parsedAugment.extraTimeSeconds = intData(StatsV1.extraTime, inList);

                // Float cells parse with the invariant culture, so "1.5" means one and a half even
                // on a device whose locale uses a comma.
                parsedAugment.reloadSpeedMultiplier = floatData(StatsV1.reloadSpeed, inList);
                parsedAugment.zoomMaxMultiplier = floatData(StatsV1.zoomMax, inList);
                parsedAugment.stabilityMultiplier = floatData(StatsV1.stability, inList);
                parsedAugment.accuracyMultiplier = floatData(StatsV1.accuracy, inList);
                parsedAugment.rangeMultiplier = floatData(StatsV1.range, inList);
                parsedAugment.damageMultiplier = floatData(StatsV1.damage, inList);
                parsedAugment.speedMultiplier = floatData(StatsV1.fireSpeed, inList);
                parsedAugment.silenceMultiplier = floatData(StatsV1.silenceMultiplier, inList);
                parsedAugment.broadcastSpotter = boolData(StatsV1.enableSpotter, inList);
                parsedAugment.broadcastXray = boolData(StatsV1.enableXRay, inList);
                parsedAugment.crateTimeMinutes = intData(StatsV1.crateTime, inList);


                // Marks which source produced the augment before UpdateName runs on the filled
                // fields.
                parsedAugment.isUpdatedVersion = !isHardcodedDefaultValues;
                parsedAugment.UpdateName();

                // The same flag chooses the list ParseRawData later hands to AugManager.
                if (isHardcodedDefaultValues)
                    preloadedAugments.Add(parsedAugment);
                else
                    updatedAugments.Add(parsedAugment);
            }
            else
            {
                if (debugEverything) Debug.Log(" Skipping line - not enabled ");
            }
        }
    }

    public List<string> CopyList(List<string> inList)
    {
        List<string> newList = new List<string>();
        for (int i = 0; i < inList.Count; i++)
        {
            newList.Add(inList[i]);
        }
        return newList;
    }

    public bool boolData(StatsV1 inStat, List<string> inList)
    {
        if (debugEverything) Debug.Log("Bool " + inStat + "(" + (int)inStat + ") | " + inList[(int)inStat]);
        var str = stringData(inStat, inList);
        // Only case-insensitive "true" counts; "yes", "1" or a blank cell gives false.
        return str.ToLowerInvariant() == "true";
    }

    public int intData(StatsV1 inStat, List<string> inList)
    {
        if (debugEverything) Debug.Log("Int " + inStat + "(" + (int)inStat + ") | " + inList[(int)inStat]);
        var str = stringData(inStat, inList);
        // Invariant culture keeps parsing independent of the device locale; a non-integer string
        // throws.
        return int.Parse(str, CultureInfo.InvariantCulture);
    }

    public float floatData(StatsV1 inStat, List<string> inList)
    {
        if (debugEverything) Debug.Log("Float " + inStat + "(" + (int)inStat + ") | " + inList[(int)inStat]);
        var str = stringData(inStat, inList);
        // Same rule as intData; for example "0.75" becomes 0.75f and "abc" throws FormatException.
        return float.Parse(str, CultureInfo.InvariantCulture);
    }

    public string stringData(StatsV1 inStat, List<string> inList)
    {
        int columnIndex = (int)inStat;
        // No bounds check: a row shorter than the requested column throws
        // ArgumentOutOfRangeException.
        return inList[columnIndex];
    }
}
public static class AugEnumExtensions
{
    /// <summary>
    /// Counts every declared AugType value, none and COUNT included; the receiver value is not
    /// used.
    /// </summary>
    public static int Length(this AugType inType)
    {
        return System.Enum.GetValues(typeof(AugType)).Length;
    }

    // these sprite names are hardcoded manually
    public static string GetSpriteName(this AugType val)
    {
        // For example AugType.none gives "aug_none_PSD"; iconName gives "aug_none_icon_PSD".
        return "aug_" + val.ToString().ToLowerInvariant() + "_PSD";
    }

    public static string iconName(this AugType val)
    {
        return "aug_" + val.ToString().ToLowerInvariant() + "_icon_PSD";
    }

    public static AugType FromString(this AugType inType, string inString)
    {
        // Walks ordinals below COUNT and compares lowercased names, so "NONE" and "none" both
        // match AugType.none.
        for (int i = 0; i < (int)AugType.COUNT; i++)
        {
            AugType type = (AugType)i;
            if( type.ToString().ToLowerInvariant() == inString.ToLowerInvariant())
            {
                return type;
            }
        }
        // Falls through when no name matches, logging and returning none so the row still parses.
        Debug.LogError(" AugParser: Unknown AugType: " + inString);
        return AugType.none;
    }
}
