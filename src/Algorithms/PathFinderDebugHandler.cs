namespace Algorithms {
    /// <summary>
    /// Callback used to report search progress for debugging.
    /// </summary>
    public delegate void PathFinderDebugHandler(int fromX, int fromY, int x, int y, PathFinderNodeType type, int totalCost, int cost);
}
