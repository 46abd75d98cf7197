/*
 * Tests aircraft taxi pathfinding over a small taxiway grid. PathRequestManagerAircraft answers
 * through a callback rather than returning the path, so Request drives the engine loop until the
 * callback has fired. The tests expect closed nodes and nodes barred for a size to be avoided, and
 * a cut-off target to report failure.
 */
using System;
using System.Linq;
using Nodes;
using UnityEngine;
using Xunit;

public class FlightPathTests : IDisposable
{
    private readonly TaxiwayController taxiways;
    private readonly PathRequestManagerAircraft paths;

    public FlightPathTests()
    {
        EngineLoop.Reset();
        taxiways = new GameObject("Taxiways").AddComponent<TaxiwayController>();
        paths = new GameObject("Paths").AddComponent<PathRequestManagerAircraft>();
        paths.Initialize();
    }

    public void Dispose() { EngineLoop.Reset(); }

    // A 3 x 3 taxiway grid at the game's node spacing of 4, linked the way the game links it.
    private TaxiwayNode[,] BuildGrid()
    {
        TaxiwayNode[,] grid = new TaxiwayNode[3, 3];
        for (int x = 0; x < 3; x++)
            for (int y = 0; y < 3; y++)
            {
                // Node (x,y) sits at (100+4x, 100+4y), so (100,100) is grid[0,0] and (108,108) is
                // grid[2,2].
                grid[x, y] = taxiways.CreateNewNode(new Vector3(100 + 4 * x, 100 + 4 * y, 0), Enums.StructureType.Taxiway);
                grid[x, y].activated = true;
            }
        taxiways.UpdateAllTaxiwayNodes();
        return grid;
    }

    private TaxiwayNode[] Request(Vector2 from, Vector2 to, Enums.ThreeStepScale size, out bool found)
    {
        TaxiwayNode[] result = null;
        bool success = false;
        paths.RequestPath(from, to, (p, ok) => { result = p; success = ok; }, false, size, Enums.TravelDirection.Arrival);
        // Waiting on a non-null result means the callback must hand over an array even when no
        // path is found, which the cut-off case relies on.
        Assert.True(EngineLoop.RunUntil(() => result != null, 10));
        found = success;
        return result;
    }

    [Fact]
    public void TaxiPathRunsAlongTheGridToTheTarget()
    {
        TaxiwayNode[,] grid = BuildGrid();

        TaxiwayNode[] path = Request(new Vector2(100, 100), new Vector2(108, 108), Enums.ThreeStepScale.Large, out bool found);

        Assert.True(found);
        // The path runs diagonally through the middle node and leaves out the starting node.
        Assert.Equal(new[] { grid[1, 1], grid[2, 2] }, path);
    }

    [Fact]
    public void TaxiPathAvoidsClosedNodesAndFailsWhenCutOff()
    {
        TaxiwayNode[,] grid = BuildGrid();
        grid[1, 1].activated = false;
        grid[1, 0].nonAllowedSizes.Add(Enums.ThreeStepScale.Large);

        TaxiwayNode[] detour = Request(new Vector2(100, 100), new Vector2(108, 100), Enums.ThreeStepScale.Large, out bool found);
        Assert.True(found);
        Assert.DoesNotContain(grid[1, 1], detour);
        Assert.DoesNotContain(grid[1, 0], detour);
        Assert.Equal(grid[2, 0], detour.Last());

        // With this node closed too, every neighbour of grid[0,0] is closed or barred for Large,
        // so no path can leave it.
        grid[0, 1].activated = false;
        Request(new Vector2(100, 100), new Vector2(108, 100), Enums.ThreeStepScale.Large, out found);
        Assert.False(found);
    }
}
