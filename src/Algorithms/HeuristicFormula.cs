namespace Algorithms {
    /// <summary>
    /// Heuristic formula used to calculate the H score.
    /// </summary>
    public enum HeuristicFormula {
        /// <summary>
        /// Also knows as Manhattan Distance. 
        /// Nice to paths on square grids limited to 4 directions.
        /// </summary>
        Manhattan = 1,
        /// <summary>
        /// Like as Manhattan Distance, but it is not an official Heuristic Formula.
        /// Nice to paths on square grids limited to 8 directions.
        /// </summary>
        MaxDXDY = 2,
        /// <summary>
        /// Like as Manhattan Distance, but it is not an official Heuristic Formula.
        /// Nice to paths on square grids limited to 4 directions.
        /// </summary>
        DiagonalShortCut = 3,
        /// <summary>
        /// Also knows as diagonal distance.
        /// Nice to paths on square grids which can move to any direction.
        /// </summary>
        Euclidean = 4,
        /// <summary>
        /// Cheaper than Euclidean because it not squares the dx*dx and dy*dy.
        /// Nice to paths on square grids which can move to any direction.
        /// </summary>
        EuclideanNoSQR = 5,
        /// <summary>
        /// Custom1, not really a distance, but an example of Heuristic Formula.
        /// </summary>
        Custom1 = 6,
    }
}
