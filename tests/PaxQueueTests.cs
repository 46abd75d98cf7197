using System;
using UnityEngine;
using Xunit;

public class PaxQueueTests : IDisposable
{
    private readonly VehicleWorld world = PaxWorld.World();

    public void Dispose()
    {
        world.Dispose();
    }

    private CheckInDeskController MannedDesk()
    {
        BuildingController.Instance.queuePoint = PaxWorld.QueuePointPrefab().gameObject;
        CheckInDeskController prefab = PaxWorld.Item<CheckInDeskController>(Enums.ItemType.CheckInDesk,
            new[] { Enums.PersonType.Employee, Enums.PersonType.Passenger }, go =>
            {
                VehicleWorld.Child(go.transform.Find("InteractionPoints").gameObject, "PassengerBagDropPoint1");
                VehicleWorld.Child(go.transform.Find("InteractionPoints").gameObject, "PassengerBagDropPoint2");
                VehicleWorld.Child(go, "KeyboardAudio").AddComponent<AudioSource>();
                PaxWorld.Queue(go, Enums.QueueType.Static, 0, -2, 90);
            }, desk =>
            {
                desk.objectSize = Enums.ThreeStepScale.Small;
                desk.doorAnimators = new Animator[0];
                desk.allSpriteRenderers = new SpriteRenderer[0];
            });
        return (CheckInDeskController)PlacementUtils.InstantiateObject(prefab, new Vector2(10, 10), 0, 0);
    }

    [Fact]
    public void Probe()
    {
        CheckInDeskController desk = MannedDesk();
        Assert.Equal(1, desk.GetNbrOfStaticQueuePoints());
        Assert.Equal(new Vector3(10, 8, 0), desk.GetFirstStaticQueuePoint().transform.position);
        Assert.Equal(new Vector3(10, 7, 0), desk.GetStaticQueueEntryPoint());
        Assert.Empty(world.Errors);
    }
}
