// Stand-in for the EnhancedText library (EnhancedText): the game imports the namespace but uses
// none of its types.

namespace EnhancedText
{
    /// <summary>
    /// Keeps the namespace present.
    /// </summary>
    internal static class NamespacePlaceholder
    {
    }
}
