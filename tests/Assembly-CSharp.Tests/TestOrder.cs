using Xunit;

// The engine's state (persistent folder, Resources folder, scene) is static, as in Unity: run tests one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

// No test reaches the news address that the title screen's scene names: unless a test names its own
// news file, the news ticker's setting (PLAYER_NEWS_URL) points at an empty file of this machine.
static class NewsSetting
{
    [System.Runtime.CompilerServices.ModuleInitializer]
    internal static void PointAtThisMachine()
    {
        if (string.IsNullOrEmpty(System.Environment.GetEnvironmentVariable("PLAYER_NEWS_URL")))
            System.Environment.SetEnvironmentVariable("PLAYER_NEWS_URL", "file:///dev/null");
    }
}
