using Xunit;

// The engine's state (persistent folder, Resources folder, scene) is static, as in Unity: run tests one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
