using System;
using TMPro;
using UnityEngine;
using Xunit;

// Rooms dragged out on the grid the way the square-drag placement makes them, with the items
// placed in them, over the vehicle world (building, grid, folders, businesses).
public class RoomsRoomTests : IDisposable
{
    private readonly VehicleWorld world = PaxWorld.World();

    public RoomsRoomTests()
    {
        // The opening-hours flags are static and an earlier test's business hours may have set them.
        AirportController.isPreBusinessWorkingHours = false;
        RoomPanels();
    }

    // Placing a room remerges the zones, which recolours the overlay buttons of the interaction panel...
    internal static void RoomPanels()
    {
        foreach (System.Reflection.FieldInfo field in typeof(InteractionPanelUI).GetFields(System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic))
        {
            if (field.FieldType == typeof(UnityEngine.UI.Button) && field.Name.EndsWith("Button") && field.Name.StartsWith("toggle"))
            {
                GameObject button = new GameObject(field.Name);
                button.AddComponent<UnityEngine.UI.Button>().targetGraphic = button.AddComponent<UnityEngine.UI.Image>();
                field.SetValue(InteractionPanelUI.Instance, button.GetComponent<UnityEngine.UI.Button>());
            }
        }
        // ...and hides the zone context panel of the main interaction panel, the build panel being closed.
        PeopleWorld.Add<PlaceablePanelUI>();
        ContextPanelUI context = PeopleWorld.Add<ContextPanelUI>();
        context.contextContainers = new System.Collections.Generic.List<Transform>();
        VehicleWorld.SetField(context, "headerText", context.gameObject.AddComponent<TextMeshProUGUI>());
        VehicleWorld.SetField(PeopleWorld.Add<MainInteractionPanelUI>(), "contextPanel", context);
    }

    public void Dispose()
    {
        world.Dispose();
    }

    /// <summary>The room prefab: boundary, sprite, audio, overlay light and name text, as the room prefabs carry them.</summary>
    private static GameObject RoomPrefab<T>() where T : PlaceableRoom
    {
        GameObject go = new GameObject("Room");
        go.SetActive(false);
        VehicleWorld.Boundary(go, 0.5f);
        VehicleWorld.Child(go, "Sprite").AddComponent<SpriteRenderer>();
        VehicleWorld.Child(go, "Audio").AddComponent<AudioSource>();
        VehicleWorld.Child(go, "OverlayLight").AddComponent<SpriteRenderer>();
        VehicleWorld.Child(go, "RoomText").AddComponent<TextMeshPro>();
        T room = go.AddComponent<T>();
        room.objectGridSize = Vector2.one;
        room.colorableSprites = new SpriteRenderer[0];
        room.nonLegalTiles = new Enums.TileType[0];
        go.SetActive(true);
        return go;
    }

    /// <summary>A room dragged from the start corner tile to the end corner tile, as PlaceObjectSquareDrag places sizeable objects.</summary>
    internal static PlaceableRoom Room(Enums.RoomType type, Vector2 startPos, Vector2 endPos)
    {
        return Room<PlaceableRoom>(type, startPos, endPos);
    }

    internal static T Room<T>(Enums.RoomType type, Vector2 startPos, Vector2 endPos) where T : PlaceableRoom
    {
        T room = UnityEngine.Object.Instantiate(RoomPrefab<T>()).GetComponent<T>();
        room.Floor = 0;
        Vector2 steps = startPos - endPos;
        room.Position = new Vector3(endPos.x + steps.x / 2, endPos.y + steps.y / 2, 0);
        Vector3 scale = new Vector3(Math.Abs(steps.x) + 1, Math.Abs(steps.y) + 1, 1);
        room.transform.localScale = scale;
        room.roomType = type;
        room.roomSize = scale;
        room.SetDefaultRoomProperties(startPos, endPos, type);
        room.ChangeToPlaced(true);
        return room;
    }

    private static InteractionItemModel Item(Enums.ItemType type, float x, float y)
    {
        InteractionItemModel prefab = PaxWorld.Item<InteractionItemModel>(type, new[] { Enums.PersonType.Any }, go => { }, item => { });
        return (InteractionItemModel)PlacementUtils.InstantiateObject(prefab, new Vector2(x, y), 0, 0);
    }

    [Fact]
    public void BathroomOpensOnlyOnceItHasAToiletAndASink()
    {
        PlaceableRoom bathroom = Room(Enums.RoomType.Bathroom, new Vector2(10, 14), new Vector2(13, 11));
        Assert.False(bathroom.isActivated);
        Assert.Equal(Enums.PersonType.Any, bathroom.allowedPerson);

        Item(Enums.ItemType.Toilet, 11, 13);
        bathroom.ToggleActivation(true);
        Assert.False(bathroom.isActivated);

        Item(Enums.ItemType.Sink, 12, 12);
        bathroom.ToggleActivation(true);

        Assert.True(bathroom.isActivated);
        Assert.True(bathroom.isOperated);
        Assert.True(bathroom.IsAvailable());
        world.AssertNoErrors();
    }

    [Fact]
    public void ShopRoomWorksOnlyWhileAFranchiseIsSignedToItAndThatFranchisePaysRent()
    {
        PlaceableRoom shop = Room(Enums.RoomType.ShopRoom, new Vector2(10, 14), new Vector2(14, 10));
        shop.ToggleActivation(true);
        Assert.False(shop.isActivated);

        FranchiseModel franchise = new FranchiseModel(new Franchise { name = "Deli", franchiseType = "Shop", products = new string[0] }, Enums.RoomType.ShopRoom);
        BusinessController.Instance.AddToBusinessList(franchise);
        BusinessController.Instance.AcceptContract(franchise.referenceID);
        // The state signing from the room's contract list leaves: room and franchise refer to each other.
        shop.CurrentBusiness = franchise;
        franchise.assignedRoomReferenceID = shop.ReferenceID;
        shop.ToggleActivation(true);
        Assert.True(shop.isActivated);
        Assert.True(shop.BusinessesMatch(franchise));

        // The hour's tick books the rent of every signed franchise.
        PeopleWorld.Add<ProgressionManager>().InitializeProgression();
        PeopleWorld.Add<AirportRatingManager>().InitializeAirportRating();
        EconomyController.Instance.NotifyHourHasPassedInstant();
        Assert.True(franchise.ExpectedHourlyRent > 0);
        Assert.Equal(franchise.ExpectedHourlyRent, franchise.totalRentRevenue);
        Assert.Equal(franchise.ExpectedHourlyRent, EconomyController.Instance.HourlyEconomy.franchiseRent);

        // Cancelling ends the franchise's staffing tasks and resets the room.
        PeopleWorld.Add<JobTaskController>().InitializeJobTaskController();
        franchise.CancelContract();
        Assert.False(shop.isActivated);
        Assert.Equal("", shop.businessReferenceID);
        shop.ToggleActivation(true);
        Assert.False(shop.isActivated);
        world.AssertNoErrors();
    }

    [Fact]
    public void LoungeSendsOnlyAdmittedPeopleToItsBathroom()
    {
        PlaceableRoom lounge = Room(Enums.RoomType.AirlineLounge, new Vector2(10, 16), new Vector2(16, 10));
        PlaceableRoom bathroom = Room(Enums.RoomType.Bathroom, new Vector2(10, 16), new Vector2(12, 14));
        Item(Enums.ItemType.Toilet, 10, 16);
        Item(Enums.ItemType.Sink, 11, 16);
        bathroom.ToggleActivation(true);
        Assert.Equal(new[] { bathroom.ReferenceID }, lounge.attachedChildRoomReferenceIDs);

        bathroom.allowedGender = Enums.Gender.Female;
        bathroom.allowedPerson = Enums.PersonType.Passenger;
        PassengerModel woman = new PassengerModel { personType = Enums.PersonType.Passenger, gender = Enums.Gender.Female, wealthClass = Enums.PersonWealthClass.High };
        PassengerModel man = new PassengerModel { personType = Enums.PersonType.Passenger, gender = Enums.Gender.Male, wealthClass = Enums.PersonWealthClass.High };
        Assert.Same(bathroom, lounge.GetChildRoom(Enums.RoomType.Bathroom, lounge.Position, woman));
        Assert.Null(lounge.GetChildRoom(Enums.RoomType.Bathroom, lounge.Position, man));

        // Executives only: a passenger of another class is turned away too.
        bathroom.allowedWealthClass = Enums.PersonWealthClass.High;
        woman.wealthClass = Enums.PersonWealthClass.Low;
        Assert.Null(lounge.GetChildRoom(Enums.RoomType.Bathroom, lounge.Position, woman));
        world.AssertNoErrors();
    }
}
