// Stand-in for the NGUI UI library's static helpers NGUIText and NGUIMath: plain size estimates from
// the widgets' own values, no font metrics.
using System.Text.RegularExpressions;
using UnityEngine;

/// <summary>
/// Text measuring, driven by the settings UILabel.UpdateNGUIText loads.
/// </summary>
public static class NGUIText
{
    /// <summary>
    /// Font size in pixels of the label last loaded.
    /// </summary>
    public static int fontSize = 16;

    /// <summary>
    /// Colour, style and link markup, which takes no space when printed.
    /// </summary>
    static readonly Regex markup = new Regex (@"\[(?:[0-9A-Fa-f]{6}|[0-9A-Fa-f]{8}|-|/?[bisuc]|/?sub|/?sup|/?url(?:=[^\]]*)?)\]");

    /// <summary>
    /// Estimated printed size in pixels: glyphs half as wide as the font size, the longest line sets
    /// the width, one font size of height per line. Markup is not counted.
    /// </summary>
    public static Vector2 CalculatePrintedSize (string text)
    {
        string[] lines = markup.Replace (text, "").Split ('\n');
        int longest = 0;
        foreach (string line in lines)
        {
            longest = Mathf.Max (longest, line.Length);
        }
        return new Vector2 (longest * fontSize * 0.5f, lines.Length * fontSize);
    }
}

/// <summary>
/// Widget geometry helpers.
/// </summary>
public static class NGUIMath
{
    /// <summary>
    /// World-space bounds of every enabled widget on active objects under trans (trans included).
    /// With none, an empty box at trans's position.
    /// </summary>
    public static Bounds CalculateAbsoluteWidgetBounds (Transform trans)
    {
        bool found = false;
        Bounds b = new Bounds (trans.position, Vector3.zero);

        foreach (UIWidget w in trans.GetComponentsInChildren<UIWidget> ())
        {
            if (!w.enabled)
            {
                continue;
            }
            foreach (Vector3 corner in w.worldCorners)
            {
                if (!found)
                {
                    b = new Bounds (corner, Vector3.zero);
                    found = true;
                }
                b.Encapsulate (corner);
            }
        }
        return b;
    }
}
