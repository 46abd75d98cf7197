using System;
using TMPro;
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
        // Placing a room remerges the zones, which recolours the interaction panel's overlay buttons
        // and hides the main panel's zone context panel.
        foreach (System.Reflection.FieldInfo field in typeof(InteractionPanelUI).GetFields(System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic))
        {
            if (field.FieldType == typeof(UnityEngine.UI.Button) && field.Name.EndsWith("Button") && field.Name.StartsWith("toggle"))
            {
                GameObject button = new GameObject(field.Name);
                button.AddComponent<UnityEngine.UI.Button>().targetGraphic = button.AddComponent<UnityEngine.UI.Image>();
                field.SetValue(InteractionPanelUI.Instance, button.GetComponent<UnityEngine.UI.Button>());
            }
        }
        PeopleWorld.Add<PlaceablePanelUI>();
        ContextPanelUI context = PeopleWorld.Add<ContextPanelUI>();
        context.contextContainers = new System.Collections.Generic.List<Transform>();
        VehicleWorld.SetField(context, "headerText", context.gameObject.AddComponent<TextMeshProUGUI>());
        VehicleWorld.SetField(PeopleWorld.Add<MainInteractionPanelUI>(), "contextPanel", context);
        PeopleWorld.Add<ProgressionManager>().InitializeProgression();
        PeopleWorld.Add<JobTaskController>().InitializeJobTaskController();

        shop = Room(Enums.RoomType.ShopRoom, new Vector2(10, 14), new Vector2(14, 10));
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

    private static PlaceableRoom Room(Enums.RoomType type, Vector2 startPos, Vector2 endPos)
    {
        GameObject go = new GameObject("Room");
        go.SetActive(false);
        GameObject border = VehicleWorld.Child(VehicleWorld.Child(go, "Boundary"), "Border");
        VehicleWorld.Child(border, "Start", 0.5f, 0.5f);
        VehicleWorld.Child(border, "End", -0.5f, -0.5f);
        go.transform.Find("Boundary").gameObject.AddComponent<BoundaryHandler>().border = null;
        VehicleWorld.Child(go, "Sprite").AddComponent<SpriteRenderer>();
        VehicleWorld.Child(go, "Audio").AddComponent<AudioSource>();
        VehicleWorld.Child(go, "OverlayLight").AddComponent<SpriteRenderer>();
        VehicleWorld.Child(go, "RoomText").AddComponent<TextMeshPro>();
        PlaceableRoom prefab = go.AddComponent<PlaceableRoom>();
        prefab.objectGridSize = Vector2.one;
        prefab.colorableSprites = new SpriteRenderer[0];
        prefab.nonLegalTiles = new Enums.TileType[0];
        go.SetActive(true);

        PlaceableRoom room = UnityEngine.Object.Instantiate(go).GetComponent<PlaceableRoom>();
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
