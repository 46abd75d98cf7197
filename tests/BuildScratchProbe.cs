using System;
using System.Collections.Generic;
using UnityEngine;
using Xunit;
using Xunit.Abstractions;

public class BuildScratchProbe
{
    private readonly ITestOutputHelper output;
    public BuildScratchProbe(ITestOutputHelper o) { output = o; }

    [Fact]
    public void Probe()
    {
        using var w = new BuildWorld();
        var deco = BuildWorld.Prefab<AirportDecoration>();
        var placed = PlacementUtils.InstantiateObject(deco, new Vector2(10, 10), 0, 0);
        output.WriteLine("found " + (BuildingController.Instance.GetObjectByReferenceID<PlaceableObject>(placed.ReferenceID) == placed) + " built " + placed.isBuilt);
        DemolitionController.Instance.DemolishSinglePlaceableObject(placed);
        output.WriteLine("found " + BuildingController.Instance.CheckIfObjectExists(placed.ReferenceID));
        foreach (var l in w.Errors) output.WriteLine(l);
    }
}
