using System;
using System.Collections.Generic;

namespace Algorithms {
    /// <summary>
    /// A* path-finder on a grid of bytes. grid[x, y] is the cost of stepping onto cell (x, y); a
    /// cell holding 0 cannot be entered. The grid is read on every search, so changes that the
    /// owner makes to it count at the next FindPath.
    /// </summary>
    [AuthorAttribute("Doe, Jane")]
    public class PathFinder {
        #region Events
        /// <summary>
        /// Reports each step of the search (start, open, current, close, end and path nodes).
        /// </summary>
        public event PathFinderDebugHandler PathFinderDebug;
        #endregion

        #region Variables Declaration
        private byte[,] mGrid;
        private bool mDiagonals = true;
        private static readonly int[,] mDirection = new int[8, 2] { { 0, -1 }, { 1, 0 }, { 0, 1 }, { -1, 0 }, { 1, -1 }, { 1, 1 }, { -1, 1 }, { -1, -1 } };
        #endregion

        #region Constructors
        public PathFinder(byte[,] grid) {
            mGrid = grid;
        }
        #endregion

        #region Properties
        /// <summary>
        /// With diagonals on (the default) a step goes to any of the 8 neighbours, else only to
        /// the 4 that share a side, so that every step changes only X or only Y.
        /// </summary>
        public bool Diagonals {
            get { return mDiagonals; }
            set { mDiagonals = value; }
        }
        #endregion

        #region Methods
        /// <summary>
        /// Finds the cheapest path from start to end. A path costs the sum of the cells it steps
        /// onto (the start cell is not paid). The list runs from start to end, both included, so
        /// start == end gives the start node alone. When end cannot be reached the list is empty.
        /// </summary>
        public List<PathFinderNode> FindPath(Point start, Point end) {
            int width = mGrid.GetLength(0);
            int length = mGrid.GetLength(1);
            int directions = mDiagonals ? 8 : 4;
            HeuristicFormula formula = mDiagonals ? HeuristicFormula.MaxDXDY : HeuristicFormula.Manhattan;
            int cheapest = cheapestCost();

            PathFinderNode[,] nodes = new PathFinderNode[width, length];    // best node found for each cell
            PathFinderNodeType[,] state = new PathFinderNodeType[width, length];    // 0, Open or Close
            NodeQueue open = new NodeQueue();

            PathFinderNode first;
            first.X = start.X;
            first.Y = start.Y;
            first.PX = start.X;
            first.PY = start.Y;
            first.G = 0;
            first.H = heuristic(formula, cheapest, start.X, start.Y, end);
            first.F = first.G + first.H;
            nodes[start.X, start.Y] = first;
            state[start.X, start.Y] = PathFinderNodeType.Open;
            open.Push(first);
            report(first, PathFinderNodeType.Start);

            while (open.Count > 0) {
                PathFinderNode current = open.Pop();
                // A cell is pushed again each time a cheaper way to it is found; the older copies are skipped.
                if (state[current.X, current.Y] == PathFinderNodeType.Close) {
                    continue;
                }
                state[current.X, current.Y] = PathFinderNodeType.Close;
                report(current, PathFinderNodeType.Current);

                if (current.X == end.X && current.Y == end.Y) {
                    report(current, PathFinderNodeType.End);
                    return buildPath(nodes, current);
                }

                for (int i = 0; i < directions; i++) {
                    int x = current.X + mDirection[i, 0];
                    int y = current.Y + mDirection[i, 1];
                    if (x < 0 || y < 0 || x >= width || y >= length || mGrid[x, y] == 0 || state[x, y] == PathFinderNodeType.Close) {
                        continue;
                    }
                    int g = current.G + mGrid[x, y];
                    if (state[x, y] == PathFinderNodeType.Open && nodes[x, y].G <= g) {
                        continue;
                    }
                    PathFinderNode next;
                    next.X = x;
                    next.Y = y;
                    next.PX = current.X;
                    next.PY = current.Y;
                    next.G = g;
                    next.H = heuristic(formula, cheapest, x, y, end);
                    next.F = next.G + next.H;
                    nodes[x, y] = next;
                    state[x, y] = PathFinderNodeType.Open;
                    open.Push(next);
                    report(next, PathFinderNodeType.Open);
                }
                report(current, PathFinderNodeType.Close);
            }
            return new List<PathFinderNode>();
        }

        /// <summary>
        /// Follows the parents back from the end node to the start node (its own parent), then
        /// turns the list round so that it begins at the start.
        /// </summary>
        private List<PathFinderNode> buildPath(PathFinderNode[,] nodes, PathFinderNode endNode) {
            List<PathFinderNode> path = new List<PathFinderNode>();
            PathFinderNode node = endNode;
            path.Add(node);
            while (node.PX != node.X || node.PY != node.Y) {
                node = nodes[node.PX, node.PY];
                path.Add(node);
            }
            path.Reverse();
            foreach (PathFinderNode pathNode in path) {
                report(pathNode, PathFinderNodeType.Path);
            }
            return path;
        }

        /// <summary>
        /// The lowest cost of an enterable cell: no step costs less, so the distance times it
        /// never overestimates and the path found is the cheapest.
        /// </summary>
        private int cheapestCost() {
            int cheapest = byte.MaxValue;
            foreach (byte cost in mGrid) {
                if (cost != 0 && cost < cheapest) {
                    cheapest = cost;
                }
            }
            return cheapest;
        }

        /// <summary>
        /// The H score: Manhattan for 4 directions, MaxDXDY for 8 (a diagonal step costs as much
        /// as a straight one).
        /// </summary>
        private int heuristic(HeuristicFormula formula, int cheapest, int x, int y, Point end) {
            int dx = Math.Abs(x - end.X);
            int dy = Math.Abs(y - end.Y);
            if (formula == HeuristicFormula.MaxDXDY) {
                return cheapest * Math.Max(dx, dy);
            }
            return cheapest * (dx + dy);
        }

        private void report(PathFinderNode node, PathFinderNodeType type) {
            if (PathFinderDebug != null) {
                PathFinderDebug(node.PX, node.PY, node.X, node.Y, type, node.F, node.G);
            }
        }
        #endregion

        #region Inner Classes
        /// <summary>
        /// Binary heap of open nodes: the lowest F comes first, and on equal F the lower H (the
        /// node nearer the end).
        /// </summary>
        private class NodeQueue : IPriorityQueue<PathFinderNode> {
            private readonly List<PathFinderNode> mHeap = new List<PathFinderNode>();

            public int Count {
                get { return mHeap.Count; }
            }

            public int Push(PathFinderNode item) {
                mHeap.Add(item);
                return siftUp(mHeap.Count - 1);
            }

            public PathFinderNode Pop() {
                PathFinderNode head = mHeap[0];
                int last = mHeap.Count - 1;
                mHeap[0] = mHeap[last];
                mHeap.RemoveAt(last);
                if (mHeap.Count > 0) {
                    siftDown(0);
                }
                return head;
            }

            public PathFinderNode Peek() {
                return mHeap[0];
            }

            public void Update(int i) {
                siftDown(siftUp(i));
            }

            private bool before(int a, int b) {
                return mHeap[a].F < mHeap[b].F || (mHeap[a].F == mHeap[b].F && mHeap[a].H < mHeap[b].H);
            }

            private void swap(int a, int b) {
                PathFinderNode temp = mHeap[a];
                mHeap[a] = mHeap[b];
                mHeap[b] = temp;
            }

            private int siftUp(int i) {
                while (i > 0 && before(i, (i - 1) / 2)) {
                    swap(i, (i - 1) / 2);
                    i = (i - 1) / 2;
                }
                return i;
            }

            private int siftDown(int i) {
                while (true) {
                    int smallest = i;
                    int left = 2 * i + 1;
                    int right = left + 1;
                    if (left < mHeap.Count && before(left, smallest)) {
                        smallest = left;
                    }
                    if (right < mHeap.Count && before(right, smallest)) {
                        smallest = right;
                    }
                    if (smallest == i) {
                        return i;
                    }
                    swap(i, smallest);
                    i = smallest;
                }
            }
        }
        #endregion
    }
}
