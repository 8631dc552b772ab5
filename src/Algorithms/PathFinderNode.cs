namespace Algorithms {
    /// <summary>
    /// A node represents the search node in the path-finding algorithm.
    /// </summary>
    [AuthorAttribute("Doe, Jane")]
    public struct PathFinderNode {
        #region Variables Declaration
        /// <summary>
        /// F score.
        /// </summary>
        public int F;
        /// <summary>
        /// G score.
        /// </summary>
        public int G;
        /// <summary>
        /// H score.
        /// </summary>
        public int H;
        /// <summary>
        /// X location.
        /// </summary>
        public int X;
        /// <summary>
        /// Y location.
        /// </summary>
        public int Y;
        /// <summary>
        /// Parent node X location.
        /// </summary>
        public int PX;
        /// <summary>
        /// Parent node Y location.
        /// </summary>
        public int PY;
        #endregion
    }
}
