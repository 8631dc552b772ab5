namespace Algorithms {
    /// <summary>
    /// Indicates the type of PathFinderNode.
    /// </summary>
    [AuthorAttribute("Doe, Jane")]
    public enum PathFinderNodeType {
        /// <summary>
        /// Each value is a single bit (1, 2, 4 and so on), so values can be combined with bitwise
        /// OR.
        /// </summary>
        Start = 1,
        End = 2,
        Open = 4,
        Close = 8,
        Current = 16,
        Path = 32,
    }
}
