// Stand-in for two vendor plugins imported by MenuManager (Com.Belbenix.GoogleAdsXPromoAndroid,
// Com.Belbenix.GameUtil): the game imports the namespaces but uses none of their types.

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
