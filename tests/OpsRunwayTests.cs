/*
 * Builds a small grass runway under the test world's root, along with the progression, rating and
 * world-notification setup its warnings use. Each test then drives it only through public calls
 * and reads back condition, funds and notifications. The first test reports takeoffs until the
 * warning appears, then repairs the runway. The second selects two runways and downgrades them
 * together. UnratedRunway adds no managers, so the second runway in that test shares the ones
 * Runway added just before it.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using TMPro;
using UnityEngine;
using Xunit;

// A runway wears with every movement, warns once worn below its repair threshold, and is repaired
// for a price that grows with the wear.
public class OpsRunwayTests : IDisposable
{
    private readonly VehicleWorld world = PaxWorld.World();

    public void Dispose()
    {
        world.Dispose();
    }

    private static RunwayModel Runway()
    {
        AddProgressionAndRating();
        return UnratedRunway();
    }

    /// <summary>
    /// Builds a runway without touching the root, so a second runway in one test does not add a
    /// second ProgressionManager and AirportRatingManager to it.
    /// </summary>
    private static RunwayModel UnratedRunway()
    {
        RunwayModel runway = VehicleWorld.Structure<RunwayModel>(Enums.StructureType.Runway, go =>
        {
            // The arrow goes under the structure's Sprite child; if that child were absent, Find
            // would return null and the line would throw.
            VehicleWorld.Child(go.transform.Find("Sprite").gameObject, "DirectionArrow").AddComponent<SpriteRenderer>();
        }, r =>
        {
            r.objectSize = Enums.ThreeStepScale.Small;
            r.objectCost = 20000f;
            r.tearFront = VehicleWorld.Child(r.gameObject, "TearFront").AddComponent<SpriteRenderer>();
            r.tearBack = VehicleWorld.Child(r.gameObject, "TearBack").AddComponent<SpriteRenderer>();
        });
        // Foundation and condition are set after the structure is made, so every runway starts on
        // grass at full condition, 1.
        runway.Foundation = Enums.FoundationType.Grass;
        runway.Condition = 1f;
        return runway;
    }

    private static void AddProgressionAndRating()
    {
        // Finds the test world's root by its object name and adds the managers to it as
        // components.
        GameObject root = GameObject.Find("GameController");
        root.AddComponent<ProgressionManager>().InitializeProgression();
        root.AddComponent<AirportRatingManager>().InitializeAirportRating();
        // The world notification marker the scene's UI holder carries, pooled as the system pools it.
        GameObject marker = new GameObject("WorldNotification");
        marker.AddComponent<SpriteRenderer>();
        VehicleWorld.Child(marker, "Background").AddComponent<SpriteRenderer>();
        marker.AddComponent<WorldNotificationHandler>();
        DataPlaceholderUI.Instance.worldNoitificationContainerPrefab = marker;
        // Replaces the notification controller's private pool with one that copies this marker, so
        // a world notification raised for the runway has an instance to take.
        VehicleWorld.SetField(NotificationController.Instance, "worldNotificationPool",
            new PoolHandler<WorldNotificationHandler>(DataPlaceholderUI.Instance.worldNoitificationContainerPrefab, null, 8, true, 0, null));
    }

    [Fact]
    public void TakeoffsWearTheRunwayUntilItWarnsThenARepairCostsTheWearAndRestoresIt()
    {
        RunwayModel runway = Runway();
        EconomyController economy = EconomyController.Instance;

        // A large aircraft on grass takes a tenth of the condition per movement.
        for (int i = 0; i < 7; i++)
            runway.ReportTakeoff(Enums.ThreeStepScale.Large, false, new Reference().referenceBytes);
        // Seven movements at a tenth each take the condition from 1 to 0.3, compared to three
        // decimal places because repeated float subtraction is not exact; no warning exists yet.
        Assert.Equal(0.3f, runway.Condition, 3);
        Assert.Empty(NotificationController.Instance.GetNotificationsByObjectReferenceAsList(runway.ReferenceBytes));
        // The eighth takeoff brings the condition to 0.2 and the warning appears, so for this
        // runway the threshold lies between 0.3 and 0.2.
        runway.ReportTakeoff(Enums.ThreeStepScale.Large, false, new Reference().referenceBytes);
        Assert.Equal(0.2f, runway.Condition, 3);
        Assert.Equal(8, runway.nbrOfTakeoffs);
        Assert.NotEmpty(NotificationController.Instance.GetNotificationsByObjectReferenceAsList(runway.ReferenceBytes));

        // Price and funds are read before the repair, so the check compares the funds afterwards
        // against exactly this price.
        float cost = runway.RepairCost;
        float funds = economy.economyData.funds;
        runway.RepairRunway();

        Assert.True(cost > 0f);
        Assert.Equal(funds - cost, economy.economyData.funds, 2);
        Assert.Equal(1f, runway.Condition);
        Assert.False(runway.isBroken);
        Assert.Empty(NotificationController.Instance.GetNotificationsByObjectReferenceAsList(runway.ReferenceBytes));
        world.AssertNoErrors();
    }

    /// <summary>The upgrade panel with its option list and the option row it copies, as the scene holds them.</summary>
    private static void UpgradePanel()
    {
        GameObject row = new GameObject("UpgradeContainer");
        row.AddComponent<RectTransform>();
        UiWorld.Child<TextMeshProUGUI>(row.transform, "UpgradeText");
        UiWorld.Child<TextMeshProUGUI>(row.transform, "PriceText");
        row.AddComponent<StructureUpgradeContainerUI>();
        GameObject panel = new GameObject("StructureUpgradePanel");
        panel.SetActive(false);
        panel.AddComponent<RectTransform>();
        UiWorld.Child<RectTransform>(panel.transform, "DataDisplay/Upgrades/ContainerList/List");
        panel.AddComponent<StructureUpgradeUI>().upgradeContainer = row;
        panel.SetActive(true);
    }

    [Fact]
    public void DowngradingSeveralSelectedRunwaysChargesOnlyThoseNotYetOnThatSurface()
    {
        RunwayModel paved = Runway();
        // The paved runway gets a middle renderer and empty end and aim arrays, set by hand before
        // its surface changes.
        paved.Foundation = Enums.FoundationType.Asphalt;
        paved.runwayMiddle = VehicleWorld.Child(paved.gameObject, "Middle").AddComponent<SpriteRenderer>();
        paved.runwayEnds = paved.runwayAimsA = paved.runwayAimsB = new SpriteRenderer[0];
        world.Root.AddComponent<DataPlaceholderStructures>();
        RunwayModel grass = UnratedRunway();
        UpgradePanel();
        // The player picks the paved runway, then the grass one, and takes the first one's grass option.
        List<IMultiSelectable> selected = (List<IMultiSelectable>)typeof(SelectionController)
            .GetField("multipleSelected", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(SelectionController.Instance);
        // Reaches the selection controller's private list by reflection and adds both runways in
        // the order the player picked them.
        selected.Add(paved);
        selected.Add(grass);
        EconomyController economy = EconomyController.Instance;
        float funds = economy.economyData.funds;
        // Only the paved runway's price to grass is read: the grass runway already has that
        // surface, so the funds must fall by this one cost.
        float cost = paved.GetUpgradeCost(Enums.FoundationType.Grass);

        paved.UpgradeRunway(Enums.FoundationType.Grass);

        Assert.Equal(Enums.FoundationType.Grass, paved.Foundation);
        Assert.Equal(Enums.FoundationType.Grass, grass.Foundation);
        Assert.Equal(funds - cost, economy.economyData.funds, 2);
        world.AssertNoErrors();
    }
}
