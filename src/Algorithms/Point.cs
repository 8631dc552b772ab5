using PGP;

namespace Algorithms {
    /// <summary>
    /// A location on a grid. X is the first grid index (the map's width) and Y the second (its
    /// length). Y grows southward: North is Y - 1 and South is Y + 1.
    /// </summary>
    [System.Serializable]
    public struct Point {
        #region Variables Declaration
        /// <summary>
        /// X location.
        /// </summary>
        public int X;
        /// <summary>
        /// Y location.
        /// </summary>
        public int Y;
        #endregion

        #region Constructors
        public Point(int x, int y) {
            X = x;
            Y = y;
        }
        #endregion

        #region Methods
        /// <summary>
        /// Adds coordinate by coordinate: (4,4) + (0,-2) gives (4,2).
        /// </summary>
        public static Point operator +(Point a, Point b) {
            return new Point(a.X + b.X, a.Y + b.Y);
        }

        public static bool operator ==(Point a, Point b) {
            return a.X == b.X && a.Y == b.Y;
        }

        public static bool operator !=(Point a, Point b) {
            return !(a == b);
        }

        /// <summary>
        /// The neighbouring point one step away in the given direction, e.g. East of (2,3) is
        /// (3,3).
        /// </summary>
        public Point InDirectionOf(PGPSector.Direction direction) {
            switch (direction) {
                case PGPSector.Direction.North: return new Point(X, Y - 1);
                case PGPSector.Direction.East: return new Point(X + 1, Y);
                case PGPSector.Direction.West: return new Point(X - 1, Y);
                case PGPSector.Direction.South: return new Point(X, Y + 1);
            }
            return this;
        }

        /// <summary>
        /// Written as "(X,Y)", e.g. "(3,5)".
        /// </summary>
        public override string ToString() {
            return "(" + X + "," + Y + ")";
        }
        #endregion
    }
}
