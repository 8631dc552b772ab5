/*
 * Tests PathFinder on byte grids where each cell's value is the cost of stepping onto it and 0
 * blocks it, both directly and through the carver's private grid and pathFinder fields read by
 * reflection. The tests check node counts, that every step is to a side neighbour, the cost G on
 * the last node, and what comes back for unreachable and identical endpoints. They also check how
 * found points become a PGPPath, a pod's neighbour positions and a pair of sector links.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Algorithms;
using PGP;
using UnityEngine;
using Xunit;
using Point = Algorithms.Point;

// Algorithms.PathFinder and Point as PGP (ProcGenPlus, PGPPathCarver, PGPPath, PGPPod, SectorLink) use them.
public class PathFindingTests
{
    /// <summary>
    /// Reads a private instance field by name; an unknown name makes GetField return null, so
    /// GetValue throws.
    /// </summary>
    internal static T privateField<T>(object owner, string name)
    {
        return (T)owner.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(owner);
    }

    private static byte[,] filledGrid(int width, int length, byte value)
    {
        byte[,] grid = new byte[width, length];
        for (int x = 0; x < width; x++)
            for (int y = 0; y < length; y++)
                grid[x, y] = value;
        return grid;
    }

    /// <summary>
    /// A Manhattan distance of exactly 1 between consecutive nodes rules out both diagonal moves
    /// and gaps.
    /// </summary>
    private static void assertStepsAreSideBySide(List<PathFinderNode> path)
    {
        for (int i = 1; i < path.Count; i++)
            Assert.Equal(1, System.Math.Abs(path[i].X - path[i - 1].X) + System.Math.Abs(path[i].Y - path[i - 1].Y));
    }

    [Fact]
    public void CarverMapGivesAPathFromStartToEndThatAPGPPathTakes()
    {
        // ProcGenPlus.fillDoubleCornerOut: new PGPPathCarver().setMapSize(mapWidth, mapLength).
        PGPPathCarver carver = new PGPPathCarver();
        // setMapSize fills both the grid and the pathFinder fields that these tests read.
        carver.setMapSize(12, 10);
        PathFinder finder = privateField<PathFinder>(carver, "pathFinder");

        // With diagonals off, (0,0) to (5,5) takes 5 + 5 = 10 steps, giving 11 nodes including the
        // start.
        List<PathFinderNode> path = finder.FindPath(new Point(0, 0), new Point(5, 5));

        Assert.Equal(11, path.Count);       // diagonals off: 10 steps
        assertStepsAreSideBySide(path);
        Assert.Equal(40, path[path.Count - 1].G);   // each cell costs the carver's 4
        // The path's first point becomes origin and its last becomes destination.
        PGPPath pgpPath = new PGPPath(path.Select(n => new Point(n.X, n.Y)).ToList(), PGPPath.PathType.Critical, false, false);
        Assert.True(pgpPath.origin == new Point(0, 0));
        Assert.True(pgpPath.destination == new Point(5, 5));
    }

    [Fact]
    public void PathGoesAroundAWallInTheCarversGrid()
    {
        PGPPathCarver carver = new PGPPathCarver();
        carver.setMapSize(8, 8);
        // The finder reads this same array, so zeroing cells here blocks them for the next
        // FindPath.
        byte[,] grid = privateField<byte[,]>(carver, "grid");
        for (int y = 0; y < 5; y++)
            grid[2, y] = 0;                 // wall with a gap at y = 5

        List<PathFinderNode> path = privateField<PathFinder>(carver, "pathFinder").FindPath(new Point(0, 0), new Point(5, 0));

        Assert.DoesNotContain(path, n => grid[n.X, n.Y] == 0);
        // Down 5 to the gap row, right 5, and up 5 again.
        Assert.Equal(16, path.Count);       // shortest way round: 15 steps
        assertStepsAreSideBySide(path);
        Assert.Equal(new[] { 5, 0 }, new[] { path[15].X, path[15].Y });
    }

    [Fact]
    public void CellValuesAreStepCosts()
    {
        byte[,] grid = filledGrid(5, 3, 1);
        grid[2, 0] = 8;                     // "8 are static obstacles" (PGPPathCarver)
        grid[2, 1] = 8;
        // G adds up the value of each cell entered; the start cell adds nothing.
        PathFinder finder = new PathFinder(grid);
        finder.Diagonals = false;

        List<PathFinderNode> path = finder.FindPath(new Point(0, 0), new Point(4, 0));

        Assert.Equal(8, path[path.Count - 1].G);    // 8 steps round, cheaper than 1+8+1+1 straight
        Assert.DoesNotContain(path, n => grid[n.X, n.Y] == 8);
    }

    [Fact]
    public void DiagonalsAreOnUntilTheCarverTurnsThemOff()
    {
        // Diagonals are on by default, so (0,0) to (5,5) takes 5 diagonal steps and 6 nodes.
        PathFinder finder = new PathFinder(filledGrid(6, 6, 4));

        Assert.Equal(6, finder.FindPath(new Point(0, 0), new Point(5, 5)).Count);
        finder.Diagonals = false;
        List<PathFinderNode> path = finder.FindPath(new Point(0, 0), new Point(5, 5));
        Assert.Equal(11, path.Count);
        assertStepsAreSideBySide(path);
    }

    [Fact]
    public void NoPathGivesAnEmptyListThatTheCarverConverts()
    {
        byte[,] grid = filledGrid(6, 6, 4);
        grid[4, 4] = 0; grid[4, 5] = 0; grid[5, 4] = 0;    // (5,5) walled in
        List<PathFinderNode> path = new PathFinder(grid).FindPath(new Point(0, 0), new Point(5, 5));
        // The result is empty rather than null, so callers can test Count without a null check.
        Assert.NotNull(path);
        Assert.Empty(path);

        // A 4 by 4 map has no (5,5): the carver's test path finds nothing, and converting it must not throw.
        new PGPPathCarver().setMapSize(4, 4);
    }

    [Fact]
    public void StartEqualToEndGivesTheStartAlone()
    {
        List<PathFinderNode> path = new PathFinder(filledGrid(6, 6, 4)).FindPath(new Point(2, 3), new Point(2, 3));

        PathFinderNode node = Assert.Single(path);
        // A lone start node has cost 0.
        Assert.Equal(new[] { 2, 3, 0 }, new[] { node.X, node.Y, node.G });
    }

    [Fact]
    public void TightPodTakesTheNeighboursOfItsOriginInsideTheSector()
    {
        PGPSector sector = new PGPSector("Sector 0", 0);
        sector.rect = new ProcGenPlus.Rectangle(3, 3, 0, 0, 10, 10);
        PGPPod pod = new PGPPod();

        pod.initialize(1, new Point(0, 0), 2, sector, PGPPod.SpacingType.Tight);

        // North (0,-1) and West (-1,0) fall outside; East then South stay.
        Assert.Equal(new[] { "(1,0)", "(0,1)" }, pod.validUnitPositions.Select(p => p.ToString()).ToArray());
        Assert.Equal(2, pod.unitPositions.Count);
        // Each placed unit sits on one of the valid positions.
        Assert.All(pod.unitPositions, p => Assert.Contains(p, pod.validUnitPositions));
    }

    [Fact]
    public void SectorLinkPairsTheEdgePointWithTheTileBeyondIt()
    {
        // ProcGenPlus is a component, so it is created on a GameObject before its private method
        // is invoked.
        ProcGenPlus procGen = new GameObject("Procedural Generation", typeof(ProcGenPlus)).GetComponent<ProcGenPlus>();
        PGPSector a = new PGPSector("Sector 0", 0);
        PGPSector b = new PGPSector("Sector 1", 1);
        a.rect = new ProcGenPlus.Rectangle(4, 3, 0, 0, 4, 8);
        b.rect = new ProcGenPlus.Rectangle(4, 5, 0, 3, 4, 8);

        // As fillTwoSplit links its two sectors.
        typeof(ProcGenPlus).GetMethod("applySectorLinks", BindingFlags.NonPublic | BindingFlags.Instance)
            .Invoke(procGen, new object[] { a, b, PGPSector.Direction.South });

        // Each sector receives one link, its first entry.
        Point p1 = a.sectorLinks[0].point;
        Assert.Equal(3, p1.Y);              // South edge: Y + length
        // b's point has the same X and sits one tile further south.
        Assert.True(b.sectorLinks[0].point == new Point(p1.X, 4));
        // b's link faces back toward a.
        Assert.Equal(PGPSector.Direction.North, b.sectorLinks[0].destinationDirection);
        Assert.Equal("SECTOR LINK: (Owner 0)=(" + p1.X + ",3) => (Owner 1)=(" + p1.X + ",4)", a.sectorLinks[0].debugSectorLink());
    }
}
