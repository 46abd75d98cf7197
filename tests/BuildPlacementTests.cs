using System;
using UnityEngine;
using Xunit;

public class BuildPlacementTests : IDisposable
{
    private readonly BuildWorld world;

    public BuildPlacementTests()
    {
        world = new BuildWorld();
    }

    public void Dispose()
    {
        world.Dispose();
    }

    [Fact]
    public void PlacedObjectIsFoundByReferenceUntilDemolished()
    {
        AirportDecoration prefab = BuildWorld.Prefab<AirportDecoration>();
        PlaceableObject[] placed = new PlaceableObject[3];
        for (int i = 0; i < placed.Length; i++)
        {
            placed[i] = PlacementUtils.InstantiateObject(prefab, new Vector2(10 + i, 10), 0, 0);
        }

        Assert.Same(placed[1], BuildingController.Instance.GetObjectByReferenceID<AirportDecoration>(placed[1].ReferenceID));
        Assert.True(BuildingController.Instance.TryGetObjectByReferenceID(placed[1].ReferenceBytes, out PlaceableStructure byBytes));
        Assert.Same(placed[1], byBytes);
        Assert.Same(placed[2], GridController.Instance.GetListOfAllObjectsFromVector<PlaceableObject>(new Vector3(12, 10, 0))[0]);
        Assert.True(placed[0].isBuilt);

        // Removing the first object moves the last one into its slot; the moved one must still be removable.
        DemolitionController.Instance.DemolishSinglePlaceableObject(placed[0]);
        DemolitionController.Instance.DemolishSinglePlaceableObject(placed[2]);

        Assert.False(BuildingController.Instance.CheckIfObjectExists(placed[0].ReferenceID));
        Assert.False(BuildingController.Instance.CheckIfObjectExists(placed[2].ReferenceBytes));
        Assert.Empty(GridController.Instance.GetListOfAllObjectsFromVector<PlaceableObject>(new Vector3(12, 10, 0)));
        Assert.Same(placed[1], BuildingController.Instance.GetArrayOfSpecificStructureType(prefab.structureType)[0]);
        Assert.Equal(1, BuildingController.Instance.GetNbrOfSpecificStructureTypesInWorld(prefab.structureType));
        Assert.Equal(1, BuildingController.Instance.GetObjectListCount());
        Assert.Empty(world.Errors);
    }
}
