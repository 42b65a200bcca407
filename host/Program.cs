/*
 * The start: does the engine's part for the game's scripts. It registers the build scenes that
 * Scenes.cs builds in code, loads scene 0, runs the frame loop and takes typed commands from
 * standard input, one a line (see Help). Log lines go to standard error; `screen` and the
 * answers of the commands go to standard output.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using UnityEngine;

/// <summary>Runs the game and answers typed commands.</summary>
public static class GameHost
{
    /// <summary>The length of one frame, in unscaled seconds.</summary>
    public const float FrameTime = 1f / 30f;

    public const string Help =
        "commands: wait SECONDS | click NAME | press NAME | release NAME | drag DX DY | zoom DELTA | slide NAME VALUE | key KEYCODE | tap X Y | screen | log [N] | quit";

    static readonly List<string> log = new List<string>();

    /// <summary>The static fields of the scripts and plug-ins as they were before the first start.</summary>
    static class Statics
    {
        static List<KeyValuePair<System.Reflection.FieldInfo, object>> first;

        static IEnumerable<System.Reflection.FieldInfo> Fields()
        {
            IEnumerable<Type> types = typeof(MenuManager).Assembly.GetTypes().Concat(typeof(UICamera).Assembly.GetTypes()
                .Where(t => t.Namespace == null || !t.Namespace.StartsWith("UnityEngine") || t.Namespace == "UnityEngine.Advertisements" || t.Namespace == "UnityEngine.SocialPlatforms"));
            return types.Where(t => !t.ContainsGenericParameters).SelectMany(t => t.GetFields(System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.DeclaredOnly))
                .Where(f => !f.IsLiteral && !f.IsInitOnly);
        }

        static object Copy(object value)
        {
            if (value is System.Collections.IList list && !(value is Array)) { System.Collections.IList c = (System.Collections.IList)Activator.CreateInstance(value.GetType()); foreach (object o in list) c.Add(o); return c; }
            if (value is System.Collections.IDictionary dict) { System.Collections.IDictionary c = (System.Collections.IDictionary)Activator.CreateInstance(value.GetType()); foreach (System.Collections.DictionaryEntry e in dict) c[e.Key] = e.Value; return c; }
            return value;
        }

        public static void Restore()
        {
            if (first == null) { first = Fields().Select(f => new KeyValuePair<System.Reflection.FieldInfo, object>(f, Copy(f.GetValue(null)))).ToList(); return; }
            foreach (KeyValuePair<System.Reflection.FieldInfo, object> pair in first) pair.Key.SetValue(null, Copy(pair.Value));
        }
    }

    /// <summary>Remembers the scripts' static fields as they are now, as the first values that each
    /// start puts back (the first start does this itself).</summary>
    public static void KeepFirstStatics() { Statics.Restore(); }

    /// <summary>Builds the scenes and boots the game from scene 0, as a fresh start of the program
    /// would: the scripts' static fields are put back to their first values.</summary>
    public static void Start()
    {
        Engine.Reset();
        Statics.Restore();
        UnityEngine.Random.InitState(1);
        Application.quitRequested = false;
        Application.logMessageReceived -= Record;
        Application.logMessageReceived += Record;
        Scenes.Register();
        UnityEngine.SceneManagement.SceneManager.LoadScene(0);
        Frames(3);
    }

    static void Record(string text, string stack, LogType type)
    {
        log.Add(type == LogType.Log ? text : type + ": " + text);
        if (log.Count > 5000) log.RemoveRange(0, 1000);
    }

    /// <summary>The last log lines.</summary>
    public static IEnumerable<string> LastLog(int count) { return log.Skip(Math.Max(0, log.Count - count)); }

    static void Frames(int count) { for (int i = 0; i < count; i++) Engine.Step(FrameTime); }

    /// <summary>Runs frames for the given unscaled seconds.</summary>
    public static void Wait(float seconds)
    {
        int frames = Mathf.Max(1, Mathf.CeilToInt(seconds / FrameTime));
        for (int i = 0; i < frames && !Application.quitRequested; i++) Engine.Step(FrameTime);
    }

    /// <summary>Carries out one command and returns what it prints.</summary>
    public static string Execute(string line)
    {
        string[] parts = line.Trim().Split((char[])null, 2, StringSplitOptions.RemoveEmptyEntries);
        if (parts.Length == 0) return "";
        string arg = parts.Length > 1 ? parts[1].Trim() : "";
        string result = "";
        switch (parts[0].ToLowerInvariant())
        {
            case "wait":
                Wait(float.Parse(arg, CultureInfo.InvariantCulture));
                return "";
            case "click":
                result = Send(arg, "OnClick", null);
                break;
            case "press":
                result = Send(arg, "OnPress", true);
                break;
            case "release":
                result = Send(arg, "OnPress", false);
                break;
            case "drag":
                string[] d = arg.Split(' ', StringSplitOptions.RemoveEmptyEntries);
                result = Scenes.Drag(new Vector2(float.Parse(d[0], CultureInfo.InvariantCulture), float.Parse(d[1], CultureInfo.InvariantCulture)));
                break;
            case "zoom":
                result = Scenes.Zoom(float.Parse(arg, CultureInfo.InvariantCulture));
                break;
            case "key":
                Input.PressKey((KeyCode)Enum.Parse(typeof(KeyCode), arg, true));
                break;
            case "tap":
                string[] t = arg.Split(' ', StringSplitOptions.RemoveEmptyEntries);
                Input.mousePosition = new Vector3(float.Parse(t[0], CultureInfo.InvariantCulture), float.Parse(t[1], CultureInfo.InvariantCulture), 0);
                Input.PressKey(KeyCode.Mouse0);
                break;
            case "slide":
                int space = arg.LastIndexOf(' ');
                GameObject sliderObject = Scenes.FindActive(arg.Substring(0, space));
                if (sliderObject == null || sliderObject.GetComponent<UIProgressBar>() == null) return "no active slider named " + arg.Substring(0, space);
                sliderObject.GetComponent<UIProgressBar>().value = float.Parse(arg.Substring(space + 1), CultureInfo.InvariantCulture);
                break;
            case "screen":
                return Screen();
            case "log":
                return string.Join("\n", LastLog(arg == "" ? 20 : int.Parse(arg)));
            case "quit":
                Quit();
                return "";
            default:
                return Help;
        }
        Frames(3);
        return result;
    }

    /// <summary>Leaves the program as a phone does: focus lost, paused, then quit.</summary>
    public static void Quit()
    {
        Engine.SendToAll("OnApplicationFocus", false);
        Engine.SendToAll("OnApplicationPause", true);
        Engine.SendToAll("OnApplicationQuit");
        Application.quitRequested = true;
    }

    /// <summary>Delivers an input message to the active object of that name: the topmost popup's first.</summary>
    static string Send(string name, string message, object value)
    {
        GameObject go = Scenes.FindActive(name);
        if (go == null) return "no active object named " + name;
        Collider2D collider = go.GetComponent<Collider2D>();
        if (collider != null && !collider.enabled) return name + " is not clickable now";
        PopupWindow popup = PopupManager.Instance != null ? PopupManager.Instance.topmostWindow : null;
        if (popup != null && PopupManager.Instance.commonBackground.activeInHierarchy && !go.transform.IsChildOf(popup.transform))
            return name + " is behind the popup " + popup.name;
        UICamera.Notify(go, message, value);
        return "";
    }

    /// <summary>The active menu panel, the open popup and the text of every visible label.</summary>
    public static string Screen()
    {
        StringBuilder sb = new StringBuilder();
        if (MenuManager.Instance != null) sb.AppendLine("panel: " + MenuManager.Instance.currentPanel);
        if (PopupManager.Instance != null && PopupManager.Instance.topmostWindow != null)
            sb.AppendLine("popup: " + PopupManager.Instance.topmostWindow.name);
        sb.AppendLine("state: " + Scenes.StateLine());
        foreach (UILabel label in UnityEngine.Object.FindObjectsOfType<UILabel>())
        {
            if (string.IsNullOrEmpty(label.text) || !Visible(label.transform)) continue;
            sb.AppendLine("  " + Scenes.PathOf(label.transform) + ": " + label.text.Replace("\n", " / "));
        }
        if (DebugLogger.Instance != null && DebugLogger.Instance.IsVisible)
        {
            sb.AppendLine("debug console, " + Mathf.RoundToInt(DebugLogger.Instance.lastKnownFramerate) + " fps:");
            foreach (LogStorage line in DebugLogger.Instance.LogData.Skip(Math.Max(0, DebugLogger.Instance.LogData.Count - 10)))
                sb.AppendLine("  [" + line.StringType + "] " + line.VisibleString);
        }
        return sb.ToString().TrimEnd();
    }

    /// <summary>A label shows when no widget above it is transparent.</summary>
    static bool Visible(Transform t)
    {
        for (; t != null; t = t.parent)
        {
            UIWidget w = t.GetComponent<UIWidget>();
            if (w != null && (w.alpha < 0.01f || !w.enabled)) return false;
        }
        return true;
    }

    static int Main(string[] args)
    {
        CultureInfo.DefaultThreadCurrentCulture = CultureInfo.InvariantCulture;
        CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
        Debug.toConsole = Environment.GetEnvironmentVariable("GAME_QUIET") != "1";
        Start();
        Console.WriteLine("started; " + Help);
        string line;
        while (!Application.quitRequested && (line = Console.ReadLine()) != null)
        {
            string output = Execute(line);
            if (output != "") Console.WriteLine(output);
        }
        if (!Application.quitRequested) Quit();
        return 0;
    }
}
