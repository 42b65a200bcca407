// Stand-in for the Unity engine's immediate-mode GUI (UnityEngine): the types compile and draw
// nothing; buttons are never pressed.
namespace UnityEngine
{
    public enum TextAnchor { UpperLeft, UpperCenter, UpperRight, MiddleLeft, MiddleCenter, MiddleRight, LowerLeft, LowerCenter, LowerRight }
    public enum FontStyle { Normal, Bold, Italic, BoldAndItalic }

    /// <summary>Text, image or tooltip of a GUI element.</summary>
    public class GUIContent
    {
        public string text;
        public GUIContent() { }
        public GUIContent(string text) { this.text = text; }
    }

    /// <summary>The colours of a GUI element in one state.</summary>
    public class GUIStyleState
    {
        public Color textColor = Color.black;
    }

    /// <summary>The look of a GUI element; sizes text plainly.</summary>
    public class GUIStyle
    {
        public GUIStyleState normal = new GUIStyleState();
        public int fontSize = 12;
        public bool wordWrap;
        public bool richText;
        public TextAnchor alignment;
        public FontStyle fontStyle;
        public GUIStyle() { }
        public GUIStyle(string styleName) { }
        public GUIStyle(GUIStyle other) { fontSize = other.fontSize; wordWrap = other.wordWrap; alignment = other.alignment; }
        public Vector2 CalcSize(GUIContent content) { return new Vector2((content.text ?? "").Length * fontSize * 0.6f, fontSize * 1.2f); }
        public float CalcHeight(GUIContent content, float width) { return fontSize * 1.2f * Mathf.Max(1f, Mathf.Ceil(CalcSize(content).x / Mathf.Max(1f, width))); }
    }

    /// <summary>The set of GUI styles.</summary>
    public class GUISkin
    {
        public GUIStyle label = new GUIStyle();
        public GUIStyle button = new GUIStyle();
        public GUIStyle box = new GUIStyle();
        public GUIStyle GetStyle(string styleName) { return label; }
    }

    /// <summary>Immediate-mode GUI calls (draw nothing).</summary>
    public static class GUI
    {
        public static GUISkin skin = new GUISkin();
        public static Color color = Color.white;
        public static Color backgroundColor = Color.white;
        public static bool Button(Rect position, string text) { return false; }
        public static bool Button(Rect position, string text, GUIStyle style) { return false; }
        public static bool Button(Rect position, GUIContent content) { return false; }
        public static void Label(Rect position, string text) { }
        public static void Label(Rect position, string text, GUIStyle style) { }
        public static void Label(Rect position, GUIContent content, GUIStyle style) { }
        public static void Box(Rect position, string text) { }
        public static void DrawTexture(Rect position, Texture image) { }
    }
}

namespace UnityEngine.UI
{
    // The game imports this namespace and uses none of its types; it stays empty of public types
    // so that no name in it clashes with the game's own (Selectable).
    static class NamespaceMarker { }
}
