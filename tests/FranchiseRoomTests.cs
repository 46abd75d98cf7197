using System;
using UnityEngine;
using Xunit;

// A franchise signed from the contract list of a shop room's panel, over the vehicle world
// (building, grid, folders, businesses), with the room dragged out as RoomsRoomTests does.
public class FranchiseRoomTests : IDisposable
{
    private readonly VehicleWorld world = PaxWorld.World();
    private readonly PlaceableRoom shop;
    private readonly BusinessRoomUI panel;
    // The opening state the game keeps in statics, set by SetBusinessOpenHoursState.
    private readonly bool wasOpenHours = AirportController.isBusinessOpenHours, wasPreOpenHours = AirportController.isPreBusinessWorkingHours;

    public FranchiseRoomTests()
    {
        RoomsRoomTests.RoomPanels();
        PeopleWorld.Add<ProgressionManager>().InitializeProgression();
        PeopleWorld.Add<JobTaskController>().InitializeJobTaskController();

        shop = RoomsRoomTests.Room(Enums.RoomType.ShopRoom, new Vector2(10, 14), new Vector2(14, 10));
        // The room panel showing the shop; the contract list is opened by its contract button.
        panel = PeopleWorld.Add<BusinessRoomUI>();
        BusinessRoomUI.Instance = panel;
        panel.getRoom = () => shop;
    }

    public void Dispose()
    {
        BusinessRoomUI.Instance = null;
        AirportController.isBusinessOpenHours = wasOpenHours;
        AirportController.isPreBusinessWorkingHours = wasPreOpenHours;
        world.Dispose();
    }

    /// <summary>Signs a new shop franchise at the given hour as the contract's sign button does.</summary>
    private static FranchiseModel SignAt(int hour, string name)
    {
        TimeController.Instance.ForceSetWorldTime(1, 1, 1, hour, 0, 0);
        BusinessController.Instance.SetBusinessOpenHoursState();
        FranchiseModel franchise = new FranchiseModel(new Franchise { name = name, franchiseType = "Shop", products = new string[0] }, Enums.RoomType.ShopRoom);
        BusinessController.Instance.AddToBusinessList(franchise);
        BusinessController.Instance.AcceptContract(franchise.referenceID);
        return franchise;
    }

    [Fact]
    public void SigningFromTheRoomsContractListLinksFranchiseAndRoomAndOpensTheRoom()
    {
        // Quick-signed from the airport's contract list, with no room's list open: no room is taken.
        FranchiseModel elsewhere = SignAt(7, "Kiosk");
        Assert.True(elsewhere.contract.isAccepted);
        Assert.Null(elsewhere.assignedRoomReferenceID);
        Assert.Null(shop.CurrentBusiness);

        panel.contractPanelOpen = true;
        FranchiseModel franchise = SignAt(7, "Deli");

        Assert.Same(franchise, shop.CurrentBusiness);
        Assert.Same(shop, franchise.AssignedRoom);
        Assert.True(shop.isActivated);
        // Staff are called for a shift that ends at 19:00, within opening hours.
        Assert.True(shop.HasCreatedJobTasks);
        Assert.Equal(new DateTime(1, 1, 1, 19, 0, 0), shop.TimeToRegenerateJobTasks);
        world.AssertNoErrors();
    }
}
