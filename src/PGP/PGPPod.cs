/*
 * Places one army's units around an origin tile inside a sector. Initialize stores the settings,
 * then builds the candidate positions: at most one per cardinal direction, kept only if it falls
 * inside the sector's rectangle. It then draws numUnits positions at random from those candidates.
 * The order matters, because calculateUnitPositions reads validUnitPositions and needs
 * generateValidPositions to run first.
 */
using System.Collections.Generic;
using Algorithms;
using UnityEngine;

namespace PGP
{
    /// <summary>
    /// Stores an army type's position in a formation. There are various formation patterns and types.
    /// </summary>
    [System.Serializable]
    public class PGPPod
    {
        public int armyID;
        public int numUnits;
        public Point origin;

        // List of positions of every single unit in the army
        public List<Point> unitPositions;
        // List of positions that are unobstructed on the map based on the positioning of the units
        public List<Point> tilesLockedOpen;

        // Of the unobstructed tiles, the enemies can spawn on these, based on the choices of the pod
        //  producers of the level
        public List<Point> validUnitPositions;
        public enum SpacingType { Tight, Loose };
        public SpacingType spacingType;


        /// <summary>
        /// Order matters: generating the candidates must come before picking unit positions.
        /// </summary>
        public void initialize(int ArmyID, Point Origin, int NumUnits, PGPSector sector, SpacingType type)
        {
            armyID = ArmyID;
            origin = Origin;
            numUnits = NumUnits;
            spacingType = type;
            generateValidPositions(sector, spacingType);
            calculateUnitPositions();
        }

        /// <summary>
        /// Each unit draws a candidate independently, so several units can get the same tile. If
        /// there are no candidates, unitPositions stays empty even when numUnits is positive.
        /// </summary>
        public void calculateUnitPositions()
        {
            unitPositions = new List<Point>();
            for (int i = 0; i < numUnits; i++)
            {
                if (validUnitPositions.Count > 0)
                {
                    unitPositions.Add(validUnitPositions[Util.getRandomInt(0, validUnitPositions.Count)]);
                }
            }
        }

        /// <summary>
        /// Rebuilds the candidate list from scratch on each call. Each of the first four Direction
        /// values adds at most one point, so there are never more than four candidates.
        /// </summary>
        public void generateValidPositions(PGPSector sector, SpacingType type)
        {
            validUnitPositions = new List<Point>();
            switch (type)
            {
                // For origin (5,5), the candidates are (5,4), (6,5), (4,5) and (5,6), minus any
                // that fall outside the sector.
                case SpacingType.Tight:
                    // Tight formations are close together around the center, distance of 1.
                    for (int i = 0; i < 4; i++)
                    {
                        if (isWithinSector(sector.rect, getPointInCardinalDirection
                            ((PGPSector.Direction)i, origin, 1)))
                        {
                            validUnitPositions.Add(
                                getPointInCardinalDirection((PGPSector.Direction)i, origin, 1));
                        }
                    }
                    return;
                // Each direction draws its own distance. If the point at that distance is outside
                // the sector, a drawn 3 falls back to 2 steps and then to 1. A drawn 2 falls back
                // to 1. Any point equal to (0,0) is dropped in this mode. For example, origin
                // (5,5), east, distance 3 gives (8,5); if x = 8 lies outside the sector but 7 does
                // not, (7,5) is used.
                case SpacingType.Loose:
                    // Chance to spawn up to 3 points away, falling back to closer points that stay within the sector.
                    for (int i = 0; i < 4; i++)
                    {
                        int distance = Util.getRandomInt(2,4);
                        Point point = getPointInCardinalDirection((PGPSector.Direction)i, origin, distance);
                        if (isWithinSector(sector.rect, getPointInCardinalDirection
                            ((PGPSector.Direction)i, origin, distance)))
                        {
                            
                            if (point != new Point (0,0))
                            {
                                validUnitPositions.Add(point);
                            }
                            
                        }
                        else if (distance == 3 &&
                            isWithinSector(sector.rect, getPointInCardinalDirection
                            ((PGPSector.Direction)i, origin, 2)))
                        {
                            point = getPointInCardinalDirection((PGPSector.Direction)i, origin, 2);
                            if (point != new Point(0, 0))
                            {
                                validUnitPositions.Add(point);
                            }
                        }
                        else if ((distance == 3 &&
                            isWithinSector(sector.rect, getPointInCardinalDirection
                            ((PGPSector.Direction)i, origin, 1)) ||
                            (distance == 2 &&
                            isWithinSector(sector.rect, getPointInCardinalDirection
                            ((PGPSector.Direction)i, origin, 1)))))
                        {
                            point = getPointInCardinalDirection((PGPSector.Direction)i, origin, 1);
                            if (point != new Point(0, 0))
                            {
                                validUnitPositions.Add(point);
                            }
                        }
                    }
                    return;
            }            
        }

        /// <summary>
        /// Bounds are inclusive from 0 to size - 1. With mapWidth 10, X = 9 passes and X = 10
        /// fails.
        /// </summary>
        private bool isWithinMapBoundaries(int mapWidth, int mapLength, Point point)
        {
            if (point.X <= mapWidth - 1
                && point.Y <= mapLength - 1
                && point.X >= 0
                && point.Y >= 0)
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        // Very similar to the function in PGPSector.cs
        private bool isWithinSector(ProcGenPlus.Rectangle rect, Point point)
        {            
            return rect.isWithinRectangle(point);
        }

        /// <summary>
        /// North lowers Y and South raises it. With origin (5,5) and value 2, North gives (5,3).
        /// Any other direction returns the origin unchanged.
        /// </summary>
        private Point getPointInCardinalDirection(PGPSector.Direction direction,
            Point origin, int value)
        {
            Point point = origin;
            switch (direction)
            {
                case PGPSector.Direction.North:
                    point = origin + new Point(0, -value);
                    break;
                case PGPSector.Direction.East:
                    point = origin + new Point(value, 0);
                    break;
                case PGPSector.Direction.West:
                    point = origin + new Point(-value, 0);
                    break;
                case PGPSector.Direction.South:
                    point = origin + new Point(0, value);
                    break;
                default:
                    break;
            }
            return point;
        }
    }
}
