// Stand-in for the evmeTor Match6Core library (evmeTor.Match6Core): the game imports the
// namespace but uses none of its types.

namespace evmeTor.Match6Core
{
    /// <summary>
    /// Keeps the namespace present.
    /// </summary>
    internal static class NamespacePlaceholder
    {
    }
}
