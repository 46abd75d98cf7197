/*
 * Tests the security checkpoint by building its prefab through PaxWorld.Item with every child
 * point, light and audio source its Awake looks up, placing it on the grid and driving it by
 * occupying posts and running engine frames. The constructor puts a job task controller and a
 * progression manager on the world root before any test builds a station, so building a checkpoint
 * has somewhere to post its officer tasks. Each test ends by asserting that the world recorded no
 * errors, and Dispose tears the world down.
 */
using System;
using System.Linq;
using UnityEngine;
using Xunit;
using static Enums;

// The security checkpoint: put out to security officers, run while its posts are staffed, and the
// x-ray belt and metal detector a person passes through.
public class SecurityStationTests : IDisposable
{
    private readonly VehicleWorld world = PaxWorld.World();
    /// <summary>
    /// Kept so a test can read the employee tasks that building a checkpoint puts out.
    /// </summary>
    private readonly JobTaskController jobs;

    public SecurityStationTests()
    {
        jobs = world.Root.AddComponent<JobTaskController>();
        jobs.InitializeJobTaskController();
        world.Root.AddComponent<ProgressionManager>().InitializeProgression();
    }

    public void Dispose()
    {
        world.Dispose();
    }

    /// <summary>A checkpoint of the size with its officer posts (1, 4 or 5) and one passenger point, the
    /// x-ray and metal detector points, lights and audio its Awake looks up, and its static queue.</summary>
    internal static SecurityStationController Station(ThreeStepScale size, float x, float y)
    {
        // The building controller's queue point is set to a fresh queue point prefab before the
        // checkpoint and its static queue are made.
        BuildingController.Instance.queuePoint = PaxWorld.QueuePointPrefab().gameObject;
        // Officer posts by size: Small gives 1, Medium 4, anything else 5.
        int posts = size == ThreeStepScale.Small ? 1 : size == ThreeStepScale.Medium ? 4 : 5;
        // Officer points come first, at indices 0 to posts-1, and the passenger point last; for
        // Medium that is indices 0 to 3 for officers and 4 for the passenger, which is why the
        // tests occupy points 0 to 3.
        PersonType[] points = Enumerable.Repeat(PersonType.Employee, posts).Append(PersonType.Passenger).ToArray();
        SecurityStationController prefab = PaxWorld.Item<SecurityStationController>(ItemType.SecurityCheckpoint, points, go =>
        {
            // The named points go under the InteractionPoints folder, each at a small grid offset
            // from the station's centre.
            GameObject folder = go.transform.Find("InteractionPoints").gameObject;
            VehicleWorld.Child(folder, "XRaySystemOpenExitPoint", 0, -1);
            VehicleWorld.Child(folder, "XRaySystemSecurityTransitionPoint", 0, 1);
            VehicleWorld.Child(folder, "XRaySystemSecureExitPoint", 0, 2);
            VehicleWorld.Child(folder, "XRaySystemPersonAssetPickupPoint", 1, 1);
            VehicleWorld.Child(folder, "XRaySystemScanningPoint", -1, 0);
            VehicleWorld.Child(folder, "XRaySystemAssetEndPoint", -1, 1);
            VehicleWorld.Child(folder, "MetalDetectorPassengerSearchPoint", 1, 0);
            VehicleWorld.Child(folder, "OpenZoneStartPos", -1, -1);
            VehicleWorld.Child(folder, "OpenZoneEndPos", 1, -1);
            GameObject audio = VehicleWorld.Child(go, "Audio");
            VehicleWorld.Child(audio, "Detector").AddComponent<AudioSource>();
            VehicleWorld.Child(audio, "Ambience").AddComponent<AudioSource>();
            GameObject sprite = go.transform.Find("Sprite").gameObject;
            VehicleWorld.Child(VehicleWorld.Child(VehicleWorld.Child(sprite, "XRaySprites"), "Lights"), "DetectionLight").AddComponent<SpriteRenderer>();
            GameObject lights = VehicleWorld.Child(VehicleWorld.Child(sprite, "MetalDetectorSprites"), "Lights");
            VehicleWorld.Child(lights, "DetectionLight").AddComponent<SpriteRenderer>();
            VehicleWorld.Child(lights, "GoStopLight").AddComponent<SpriteRenderer>();
            // One drop-off and one metal detector; the second callback puts them into the
            // station's arrays.
            GameObject drop = VehicleWorld.Child(go, "DropOff0");
            VehicleWorld.Child(drop, "XRaySystemPersonAssetDropPoint", -1, -1);
            VehicleWorld.Child(drop, "XRaySystemAssetStartPoint", -1, -1);
            GameObject detector = VehicleWorld.Child(go, "MetalDetector0");
            VehicleWorld.Child(detector, "MetalDetectorEntryPoint", 0, -1);
            VehicleWorld.Child(detector, "MetalDetectorDetectionPoint", 0, 0);
            VehicleWorld.Child(detector, "MetalDetectorExitPoint", 0, 1);
            // A static queue two tiles below the station, turned 90.
            PaxWorld.Queue(go, QueueType.Static, 0, -2, 90);
        }, station =>
        {
            // The second callback sets the size and the one-entry drop-off and detector arrays on
            // the prefab's component.
            station.objectSize = size;
            station.assetDropOffPoints = new[] { station.transform.Find("DropOff0") };
            station.metalDetectorPoints = new[] { station.transform.Find("MetalDetector0") };
        });
        return (SecurityStationController)PlacementUtils.InstantiateObject(prefab, new Vector2(x, y), 0, 0);
    }

    // A game minute passes each 2.1 s of frame time.
    private static void Minutes(int minutes)
    {
        // Each minute is 130 frames, so Minutes(21) runs 2730 frames.
        EngineLoop.RunFrames(minutes * 130);
    }

    [Fact]
    public void MediumCheckpointAsksForFourOfficersAndRunsOnlyWhileAllFourPostsAreStaffed()
    {
        SecurityStationController station = Station(ThreeStepScale.Medium, 10, 10);
        // Building it activates it and puts out its officer tasks.
        station.ChangeToBuilt(true);
        Assert.True(station.isActivated);

        // The task array's storage can be longer than its Length, so only the first Length entries
        // are live tasks.
        JobTaskModelEmployee[] tasks = jobs.allEmployeeJobTasksArray.array.Take(jobs.allEmployeeJobTasksArray.Length).ToArray();
        // Medium asks for exactly four tasks, one per post, in this order, all for security
        // officers.
        Assert.Equal(new[] { EmployeeJobTaskType.SecurityStationOperation, EmployeeJobTaskType.SecurityStationHelp, EmployeeJobTaskType.SecurityStationSearch, EmployeeJobTaskType.SecurityStationMetalDetector },
            tasks.Select(t => t.employeeJobTaskType));
        Assert.All(tasks, t => Assert.Equal(EmployeeType.SecurityOfficer, t.employeeType));

        // Only three of the four posts are filled, so after a minute the station is still not
        // operated.
        for (int i = 0; i < 3; i++)
            station.OccupyInteractionPoint(i, "officer" + i);
        Minutes(1);
        Assert.False(station.isOperated);
        station.OccupyInteractionPoint(3, "officer3");
        Minutes(1);
        Assert.True(station.isOperated);
        // Once every post is staffed, the detector's go/stop light turns green.
        Assert.Equal(SingletonNonDestroy<DataPlaceholderColors>.Instance.lightGreen, station.metalDetectorGoStopLight.color);

        // Freeing one post stops operation, makes queuers wait and turns the light red; after 21
        // more minutes they no longer wait.
        station.UnoccupyInteractionPoint(2);
        Minutes(1);
        Assert.False(station.isOperated);
        Assert.True(station.queuersShouldWait);
        Assert.Equal(SingletonNonDestroy<DataPlaceholderColors>.Instance.lightRed, station.metalDetectorGoStopLight.color);
        Minutes(21);
        Assert.False(station.queuersShouldWait);
        world.AssertNoErrors();
    }

    // A carried bag put on the x-ray belt rides to the belt's end, keeping the turn it was laid
    // down with, is scanned on the way and is free to be picked up; a bag carrying a threat sets
    // off the detection light.
    [Fact]
    public void BagOnTheXRayBeltIsScannedOnItsWayToTheEndAndAThreatFlashesTheLight()
    {
        SecurityStationController station = Station(ThreeStepScale.Medium, 10, 10);
        station.ChangeToBuilt(true);
        world.Root.AddComponent<PersonMoveDirectSystem>();
        PaxWorld.Selection(world.Root);
        BagController bag = new GameObject("Bag").AddComponent<BagController>();
        bag.Initialize();
        // A non-zero threat level is what the detection light should flash for.
        bag.BagModel.threatLevel = 1;
        // Carried in by its passenger, as StartCarryAsset leaves it.
        bag.BagModel.assetAction = TransportableAssetAction.BeingHandled;
        bag.Launch();

        bag.ProcessAssetInXRayScanner(station.GetAssetStartPoint(0).position, station.ReferenceID);
        Assert.True(bag.TransportableAssetModel.isInConveyorBeltSystem);
        Assert.True(EngineLoop.RunUntil(() => station.XRaySystemDetectionLightisFlashing, 600));
        Assert.True(EngineLoop.RunUntil(() => !bag.TransportableAssetModel.isInConveyorBeltSystem, 600));
        // The bag was scanned up to tier 2 by the time it left the belt.
        Assert.Equal(2, bag.TransportableAssetModel.maxTierScanned);
        Assert.Equal(station.XRaySystemAssetEndPoint.position.y, bag.Position.y, 1);
        // The rotation it was laid down with is still its target, within one degree.
        Assert.True(Quaternion.Angle(bag.moveData.targetRotation, bag.Rotation) < 1f);
        world.AssertNoErrors();
    }

    // The x-ray drop point and the metal detector passage are each held by one person at a time:
    // only the holder frees them, and a shut-down checkpoint frees both.
    [Fact]
    public void DropPointAndDetectorPassageAreHeldByOnePersonAndFreedWhenTheCheckpointShuts()
    {
        SecurityStationController station = Station(ThreeStepScale.Small, 10, 10);
        station.ChangeToBuilt(true);
        // The holder's own check returns false, since only other people are kept out; anyone else
        // sees the point as taken.
        station.OccupyXRaySystemAssetDropPoint("first");
        station.OccupyMetalDetectorPassage("first");
        Assert.False(station.IsXRaySystemAssetDropPointOccupied("first"));
        Assert.True(station.IsXRaySystemAssetDropPointOccupied("second"));
        Assert.True(station.IsMetalDetectorPassageOccupied("second"));

        // A person who does not hold the passage cannot free it; only the holder, first, can.
        station.SafeUnoccupyAllPersonSearchPoints("second");
        Assert.True(station.IsMetalDetectorPassageOccupied("second"));
        station.SafeUnoccupyMetalDetectorPassage("first");
        Assert.False(station.IsMetalDetectorPassageOccupied("second"));
        Assert.Equal(SingletonNonDestroy<DataPlaceholderColors>.Instance.lightGreen, station.metalDetectorGoStopLight.color);

        station.OccupyMetalDetectorPassage("second");
        // Shutting the checkpoint down frees both the drop point and the passage, whoever held
        // them.
        station.ToggleOperation(false);
        Assert.False(station.IsXRaySystemAssetDropPointOccupied("third"));
        Assert.False(station.IsMetalDetectorPassageOccupied("third"));
        world.AssertNoErrors();
    }
}
