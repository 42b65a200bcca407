/*
 * The scenes of the build, made in code as the editor's scene files would hold them: scene 0 the
 * intro (the shared loading overlay and the intro loader), scene 1 the menu scene with the
 * managers and screens, and one plain world scene (cameras and the in-game interface) whose levels
 * are prefabs. Scripts get the fields they read; what only shows (widgets, effects) is a blank
 * placeholder made by Fill.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>Builds the scenes and answers the host's scene questions.</summary>
public static partial class Scenes
{
    public const string IntroScene = "scene_intro";
    public const string MenuScene = "scene_menu";
    public const string WorldScene = "scene_world_0";

    static readonly List<GameObject> roots = new List<GameObject>();

    /// <summary>Registers the build scenes, the layers and the shaders the scripts look up.</summary>
    public static void Register()
    {
        SceneManager.buildScenes.Clear();
        SceneManager.buildScenes.Add(IntroScene);
        SceneManager.buildScenes.Add(MenuScene);
        SceneManager.builders[IntroScene] = () => Build(BuildIntro);
        SceneManager.builders[MenuScene] = () => Build(BuildMenu);
        SceneManager.builders[WorldScene] = () => Build(BuildWorld);
        LayerMask.names["NoProjector"] = 8;
        LayerMask.names["GunLayer"] = 9;
    }

    /// <summary>Runs a scene's builder, then wakes its root objects in the order they were made.</summary>
    static void Build(Action builder)
    {
        roots.Clear();
        builder();
        foreach (GameObject root in roots.ToList()) if (root.GetComponent<Prefab>() == null) root.SetActive(true);
        roots.Clear();
    }

    /// <summary>Marks an object that stands for a prefab asset: it is never woken in the scene.</summary>
    public class Prefab : MonoBehaviour { }

    /// <summary>A new object; a root one stays asleep until its scene is built.</summary>
    public static GameObject Obj(string name, Transform parent = null, bool active = true)
    {
        GameObject go = new GameObject(name);
        if (parent == null)
        {
            go.SetActive(false);
            roots.Add(go);
            if (!active) go.AddComponent<Prefab>();
        }
        else
        {
            go.transform.SetParent(parent, false);
            go.SetActive(active);
        }
        return go;
    }

    /// <summary>An object for a prefab asset: never active in the scene, cloned by the scripts.</summary>
    public static GameObject PrefabObj(string name)
    {
        GameObject go = new GameObject(name);
        go.SetActive(false);
        return go;
    }

    /// <summary>Adds a script and gives each of its empty engine or widget fields a blank placeholder child.</summary>
    public static T Add<T>(GameObject go, Action<T> setup = null) where T : Component
    {
        T c = go.AddComponent<T>();
        setup?.Invoke(c);
        Fill(c);
        return c;
    }

    static readonly Assembly engineAssembly = typeof(GameObject).Assembly;

    /// <summary>Gives each empty field of an engine or widget type a blank placeholder child named after it.</summary>
    public static void Fill(Component c)
    {
        for (Type t = c.GetType(); t != null && t.Assembly != engineAssembly; t = t.BaseType)
            foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
            {
                if ((!f.IsPublic && f.GetCustomAttribute<SerializeField>() == null) || f.IsNotSerialized) continue;
                if (f.GetValue(c) is UnityEngine.Object existing && existing != null) continue;
                Type ft = f.FieldType;
                if (ft.Assembly != engineAssembly || !typeof(UnityEngine.Object).IsAssignableFrom(ft) || ft.IsAbstract) continue;
                object value = Placeholder(ft, f.Name, c.transform);
                if (value != null) f.SetValue(c, value);
            }
    }

    static object Placeholder(Type type, string name, Transform parent)
    {
        if (type == typeof(Material)) return new Material(Shader.Find("placeholder")) { name = name };
        if (type == typeof(Mesh)) return new Mesh { name = name };
        if (type == typeof(Texture) || type == typeof(Texture2D)) return new Texture2D(2, 2) { name = name };
        if (type == typeof(AudioClip)) return new AudioClip { name = name };
        if (type == typeof(Shader)) return Shader.Find(name);
        if (type != typeof(GameObject) && !typeof(Component).IsAssignableFrom(type)) return null;
        GameObject go = Obj(name, parent);
        if (type == typeof(GameObject)) return go;
        if (type == typeof(Transform)) return go.transform;
        Component comp = go.AddComponent(type);
        if (name.ToLowerInvariant().Contains("button") && comp is UIWidget) go.AddComponent<BoxCollider2D>();
        return comp;
    }

    /// <summary>A straight line from 0 at the start to 1 at the end, for curves the scripts evaluate.</summary>
    public static AnimationCurve Linear()
    {
        return new AnimationCurve(new Keyframe(0, 0, 1, 1), new Keyframe(1, 1, 1, 1));
    }

    /// <summary>A widget child with the given text (a label) or blank.</summary>
    public static UILabel Label(Transform parent, string name, string text = "")
    {
        UILabel l = Obj(name, parent).AddComponent<UILabel>();
        l.text = text;
        return l;
    }

    /// <summary>A clickable button object named after its ButtonType, as the menus hold them.</summary>
    public static Buttons Button(Transform parent, ButtonType type, string text = null)
    {
        GameObject go = Obj(type.ToString(), parent);
        go.AddComponent<UISprite>();
        go.AddComponent<BoxCollider2D>();
        Buttons b = go.AddComponent<Buttons>();
        b.myType = type;
        if (text != null) Label(go.transform, "label", text);
        return b;
    }

    /// <summary>A clickable object that runs a method of a script, as a scene's UIButton delegate would.</summary>
    public static UIButton Delegate(Transform parent, string name, MonoBehaviour target, string method)
    {
        GameObject go = Obj(name, parent);
        go.AddComponent<UISprite>();
        go.AddComponent<BoxCollider2D>();
        UIButton b = go.AddComponent<UIButton>();
        b.onClick.Add(new EventDelegate(target, method));
        return b;
    }

    // ---- questions the host asks ----

    /// <summary>The active object of that name, looked for in the topmost popup first.</summary>
    public static GameObject FindActive(string name)
    {
        if (PopupManager.Instance != null && PopupManager.Instance.topmostWindow != null)
        {
            Transform found = FindIn(PopupManager.Instance.topmostWindow.transform, name);
            if (found != null) return found.gameObject;
        }
        foreach (Transform t in UnityEngine.Object.FindObjectsOfType<Transform>().Reverse())
            if (t.name == name && t.gameObject.activeInHierarchy) return t.gameObject;
        return null;
    }

    static Transform FindIn(Transform root, string name)
    {
        if (root.name == name && root.gameObject.activeInHierarchy) return root;
        foreach (Transform child in root)
        {
            Transform f = FindIn(child, name);
            if (f != null) return f;
        }
        return null;
    }

    /// <summary>The names from the root to the object.</summary>
    public static string PathOf(Transform t)
    {
        string path = t.name;
        for (Transform p = t.parent; p != null; p = p.parent) path = p.name + "/" + path;
        return path;
    }

    /// <summary>Game state, currency and energy in one line.</summary>
    public static string StateLine()
    {
        string s = "mode " + (GameState.isMenu ? "menu" : GameState.isWon ? "won" : GameState.isFailed ? "failed" : GameState.isPaused ? "paused" : GameState.isGameplay ? "ingame" : GameState.isReturningToMenu ? "returning" : "loading");
        if (Stats.Instance != null) s += ", gold " + Stats.PlayerGold + ", silver " + Stats.PlayerSilver + ", energy " + Stats.Instance.energy + ", xp " + Stats.Instance.XP + ", level " + Stats.Instance.playerLevel;
        if (CameraManager.Instance != null) s += ", camera " + CameraManager.Instance.currentMode;
        return s;
    }

    /// <summary>A drag on the game view: the armoury's gun while it shows, else the active camera rig.</summary>
    public static string Drag(Vector2 delta)
    {
        if (MenuManager.Instance != null && MenuManager.Instance.currentPanel == MenuPanel.PANEL_WEAPON && WeapSelect.Instance != null)
        {
            WeapSelect.Instance.OnDragFromChain(delta);
            return "";
        }
        if (CameraManager.Instance == null || CameraManager.Instance.activeCameraBase == null) return "no camera to drag";
        CameraManager.Instance.activeCameraBase.OnPress(true, DragSource.TOUCH);
        CameraManager.Instance.activeCameraBase.OnDrag(delta, DragSource.TOUCH);
        CameraManager.Instance.activeCameraBase.OnPress(false, DragSource.TOUCH);
        return "";
    }

    /// <summary>A pinch or wheel on the game view, to the active camera rig.</summary>
    public static string Zoom(float delta)
    {
        if (CameraManager.Instance == null || CameraManager.Instance.activeCameraBase == null) return "no camera to zoom";
        CameraManager.Instance.activeCameraBase.OnMouseZoom(delta, DragSource.TOUCH);
        return "";
    }
}
