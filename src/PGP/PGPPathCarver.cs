using System.Collections.Generic;
using UnityEngine;
using Algorithms;

namespace PGP
{
    /// <summary>
    /// Carves procedural pathways through the actual terrain and the level. 
    /// </summary>
    public class PGPPathCarver
    {
        // Remember, our bytes represent the height map values
        // e.g. bytes with a value of 1 are valid walkable terrain, while 8 are static obstacles.
        private byte[,] grid; // will be constructed after the map's actual dimensions are known
        PathFinder pathFinder;
        // The beginning and end of a path must be a sectorLink.
        // A sector link can potentially belong to more than one path, so we need to account that too.

        [SerializeField] private List<Point> criticalPaths;
        [SerializeField] private List<Point> optionalPaths;

        /// <summary>
        /// Width becomes the first grid index and length the second. Every cell is set to 4 before
        /// the grid is handed to the PathFinder, and then a path from (0,0) to (5,5) is requested.
        /// </summary>
        public void setMapSize(int width, int length)
        {
            grid = new byte[width, length];
            setGridToValue(ref grid, 4);
            pathFinder = new PathFinder(grid);
            // With diagonals off, every step changes only X or only Y.
            pathFinder.Diagonals = false;

            List<PathFinderNode> testPath = new List<PathFinderNode>();
            testPath = pathFinder.FindPath(new Point(0, 0), new Point(5, 5));

            ConvertPathFinderNodesToPoints(testPath);
        }

        /// <summary>
        /// Keeps only each node's X and Y, in the order the path gives them.
        /// </summary>
        private List<Point> ConvertPathFinderNodesToPoints(List<PathFinderNode> input)
        {
            List<Point> newListOfPoints = new List<Point>();
            foreach (PathFinderNode node in input)
            {
                newListOfPoints.Add(new Point(node.X, node.Y));
            }
            return newListOfPoints;
        }

        /// <summary>
        /// GetUpperBound returns the last valid index, hence the &lt;=. A 3 by 2 grid visits i 0..2
        /// and j 0..1.
        /// </summary>
        private void setGridToValue(ref byte[,] grid, byte value)
        {
            for (int i = 0; i <= grid.GetUpperBound(0); i++)
            {
                for (int j = 0; j <= grid.GetUpperBound(1); j++)
                {
                    grid[i, j] = value;
                }
            }
        }
    }
}
