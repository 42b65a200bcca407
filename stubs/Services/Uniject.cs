// Stand-in for the Uniject dependency-injection library (Uniject): the game imports the namespace
// but uses none of its types.

namespace Uniject
{
    /// <summary>
    /// Keeps the namespace present.
    /// </summary>
    internal static class NamespacePlaceholder
    {
    }
}
