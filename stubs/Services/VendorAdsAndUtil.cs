// Stand-in for two vendor plugins that MenuManager imports (the namespaces of its lines 5 and 7):
// the game imports the namespaces but uses none of their types.

namespace Com.Belbenix.GoogleAdsXPromoAndroid
{
    /// <summary>
    /// Keeps the namespace present.
    /// </summary>
    internal static class NamespacePlaceholder
    {
    }
}

namespace Com.Belbenix.GameUtil
{
    /// <summary>
    /// Keeps the namespace present.
    /// </summary>
    internal static class NamespacePlaceholder
    {
    }
}
