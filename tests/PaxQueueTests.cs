/*
 * Places a staffed check-in desk with a static queue at (10, 10), then checks the queue's geometry
 * and who holds its queue points, path nodes and interaction points. The tests set occupancy and
 * queue indices directly on passengers registered with the airport, then query the occupancy
 * checks. The last test checks where a passenger ends up when it steps to its left.
 */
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

    internal static CheckInDeskController MannedDesk()
    {
        // The building controller must hold the queue point prefab before the desk is placed,
        // since static queues take their points from it.
        BuildingController.Instance.queuePoint = PaxWorld.QueuePointPrefab().gameObject;
        // Point 0 belongs to the employee and point 1 to the passenger; each names the other as
        // its opposite.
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
        // The prefab is copied onto the grid at (10, 10); the tests use the returned copy.
        return (CheckInDeskController)PlacementUtils.InstantiateObject(prefab, new Vector2(10, 10), 0, 0);
    }

    [Fact]
    public void StaticQueueStartsAtTheDeskAnchorAndGrowsBackwards()
    {
        CheckInDeskController desk = MannedDesk();
        Assert.Equal(1, desk.GetNbrOfStaticQueuePoints());
        // An anchor two units below the desk puts the first point at (10, 8), and the entry one
        // step further back at (10, 7).
        Assert.Equal(new Vector3(10, 8, 0), desk.GetFirstStaticQueuePoint().transform.position);
        Assert.Equal(new Vector3(10, 7, 0), desk.GetStaticQueueEntryPoint());

        // A second point is made at the old entry, (10, 7), with the anchor's 90-degree turn, and
        // appended to the queue.
        QueuePointModel second = UnityEngine.Object.Instantiate(BuildingController.Instance.queuePoint, new Vector3(10, 7, 0), Quaternion.identity).GetComponent<QueuePointModel>();
        second.SetRotation(90);
        desk.GetAttachedQueue().AddQueuePointToStaticQueue(second);

        // Appending numbers the points 0 and 1, raises the capacity to two and moves the entry
        // back to (10, 6).
        Assert.Equal(new[] { 0, 1 }, Array.ConvertAll(desk.GetArrayOfStaticQueuePoints(), p => p.assignedQueuePointIndex));
        Assert.Equal(2, desk.GetAttachedQueue().maxQueuers);
        Assert.Same(second, desk.GetLastStaticQueuePoint());
        Assert.Equal(new Vector3(10, 6, 0), desk.GetStaticQueueEntryPoint());
        Assert.Empty(world.Errors);
    }

    [Fact]
    public void QueuePointIsHeldOnlyByAPassengerStandingOnItAheadInLine()
    {
        QueuePointModel point = MannedDesk().GetFirstStaticQueuePoint() as QueuePointModel;
        // Passengers start with queue index -1, so the holder is given index 0 by hand to match
        // its point.
        PassengerController first = PaxWorld.Passenger(point.transform.position);
        PassengerController second = PaxWorld.Passenger(new Vector3(10, 7, 0));
        point.OccupyInteractionPoint(0, first.ReferenceID);
        first.PersonModel.currentQueuePointIndex = 0;

        // The holder standing on its point does not see it as occupied; another passenger does,
        // with or without the extra index.
        Assert.False(point.IsInteractionPointOccupied(0, first.ReferenceID, true));
        Assert.True(point.IsInteractionPointOccupied(0, second.ReferenceID, true));
        Assert.True(point.IsInteractionPointOccupied(0, second.ReferenceID, false, 1));

        // The holder is behind the asker in line: the stale claim is dropped.
        first.PersonModel.currentQueuePointIndex = 2;
        // With the holder at index 2, behind the asker's 1, the check drops the claim and clears
        // the reference to the empty string.
        Assert.False(point.IsInteractionPointOccupied(0, second.ReferenceID, false, 1));
        Assert.Equal("", point.interactionPoints[0].OccupyingObjectReferenceID);

        // A holder who has walked off the point loses it on the distance check.
        point.OccupyInteractionPoint(0, first.ReferenceID);
        first.Position = new Vector3(14, 8, 0);
        // Four units off the point, the holder keeps it while the flag is false; with the flag
        // true the claim no longer counts.
        Assert.True(point.IsInteractionPointOccupied(0, second.ReferenceID, false));
        Assert.False(point.IsInteractionPointOccupied(0, second.ReferenceID, true));
    }

    [Fact]
    public void DynamicQueueNodeStaysTakenWhileAnotherOfItsQueuersStandsOnIt()
    {
        CheckInDeskController desk = MannedDesk();
        Nodes.PersonNode node = GridManager.GetPersonNodeFromPosition(new Vector3(10, 6, 0));
        PassengerController first = PaxWorld.Passenger(node.worldPosition);
        PassengerController second = PaxWorld.Passenger(node.worldPosition);
        PassengerController next = PaxWorld.Passenger(new Vector3(10, 5, 0));
        // Both passengers claim the same node for the desk's queue, and each claim is tracked on
        // its own.
        node.Occupy(first.ReferenceBytes, desk.ReferenceBytes);
        node.Occupy(second.ReferenceBytes, desk.ReferenceBytes);

        // One of the two steps off: the other still holds the node for the desk's queue.
        node.Unoccupy(first.ReferenceBytes, desk.ReferenceBytes);
        // With one claim released, the node still reads as taken for a third queuer; only after
        // both are released is it free.
        Assert.True(node.IsOccupied(next.ReferenceBytes, desk.ReferenceBytes));

        node.Unoccupy(second.ReferenceBytes, desk.ReferenceBytes);
        Assert.False(node.IsOccupied(next.ReferenceBytes, desk.ReferenceBytes));
    }

    [Fact]
    public void PointOfAVanishedOccupantIsOfferedAgainAfterVerification()
    {
        CheckInDeskController desk = MannedDesk();
        // Point 1 is the passenger point, claimed here for a reference no registered person has.
        desk.OccupyInteractionPoint(1, "gone");
        Assert.True(desk.IsOccupied(Enums.PersonType.Passenger));

        // Nobody with that reference is at the airport: the claim is dropped and the point is free again.
        desk.VerifyCurrentOccupation();

        // Verification clears the unknown reference, so the desk no longer reports a passenger at
        // it.
        Assert.Equal("", desk.interactionPoints[1].OccupyingObjectReferenceID);
        Assert.False(desk.IsOccupied(Enums.PersonType.Passenger));
    }

    // A passenger whose desk closes while it queues steps one unit to its left before leaving.
    [Fact]
    public void PassengerFacingEastStepsAsideToItsLeft()
    {
        PassengerController passenger = PaxWorld.Passenger(new Vector3(10, 7, 0));
        // Rotation zero faces east, along +x, so this passenger's left is +y.
        passenger.PersonModel.Rotation = Quaternion.Euler(0, 0, 0);

        // One unit to the left of (10, 7), facing east, is (10, 8).
        Assert.Equal(new Vector3(10, 8, 0), Utils.GetPositionInLocalDirectionAndRange(Enums.DirectionNonCompass.Left, passenger.PersonModel.FloorPosition, passenger.PersonModel.Rotation, 1f));
    }
}
