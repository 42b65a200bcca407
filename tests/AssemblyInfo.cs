using Xunit;

// The engine stand-in keeps one scene in static state, so tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

static class TestStart
{
    /// <summary>Keeps the scripts' static fields as a fresh program has them, before any test changes them.</summary>
    [System.Runtime.CompilerServices.ModuleInitializer]
    internal static void KeepFirstStatics() { GameHost.KeepFirstStatics(); }
}
