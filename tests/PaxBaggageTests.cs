/*
 * Hands bags straight to the baggage items' InteractWithAsset and reads back the return value, the
 * bag's scan tier, airport counters and statistics. Each test starts from a fresh world with
 * statistics, progression and rating set up. The tag test builds the destination display's text
 * children by hand and checks the date it writes.
 */
using System;
using TMPro;
using UnityEngine;
using Xunit;

public class PaxBaggageTests : IDisposable
{
    private readonly VehicleWorld world = PaxWorld.World();

    public PaxBaggageTests()
    {
        // Set up for each test, since the assertions compare absolute statistic values rather than
        // differences.
        StatisticsRepository.Instance.InitializeStatisticsSystem();
        world.Root.AddComponent<ProgressionManager>().InitializeProgression();
        world.Root.AddComponent<AirportRatingManager>().InitializeAirportRating();
    }

    public void Dispose()
    {
        world.Dispose();
    }

    private static BagController Bag(int threatLevel, Enums.DeliveryContentType content = Enums.DeliveryContentType.Unspecified)
    {
        BagController bag = new GameObject("Bag").AddComponent<BagController>();
        // maxTierScanned of -1 marks a bag no scanner has seen yet.
        bag.AssetModel = new BagModel { threatLevel = threatLevel, contentType = content, maxTierScanned = -1 };
        return bag;
    }

    private static int Stat(Enums.StatisticType type)
    {
        // Statistic values are floats; they are truncated to int for the count comparisons.
        return (int)StatisticsRepository.Instance.GetCurrentStatisticValue(type);
    }

    [Fact]
    public void BinaryScannerClearsSafeBagsAndDivertsSuspectOnes()
    {
        ConveyorBeltScannerController scanner = BaggageWorld.Scanner<ConveyorBeltScannerController>(Enums.ItemType.GenericConveyorBeltScanner, Enums.DeliveryContentType.Unspecified);
        BagController safe = Bag(0);
        BagController suspect = Bag(1);

        Assert.True(scanner.InteractWithAsset(safe));
        // The safe bag passes with true; the suspect one is held back with false both times it is
        // offered.
        Assert.False(scanner.InteractWithAsset(suspect));
        Assert.False(scanner.InteractWithAsset(suspect));

        // The airport total counts every scan, repeats included, so three calls give 3, while the
        // correct-scan statistic reaches only 2.
        Assert.Equal(3, AirportController.Instance.AirportData.nbrBagsScanned);
        Assert.Equal(0, suspect.TransportableAssetModel.maxTierScanned);
        Assert.Equal(2, Stat(Enums.StatisticType.BaggageCorrectlyScanned));
        Assert.Empty(world.Errors);
    }

    // The bag panel's destination tag, shown for an owner's ticket after a bag whose owner was not found.
    [Fact]
    public void BagTagShowsTodaysDateForATicketShownAfterAnOwnerNotFound()
    {
        GameObject display = new GameObject("DestinationDisplay");
        foreach (string text in new[] { "CodeText", "DestinationCityText", "DestinationIATACodeText", "FlightNbrText", "DateText" })
            VehicleWorld.Child(display, text).AddComponent<TextMeshProUGUI>();
        VehicleWorld.Child(display, "NotFoundText");
        DestinationDisplayUI tag = display.AddComponent<DestinationDisplayUI>();
        tag.InitializeContainer();
        Route route = new Route(1, 2, 500f) { ToAirport = new Airport { city = new City { cityName = "Northport" }, airportIATACode = "NPT" } };

        // The not-found state is set first; the ticket shown after it must still get the current
        // world date.
        tag.SetAsNotFound();
        tag.SetValues(new Ticket(route, "AB123", "12C"));

        Assert.Equal(TimeController.Instance.GetCurrentWorldTime().ToShortDateString(), display.transform.Find("DateText").GetComponent<TextMeshProUGUI>().text);
        Assert.Empty(world.Errors);
    }

    [Fact]
    public void CargoDestroyerCountsDangerousBagsAsCorrectlyDestroyed()
    {
        ConveyorBeltCargoDestroyerController destroyer = BaggageWorld.Scanner<ConveyorBeltCargoDestroyerController>(Enums.ItemType.ConveyorBeltCargoDestroyer, Enums.DeliveryContentType.Unspecified);

        // The destroyer accepts every bag: the guns bag at threat 2 and the bags at 0 and 1 all
        // return true.
        Assert.True(destroyer.InteractWithAsset(Bag(2, Enums.DeliveryContentType.Guns)));
        Assert.True(destroyer.InteractWithAsset(Bag(0)));
        Assert.True(destroyer.InteractWithAsset(Bag(1)));
        // Ninety frames pass before the statistics are read, so work begun by these calls can
        // finish over later frames.
        EngineLoop.RunFrames(90);

        // Only the threat-2 guns bag counts as correctly destroyed; the other two count as
        // incorrect.
        Assert.Equal(1, Stat(Enums.StatisticType.BaggageCorrectlyDestroyed));
        Assert.Equal(2, Stat(Enums.StatisticType.BaggageIncorrectlyDestroyed));
        Assert.Empty(world.Errors);
    }
}
