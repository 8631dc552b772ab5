using System.Collections.Generic;
using Algorithms;
using UnityEngine;

namespace PGP
{
    /// <summary>
    /// Stores a procedurally generated path. Some paths are guranteed to be "critical" while other paths
    /// are optional. Path's are main data for the path centric generation model.
    /// </summary>
    public class PGPPath
    {
        public List<Point> points;
        public Point origin;
        public Point destination;
        public PathType pathType;
        // The path types "Critical" and "Optional" are loosely defined at the moment
        public enum PathType { Critical, Optional }
        public bool hasChokePoint;  //Has high elevation or low elevation zones
        public bool hasObstacle;    // Has impassable terrain that can be avoided

        /// <summary>
        /// The list is stored by reference, not copied. Origin and destination are read once here,
        /// from the first and last entries.
        /// </summary>
        public PGPPath(List<Point> Points, PathType type, bool hasChokePoints, bool hasObstacles)
        {
            points = Points;
            if (Points.Count > 0)
            {
                origin = Points[0];
                destination = Points[points.Count - 1];
            }
            else
            {
                // An empty list only logs an error, and origin and destination keep their default
                // values.
                Debug.LogError("Procedurally generated path has no points.");
            }

            pathType = type;
            hasChokePoint = hasChokePoints;
            hasObstacle = hasObstacles;
        }        
    }
}
