/*
 * Joins a point in one sector to a matching link in another. The constructor sets only the owner
 * and the point, and setDestination completes the pair.
 */
using UnityEngine;
using Algorithms;

namespace PGP
{
    /// <summary>
    /// Creates a connection between two procedurally generated sectors.
    /// </summary>
    public class SectorLink
    {
        public PGPSector owner;
        public Point point;

        public SectorLink destination;
        public PGPSector.Direction destinationDirection;
        
        public SectorLink(PGPSector Owner, Point newPoint)
        {
            owner = Owner;
            point = newPoint;
        }

        public void setDestination(SectorLink Destination, PGPSector.Direction Direction)
        {
            destination = Destination;
            destinationDirection = Direction;
        }

        /// <summary>
        /// Reads destination's owner and point, so setDestination must be called before this.
        /// </summary>
        public string debugSectorLink()
        {
            return string.Format("SECTOR LINK: (Owner {0})={1} => (Owner {2})={3}",
                owner.ID, point.ToString(), destination.owner.ID, destination.point.ToString());
        }
    }
}
