/*
 * A single persistent in-game debug console. It captures Unity log messages into a bounded list,
 * keeps a rolling framerate, and draws an immediate-mode GUI of log lines and debug buttons.
 * HandleLogCallback runs while the component is enabled. It fills LogData and tracks repeated
 * messages, and xOnGUI reads that list and those counters when drawing. While the console is
 * hidden, Update watches taps for a sixteen-digit screen-band code that sets IsVisible. The button
 * panel drives the selection, camera, level, reward and frame-rate managers, and subMenu picks
 * which third column of buttons appears.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Collections;
using System.IO;

public class DebugLogger : MonoBehaviour
{
    /// <summary>
    /// Singleton reference, claimed in Awake by the first instance; forceOpen reaches the console
    /// through it.
    /// </summary>
    public static DebugLogger Instance = null;

    /// <summary>
    /// Whether the button panel under the top-right Debug/HIDE button is expanded; that button
    /// flips it.
    /// </summary>
    [Header("Debug (Readonly)")]
    public bool showingButtons = false;
    /// <summary>
    /// Supplies start visibility, font size, line spacing, the stored-line limit, the repeat
    /// cut-off and whether Close only hides.
    /// </summary>
    public LoggerSettings currentSettings = new LoggerSettings();
    /// <summary>
    /// Gates drawing in xOnGUI and, inversely, the tap-code check in Update, which only reads taps
    /// while this is false.
    /// </summary>
    public bool IsVisible = false;
    /// <summary>
    /// When true, xOnGUI draws the stored log lines; capture into LogData happens regardless.
    /// </summary>
    public bool logToggle = false;
    /// <summary>
    /// When true, col moves every button column a further 330 pixels left; the Move button flips
    /// it.
    /// </summary>
    public bool xPositionToggle = true;
    /// <summary>
    /// Passed to SelectableManager.SetLargeCam each time the Big Cam button flips it.
    /// </summary>
    public bool bigCameraToggle = false;
    /// <summary>
    /// Text of the last message that passed the repeat check in HandleLogCallback.
    /// </summary>
    public string lastMessage = string.Empty;
    /// <summary>
    /// Consecutive repeats of lastMessage: 0 for its first occurrence, 1 for the first repeat, and
    /// so on.
    /// </summary>
    public int repeatedMessageCounter = 0;
    /// <summary>
    /// Captured log entries, oldest first, trimmed to currentSettings.MaxLinesVisible.
    /// </summary>
    public List<LogStorage> LogData = new List<LogStorage>();
    /// <summary>
    /// Chooses the third button column: 0 none, 1 settings, 2 logging, 3 camera, 4 level, 5 time.
    /// </summary>
    public int subMenu = 0;
    public static bool ignoreNextClick = false;
    /// <summary>
    /// Together with targetingMessageID, marks which log line shows its stack trace beneath it; -1
    /// means none.
    /// </summary>
    bool targetingMessage = false;
    int targetingMessageID = -1;
    /// <summary>
    /// Frames per second from CalculateFramerate, shown on the time-scale button.
    /// </summary>
    public float lastKnownFramerate = 0.0f;
    /// <summary>
    /// The latest tap digits, at most 16, matched against the unlock code in Update.
    /// </summary>
    string buttonString = string.Empty;
    public static bool ignoreNextFireEvent;

    /// <summary>
    /// Size of the sliding window in CalculateFramerate; the summed frame times are divided by this
    /// value.
    /// </summary>
    public int framesToAverage = 10;
    /// <summary>
    /// Unscaled frame times, oldest first, trimmed to framesToAverage entries.
    /// </summary>
    public List<float> deltaTimes = new List<float>();
    Texture2D lastScreenieTexture;

    void Awake()
    {
        // The first logger to wake claims the singleton. Any later one deactivates its GameObject
        // and returns before touching persistence or visibility.
        if (Instance == null)
        {
            Instance = this;
        }
        else
        {
            gameObject.SetActive(false);
            return;
        }

        // DontDestroyOnLoad acts on root objects. When the logger has a parent, the parent is kept
        // across scene loads and the logger goes with it.
        if (transform.parent != null)
        {
            DontDestroyOnLoad(transform.parent.gameObject);
        }
        else
        {
            DontDestroyOnLoad(gameObject);
        }

        // Start hidden if the settings say so; the tap code or forceOpen can show the console
        // later.
        IsVisible = !currentSettings.StartHidden;
        Instance = this;
        
    }

    void OnEnable()
    {
        // Log capture follows the component's enabled state, so disabling it, as Close can, stops
        // capture.
        RegisterLogCallback();
    }

    void OnDisable()
    {
        UnlinkLogCallback();
    }

    void RegisterLogCallback()
    {
        Application.logMessageReceived += HandleLogCallback;
    }

    void UnlinkLogCallback()
    {
        // Only the singleton unsubscribes here.
        if (Instance != this)
        {
            return;
        }
        Application.logMessageReceived -= HandleLogCallback;
    }

    /// <summary>
    /// Filters runs of identical messages and stores the rest. A message equal to lastMessage
    /// raises repeatedMessageCounter, and any other message resets it to 0. A message is stored
    /// only while the counter is below RepeatedMessageCutOff. With a cut-off of 3, four identical
    /// messages in a row give counters 0, 1, 2 and 3. The first three are stored, the fourth is
    /// dropped, and xOnGUI then shows the clamp banner.
    /// </summary>
    void HandleLogCallback(string inCondition, string inStackTrace, LogType inType)
    {
        if (lastMessage == inCondition)
        {
            repeatedMessageCounter++;
        }
        else
        {
            repeatedMessageCounter = 0;
        }

        if (repeatedMessageCounter < currentSettings.RepeatedMessageCutOff)
        {
            // A new stored line can shift indices, so any expanded stack trace is collapsed.
            targetingMessage = false;
            targetingMessageID = -1;

            // IndexOf equal to 0 means the text starts with "Editor:". Such messages are not
            // stored but still become lastMessage.
            if (inCondition.IndexOf("Editor:") != 0)
            {
                LogData.Add(new LogStorage(inCondition, inType, inStackTrace));
            }
            // At most one entry is added per call, so removing the oldest keeps the list at
            // MaxLinesVisible entries.
            if (LogData.Count > currentSettings.MaxLinesVisible)
            {
                LogData.RemoveAt(0);
            }

            // lastMessage only changes below the cut-off. Once clamped, further copies keep
            // raising the counter until a different message resets it.
            lastMessage = inCondition;
        }
    }

    /// <summary>
    /// Called when a log line is clicked; the next draw shows that line's stack trace below it.
    /// </summary>
    private void targetMessage(int inIndex)
    {
        targetingMessage = true;
        targetingMessageID = inIndex;
    }

    void Update()
    {
        // The framerate is sampled every frame, whether or not the console is visible.
        CalculateFramerate();

        // Taps are decoded only while the console is hidden.
        if (IsVisible)
        {
            return;
        }

        // Secret tap code
        if (Input.GetMouseButtonUp(0))
        {
            // Maps a released click or tap to one of four digits by screen band. quarterRow is
            // true only for x strictly between half and three quarters of the width. halfRow is
            // true only for y strictly between half and three quarters of the height, measured
            // from the bottom as Unity mouse coordinates are. Every other position leaves the flag
            // false.
            float screenWidth = Screen.width;
            float screenHeight = Screen.height;

            float posX = Input.mousePosition.x;
            float posY = Input.mousePosition.y;

            bool quarterRow = false;
            bool halfRow = false;
            if (posX > screenWidth * 0.5f && posX < screenWidth * 0.75f) { quarterRow = true; }

            if (posX > screenWidth * 0.75f && posX < screenWidth * 1.0f) { quarterRow = false; }
            
            if (posY > screenHeight * 0.75f && posY < screenHeight * 1.0f) { halfRow = false; }

            if (posY > screenHeight * 0.5f && posY < screenHeight * 0.75f) { halfRow = true; }
            
            
            

            // Digit 1 means quarterRow alone, 3 both bands, 4 halfRow alone and 2 neither. On a
            // 1000 by 800 screen, a tap at (600, 700) sets only quarterRow and adds 1. A tap at
            // (100, 100) adds 2.
            if ((!halfRow && quarterRow)) { buttonString += "1"; }
            if ((!halfRow && !quarterRow)) { buttonString += "2"; }
            if ((halfRow && quarterRow)) { buttonString += "3"; }
            if ((halfRow && !quarterRow)) { buttonString += "4"; }
            

            // Dropping the oldest digit keeps only the last 16 taps, so the code still matches
            // however many stray taps came before it.
            while (buttonString.Length > 16)
            {
                buttonString = buttonString.Remove(0, 1);
            }

            // A full match opens the console and clears the buffer so the next sequence starts
            // fresh.
            if (buttonString == "1234223432344234")
            {
                IsVisible = true;
                buttonString = string.Empty;
            }
        }
    }

    /// <summary>
    /// Keeps a sliding window of unscaled frame times, so time-scale changes do not affect it. The
    /// inverse of their mean is stored in lastKnownFramerate.
    /// </summary>
    public void CalculateFramerate()
    {
        deltaTimes.Add(Time.unscaledDeltaTime);

        // This is a loop, so lowering framesToAverage at runtime trims several entries in one
        // call.
        while (deltaTimes.Count > framesToAverage)
        {
            deltaTimes.RemoveAt(0);
        }

        float totalTime = 0f;
        foreach (float deltaTime in deltaTimes)
        {
            totalTime += deltaTime;
        }

        // The sum is divided by framesToAverage rather than the sample count. Ten samples of 0.02
        // s sum to 0.2, divide to 0.02 and give 50 frames per second.
        totalTime /= framesToAverage;

        // A zero mean, such as when every sample is 0, would divide by zero. It is replaced by 1,
        // which reports 1 frame per second.
        if (totalTime == 0.0f)
        {
            totalTime = 1.0f;
        }

        lastKnownFramerate = 1.0f / totalTime;
    }

    /// <summary>
    /// Draws the visible console with immediate-mode GUI: the log list when logToggle is set, the
    /// repeat banner, then the button panel placed with col and row. Every element is rebuilt on
    /// each call. A click is handled inside the if that draws its button.
    /// </summary>
    void xOnGUI()
    {
        if (!IsVisible)
        {
            return;
        }

        // style keeps GUIStyle defaults apart from font size and draws the under-layer copy of
        // each line; textStyle carries the per-line colour.
        GUIStyle style = new GUIStyle();
        style.fontSize = currentSettings.FontSize;

        GUIStyle textStyle = new GUIStyle();
        textStyle.fontSize = currentSettings.FontSize;
        textStyle.normal.textColor = Color.white;

        // Copies the skin's button style so buttons keep their look, with a fixed font size of 20.
        GUIStyle myButtonStyle = new GUIStyle("button");
        myButtonStyle.fontSize = 20;

        // Lines start below the top-right button area, LabelSpacing plus 80 pixels down.
        float beginningY = currentSettings.LabelSpacing + 60;
        textStyle.normal.textColor = Color.blue;
        beginningY += 20;

        if (logToggle)
        {
            if (LogData.Count > 0)
            {
                for (int i = 0; i < LogData.Count; i++)
                {
                    var messageString = LogData[i].StringType.ToString() + " " + LogData[i].VisibleString;

                    // Alternating ** and xx prefixes tell adjacent lines apart.
                    if (i % 2 == 0)
                    {
                        messageString = "** " + messageString;
                    }
                    else
                    {
                        messageString = "xx " + messageString;
                    }

                    // The text is measured with the skin's default style so each rect fits its
                    // line exactly.
                    var extent = GUI.skin.GetStyle(string.Empty).CalcSize(new GUIContent(messageString));

                    // Each line is drawn twice as a text-only button: once with style at (10, y)
                    // and once with the coloured textStyle one pixel right and down. Clicking
                    // either copy expands that line.
                    Rect blackbox = new Rect(10, beginningY, extent.x, extent.y);
                    Rect messageRect = new Rect(11, beginningY + 1, extent.x, extent.y);

                    // The next line starts below this one plus LabelSpacing.
                    beginningY += extent.y + currentSettings.LabelSpacing;

                    // Errors, exceptions, asserts and warnings get fixed colours; other types
                    // alternate between two pale blues by row.
                    switch (LogData[i].StringType)
                    {
                        default:
                            textStyle.normal.textColor = i % 2 == 0 ? new Color(0.8f, 0.8f, 1.0f) : new Color(0.9f, 0.9f, 1.0f);
                            break;
                        case LogType.Error:
                            textStyle.normal.textColor = Color.red;
                            break;
                        case LogType.Exception:
                            textStyle.normal.textColor = Color.cyan;
                            break;
                        case LogType.Assert:
                            textStyle.normal.textColor = Color.green;
                            break;
                        case LogType.Warning:
                            textStyle.normal.textColor = Color.yellow;
                            break;
                    }

                    if (GUI.Button(blackbox, messageString, style))
                    {
                        targetMessage(i);
                    }
                    if (GUI.Button(messageRect, messageString, textStyle))
                    {
                        targetMessage(i);
                    }

                    // The expanded stack trace is drawn right below its line and advances
                    // beginningY, pushing later lines down.
                    if (targetingMessage && targetingMessageID == i)
                    {
                        messageString = LogData[i].StackTrace;

                        extent = GUI.skin.GetStyle(string.Empty).CalcSize(new GUIContent(messageString));
                        blackbox = new Rect(10, beginningY, extent.x, extent.y);
                        messageRect = new Rect(11, beginningY + 1, extent.x, extent.y);

                        beginningY += extent.y + currentSettings.LabelSpacing;

                        textStyle.normal.textColor = new Color(0.8f, 0.8f, 1.0f);

                        GUI.Label(blackbox, messageString, style);
                        GUI.Label(messageRect, messageString, textStyle);
                    }
                }
            }
        }

        // Shown while the counter is at or past the cut-off, which lasts until a different message
        // arrives or Log Clear resets it.
        if (repeatedMessageCounter >= currentSettings.RepeatedMessageCutOff)
        {
            string messageString = "Repeated message clamped! x " + currentSettings.RepeatedMessageCutOff;

            textStyle.normal.textColor = new Color(0.6f, 01.0f, 1.0f);

            var messageExtent = GUI.skin.GetStyle(string.Empty).CalcSize(new GUIContent(messageString));

            // The banner spans the screen width less the side margins.
            Rect messageBG = new Rect(10, beginningY, Screen.width - 20, messageExtent.y);
            Rect messageRect = new Rect(11, beginningY + 1, Screen.width - 29, messageExtent.y);

            beginningY += messageExtent.y + currentSettings.LabelSpacing;

            GUI.Label(messageBG, messageString, style);
            GUI.Label(messageRect, messageString, textStyle);
        }

        // Panel button size. col spaces columns 180 pixels apart, leaving 10 pixels between
        // 170-pixel buttons. row spaces rows 30 apart for 26-pixel buttons.
        int buttonWidthInPixels = 170;
        int buttonHeightInPixels = 26;
        string showHideString = showingButtons ? "HIDE" : "Debug";

        {
            // Top-right toggle for the panel, twice as tall on screens at least 1080 pixels high.
            if (GUI.Button(
                new Rect(Screen.width - buttonWidthInPixels, 0, buttonWidthInPixels, Screen.height >= 1080 ? buttonHeightInPixels * 2 : buttonHeightInPixels),
                showHideString,
                myButtonStyle))
            {
                Fix();
                showingButtons = !showingButtons;
                UnFix();
            }
        }
        if (showingButtons)
        {
            // Column 0 holds the selection controls; this label names the current selection or
            // prompts to pick one.
            string selText = SelectableManager.Instance.current == null ? "Hit Next/Prev to start" : "Selected: " + SelectableManager.Instance.current.ToString();
            if (GUI.Button(
                new Rect(col(0), row(0), buttonWidthInPixels, buttonHeightInPixels),
                selText,
                style))
            {
                Fix();
                UnFix();
            }

            // PREV and NEXT each take half the button width, side by side on row 1.
            if (GUI.Button(
                new Rect(col(0), row(1), buttonWidthInPixels * 0.5f, buttonHeightInPixels),
                "PREV",
                myButtonStyle))
            {
                Fix();
                SelectableManager.Instance.PreviousSelection();
                UnFix();
            }

            if (GUI.Button(
                new Rect(col(0) + (buttonWidthInPixels * 0.5f), row(1), buttonWidthInPixels * 0.5f, buttonHeightInPixels),
                "NEXT",
                myButtonStyle))
            {
                Fix();
                SelectableManager.Instance.NextSelection();
                UnFix();
            }

            // Zoom and command buttons act on the current selection, so they are only drawn while
            // one exists.
            if (SelectableManager.Instance.current != null)
            {
                if (GUI.Button(
                    new Rect(col(0), row(2), buttonWidthInPixels * 0.5f, buttonHeightInPixels),
                    "Zoom-",
                    myButtonStyle))
                {
                    Fix();
                    SelectableManager.Instance.ZoomOut();
                    UnFix();
                }

                if (GUI.Button(
                    new Rect(col(0) + (buttonWidthInPixels * 0.5f), row(2), buttonWidthInPixels * 0.5f, buttonHeightInPixels),
                    "Zoom+",
                    myButtonStyle))
                {
                    SelectableManager.Instance.ZoomIn();
                }

                // One button per command name, from row 3 downward.
                for (int i = 0; i < SelectableManager.Instance.commandList.Count; ++i)
                {
                    if (GUI.Button(new Rect(col(0), row(3 + i), buttonWidthInPixels, buttonHeightInPixels),
                        SelectableManager.Instance.commandList[i] + "()",
                        myButtonStyle))
                    {
                        Fix();
                        // MonoBehaviour.Invoke calls the named method on the selected component
                        // after 0.01 seconds, so each entry must match a method name on it.
                        SelectableManager.Instance.current.Invoke(SelectableManager.Instance.commandList[i], 0.01f);
                        UnFix();
                    }
                }
            }
            
            // With AllowReopen the console is only hidden, and Update keeps watching for the tap
            // code. Otherwise the component is disabled, which stops Update and, through
            // OnDisable, log capture.
            if (GUI.Button(new Rect(col(1), row(2), buttonWidthInPixels, buttonHeightInPixels), "Close", myButtonStyle))
            {
                Fix();
                if (currentSettings.AllowReopen)
                {
                    IsVisible = false;
                }
                else
                {
                    this.enabled = false;
                }
                UnFix();
            }

            if (GUI.Button(new Rect(col(1), row(3), buttonWidthInPixels, buttonHeightInPixels), "Move", myButtonStyle))
            {
                Fix();
                xPositionToggle = !xPositionToggle;
                UnFix();
            }

            // These buttons each open one third-column menu by setting subMenu; the menus follow
            // further down.
            if (GUI.Button(new Rect(col(1), row(4), buttonWidthInPixels, buttonHeightInPixels), "<-SETTINGS", myButtonStyle))
            {
                Fix();
                subMenu = 1;
                UnFix();
            }
            if (GUI.Button(new Rect(col(1), row(5), buttonWidthInPixels, buttonHeightInPixels), "<-LOGGING", myButtonStyle))
            {
                Fix();
                subMenu = 2;
                UnFix();
            }

            if (GUI.Button(new Rect(col(1), row(6), buttonWidthInPixels, buttonHeightInPixels), "<-CAM MODE", myButtonStyle))
            {
                Fix();
                subMenu = 3;
                UnFix();
            }

            if (GUI.Button(new Rect(col(1), row(7), buttonWidthInPixels, buttonHeightInPixels), "<-LEVEL", myButtonStyle))
            {
                Fix();
                subMenu = 4;
                UnFix();
            }

            if (GUI.Button(new Rect(col(1), row(8), buttonWidthInPixels, buttonHeightInPixels), "<-TIME", myButtonStyle))
            {
                Fix();
                subMenu = 5;
                UnFix();
            }

            if (GUI.Button(new Rect(col(1), row(9), buttonWidthInPixels, buttonHeightInPixels), "Big Cam", myButtonStyle))
            {
                Fix();
                // Flips the stored flag and passes it on so the selection camera size follows it.
                bigCameraToggle = !bigCameraToggle;
                SelectableManager.Instance.SetLargeCam(bigCameraToggle);
                UnFix();
            }

            // The label shows the time scale and framerate. Clicking XORs the Water layer bit into
            // the active camera's culling mask, so each click hides or shows that layer.
            if (GUI.Button(new Rect(col(1), row(10), buttonWidthInPixels, buttonHeightInPixels), "T:"+ Time.timeScale + "FPS: " + lastKnownFramerate.ToString("0.00"), myButtonStyle))
            {
                Fix();

                CameraManager.Instance.activeCamera.cullingMask ^= 1 << LayerMask.NameToLayer("Water");
                

                UnFix();
            }

            if (GUI.Button(new Rect(col(1), row(12), buttonWidthInPixels, buttonHeightInPixels), " DUMP ", myButtonStyle))
            {
                Fix();
                // Logs the stored last-played world ID, which PlayerPrefs.GetInt reports as 0 when
                // no value is stored.
                Debug.Log("last loaded level (playerprefs) " + PlayerPrefs.GetInt("LastPlayedWorldID"));
                UnFix();

                FunFunction();
            }

            // Flips IngameCamera's static instantKills flag; the label shows its current state.
            if (GUI.Button(new Rect(col(1), row(13), buttonWidthInPixels, buttonHeightInPixels), "Instant Kills " + (IngameCamera.instantKills ? "ON" : "OFF"), myButtonStyle))
            {
                IngameCamera.instantKills = !IngameCamera.instantKills;
            }


            // The X button returns subMenu to 0 and is drawn only while a menu is open.
            if (subMenu != 0)
            if (GUI.Button(new Rect(col(2), row(1), buttonWidthInPixels, buttonHeightInPixels), "  X  ", myButtonStyle))
            {
                Fix();
                subMenu = 0;
                UnFix();
            }

            if (subMenu == 1)
            {
                if (GUI.Button(new Rect(col(2), row(3), buttonWidthInPixels, buttonHeightInPixels), "Clear Cache", myButtonStyle))
                {
                    Fix();
                    // Both reset actions turn the log list on so their confirmation message is
                    // visible.
                    Caching.ClearCache();
                    logToggle = true;
                    Debug.Log("CACHE CLEARED - RESTART NOW");
                    UnFix();
                }

                if (GUI.Button(new Rect(col(2), row(4), buttonWidthInPixels, buttonHeightInPixels), "Clear SETTINGS", myButtonStyle))
                {
                    Fix();
                    // Deletes every PlayerPrefs key and writes the change to storage at once.
                    PlayerPrefs.DeleteAll();
                    PlayerPrefs.Save();
                    logToggle = true;
                    Debug.Log("SETTINGS WIPED - RESTART NOW");
                    UnFix();
                }
            }

            if (subMenu == 2)
            {
                if (GUI.Button(new Rect(col(2), row(3), buttonWidthInPixels, buttonHeightInPixels), "Show Logs", myButtonStyle))
                {
                    Fix();
                    logToggle = !logToggle;
                    UnFix();
                }
                // Empties the list and resets the repeat counter and stack-trace expansion, which
                // also hides the clamp banner.
                if (GUI.Button(new Rect(col(2), row(4), buttonWidthInPixels, buttonHeightInPixels), "Log Clear", myButtonStyle))
                {
                    Fix();
                    LogData.Clear();
                    repeatedMessageCounter = 0;
                    targetingMessage = false;
                    UnFix();
                }
            }

            if (subMenu == 3)
            {
                if (GUI.Button(new Rect(col(2), row(3), buttonWidthInPixels, buttonHeightInPixels), "Random Focus", myButtonStyle))
                {
                    Fix();
                    // Camera behaviours need a running game; outside one, ForceMessage shows a
                    // notice in the log list instead.
                    if (GameState.anyInGame)
                    {
                        CameraManager.Instance.sel_DoRandomBehaviour();
                    }
                    else
                    {
                        ForceMessage(" Not ingame... be ingame ");
                    }
                    UnFix();
                }

                if (GUI.Button(new Rect(col(2), row(4), buttonWidthInPixels, buttonHeightInPixels), "Shooting", myButtonStyle))
                {
                    Fix();
                    if (GameState.anyInGame)
                    {
                        CameraManager.Instance.sel_DoIngameBehaviour();
                    }
                    else
                    {
                        ForceMessage(" Not ingame... be ingame ");
                    }
                    UnFix();
                }
            }

            if (subMenu == 4)
            {
                // Level actions are only offered in game; otherwise a NOT IN GAME button takes
                // their place.
                if (GameState.anyInGame)
                {
                    if (GUI.Button(new Rect(col(2), row(3), buttonWidthInPixels, buttonHeightInPixels), "COMPLETE", myButtonStyle))
                    {
                        Fix();
                        LevelManager.Instance.InitLevelPassed();
                        UnFix();
                    }

                    if (GUI.Button(new Rect(col(2), row(4), buttonWidthInPixels, buttonHeightInPixels), "FAIL", myButtonStyle))
                    {
                        Fix();
                        LevelManager.Instance.InitLevelFailed("U DID A DEBUG");
                        UnFix();
                    }

                    if (GUI.Button(new Rect(col(2), row(5), buttonWidthInPixels, buttonHeightInPixels), "EXIT", myButtonStyle))
                    {
                        Fix();
                        MenuManager.ReturnFromGame();
                        UnFix();
                    }
                }
                else if (GUI.Button(new Rect(col(2), row(3), buttonWidthInPixels, buttonHeightInPixels), "NOT IN GAME", myButtonStyle))
                {
                    Fix();
                    UnFix();
                }
            }

            if (subMenu == 5)
            {
                if (GUI.Button(new Rect(col(2), row(3), buttonWidthInPixels, buttonHeightInPixels), "NO FPS TARG", myButtonStyle))
                {
                    Fix();
                    // The frame-rate presets write Application.targetFrameRate directly.
                    Application.targetFrameRate = 0;
                    UnFix();
                }

                if (GUI.Button(new Rect(col(2), row(4), buttonWidthInPixels, buttonHeightInPixels), "20 FPS", myButtonStyle))
                {
                    Fix();
                    Application.targetFrameRate = 20;
                    UnFix();
                }

                if (GUI.Button(new Rect(col(2), row(5), buttonWidthInPixels, buttonHeightInPixels), "30 FPS", myButtonStyle))
                {
                    Fix();
                    Application.targetFrameRate = 30;
                    UnFix();
                }

                if (GUI.Button(new Rect(col(2), row(6), buttonWidthInPixels, buttonHeightInPixels), "60 FPS", myButtonStyle))
                {
                    Fix();
                    Application.targetFrameRate = 60;
                    UnFix();
                }

                if (GUI.Button(new Rect(col(2), row(7), buttonWidthInPixels, buttonHeightInPixels), "120 FPS", myButtonStyle))
                {
                    Fix();
                    Application.targetFrameRate = 120;
                    UnFix();
                }

                if (GUI.Button(new Rect(col(2), row(8), buttonWidthInPixels, buttonHeightInPixels), "+Day", myButtonStyle))
                {
                    // Calls AdvanceDays with +1 here and -1 for the button below.
                    RewardManager.Instance.AdvanceDays(1);
                }

                if (GUI.Button(new Rect(col(2), row(9), buttonWidthInPixels, buttonHeightInPixels), "-Day", myButtonStyle))
                {
                    RewardManager.Instance.AdvanceDays(-1);
                }
            }
        }
    }

    /// <summary>
    /// Turns the log list on and logs the text, which reaches LogData through HandleLogCallback
    /// like any other message.
    /// </summary>
    public void ForceMessage(string inMessage)
    {
        logToggle = true;
        Debug.Log(inMessage);
    }

    /// <summary>
    /// Left edge of button column id. On a 1920-pixel screen, column 0 is at 1920 - 20 - 180 =
    /// 1720, or 1390 after the 330-pixel shift. Each further column sits 180 pixels left of the
    /// previous one.
    /// </summary>
    public int col(int id)
    {
        int result = Screen.width - 20 - ((id + 1) * 180);

        if (xPositionToggle)
        {
            result -= 330;
        }

        return result;
    }

    /// <summary>
    /// Top edge of button row id, 30 pixels per row from y = 20; row 3 is at 110.
    /// </summary>
    public int row(int id)
    {
        return 20 + (id * 30);
    }

    IEnumerator doScreenie()
    {
        yield return new WaitForEndOfFrame();
        lastScreenieTexture = new Texture2D(Screen.width, Screen.height, TextureFormat.RGB24, false);
        lastScreenieTexture.ReadPixels(new Rect(0.0f, 0, Screen.width, Screen.height), 0, 0);
        lastScreenieTexture.Apply();

        byte[] bytesies = lastScreenieTexture.EncodeToPNG();
        File.WriteAllBytes("/mnt/sdcard/DCIM/Images/" + "DebugLogger_" + Random.value.ToString("F4") + ".png", bytesies);
        Debug.Log("Screenie Attempted...");
    }

    /// <summary>
    /// Static entry point that shows the console if a logger instance exists; Unity's object bool
    /// test also rejects a destroyed instance.
    /// </summary>
    public static void forceOpen()
    {
        if (Instance)
        {
            Instance.IsVisible = true;
        }
    }

    public void Fix()
    {
    }

    public void UnFix()
    {
    }
    
    /// <summary>
    /// Waits 0.1 seconds of scaled time, then lets UICamera process events again.
    /// </summary>
    public IEnumerator coUnIgnore()
    {
        yield return new WaitForSeconds(0.1f);

        UICamera.ignoreAllEvents = false;

        yield return null;
    }

    /// <summary>
    /// Both calls add to the same list instance, so this logs " fiddle 2".
    /// </summary>
    public void FunFunction()
    {
        List<string> lol = new List<string>();
        FiddleWithIt(lol);
        FiddleWithIt(lol);
        Debug.Log(" fiddle " + lol.Count);
    }

    public void FiddleWithIt(List<string> inValue)
    {
        inValue.Add("lol");
    }
}
