// Stand-in for the TextMeshPro text library (TMPro): the game imports the namespace but uses none
// of its types.

namespace TMPro
{
    /// <summary>
    /// Keeps the namespace present.
    /// </summary>
    internal static class NamespacePlaceholder
    {
    }
}
