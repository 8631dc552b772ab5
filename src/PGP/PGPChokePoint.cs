using Algorithms;
using UnityEngine;

namespace PGP
{
    /// <summary>
    /// Stores an individual choke point. Choke points indicate high elevation and low elevation changes 
    /// within a path. Choke points are used primarily as data for the path centric generation model.
    /// </summary>
    public class PGPChokePoint
    {
        /// <summary>
        /// Grid position of this choke point, in the same Point coordinates that paths and pods
        /// use.
        /// </summary>
        public Point origin;

        public enum ChokePointType
        {
            LowElevation,       // When the path drops down in elevation
            HighElevation,      //When the path is built up
            Obstacle
        }

    }
}
